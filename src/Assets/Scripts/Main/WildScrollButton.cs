/*
 * Two frames after Start the background is made pixel perfect, and one frame later its scale is
 * doubled.
 */
using UnityEngine;
using System.Collections;

public class WildScrollButton : MonoBehaviour
{
	public UISprite background;

	// Use this for initialization
	void Start()
	{
		StartCoroutine(InitSize());
	}
	
	IEnumerator InitSize()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		background.MakePixelPerfect();
		
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale *= 2.0f;
	}
}
