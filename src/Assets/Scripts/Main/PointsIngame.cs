/*
 * Shows a points number, starting at "0". One frame after Start, on iPhone only, the icon is
 * nudged 2 units left and up.
 */
using UnityEngine;
using System.Collections;

public class PointsIngame : MonoBehaviour
{
	public UILabel number;
	public UISprite icon;

	void Start()
	{
		number.text = "0";
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			icon.transform.localPosition += new Vector3(-2, 2, 0);
		}
	}
	
	public void SetPoints(string num)
	{
		number.text = num;
	}
}
