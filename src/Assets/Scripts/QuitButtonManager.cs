/*
 * Labels the button from the btn_quit text and calls Application.Quit on click.
 */
using UnityEngine;

public class QuitButtonManager : MonoBehaviour {

	public UILabel label;

	void Start () {
		label.text = TextUtil.Instance.GetText("btn_quit");
	}
	
	public void DisableButton() {
	}
	
	void OnClick()
	{
		Application.Quit();
	}
}
