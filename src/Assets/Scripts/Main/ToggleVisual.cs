/*
 * TurnOn(false) shows the disabler and cross over the control; TurnOn(true) hides both.
 */
using UnityEngine;

public class ToggleVisual : MonoBehaviour
{
	public UISprite disabler;
	public UISprite cross;
	
	public void TurnOn(bool b)
	{
		if (!b)
		{
			NGUITools.SetActive(disabler.gameObject, true);
			NGUITools.SetActive(cross.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(disabler.gameObject, false);
			NGUITools.SetActive(cross.gameObject, false);
		}
	}
}
