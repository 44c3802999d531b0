/*
 * Popup with fixed English title and text; Accept and close both just deactivate it. ShowIE waits
 * two frames, then slides it in from half a screen to the right over 0.3 seconds.
 */
using UnityEngine;
using System.Collections;

public class PermissionsPanel : MonoBehaviour 
{
	
	#region Inspector
	
	public UILabel title;
	public UILabel description;

	public ClickSender acceptButton;
	public ClickSender closeButton;
	#endregion
	
	#region Private properties
	
	/// <summary>
	/// Public but hidden from the inspector, so it has to be set from code; nothing in this class
	/// reads it.
	/// </summary>
	[HideInInspector]
	public PopUpsControllerGame pop_ups_controller;

	#endregion
	
	#region MonoBehaviour
	
	void Start() 
	{
		this.closeButton.MouseClick += this.CloseMe;
		this.acceptButton.MouseClick += this.Accept;

		this.acceptButton.SetLabel("Accept", string.Empty);

		this.title.text = "Permissions Request";
		this.description.text = "To enjoy the full experience of the game, please review the app permissions on Facebook.";
	}	


	
	private void Show() 
	{
		StartCoroutine(this.ShowIE());
	}
	
	private IEnumerator ShowIE() 
	{		
		this.transform.localPosition = new Vector3(UnityEngine.Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -20f);
		yield return new WaitForEndOfFrame();		
		yield return new WaitForEndOfFrame();		
		
		Hashtable settings = new Hashtable();  
		settings.Add("position", new Vector3(  0f, 0f, -20f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	
	private void Accept(ClickSenderEvent cse) 
	{
		this.CloseMe (null);
	}


	private void CloseMe(ClickSenderEvent cse) 
	{		
		NGUITools.SetActive(this.gameObject, false);	
	}	
	
	#endregion
	
}
