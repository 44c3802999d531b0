/*
 * Settings pop-up whose layout is fitted to the screen one frame after Start. The backgrounds are
 * sized from AppConfig screen values, and each flag gets this dialog and its colour. The close
 * button is pinned near the top-right corner and wired to hide the dialog, and the dialog is moved
 * to depth -40.
 */
using UnityEngine;
using System.Collections;

public class SettingsDialogNew : MonoBehaviour
{	
	public UISprite fullBack;
	public UISprite settingsBack;
	public UISprite languageBack;
	public UILabel languageTitle;
	public GameObject closeButton;
	public FlagManager[] flags;
	
	private string startLanguage;
	
	public void Start()
	{
		startLanguage = TextUtil.Instance.current_language;
		
		StartCoroutine(InitSpecialElements());
	}
	
	private void Show() {	
		
	}
	
	protected IEnumerator InitSpecialElements()
	{
		yield return new WaitForEndOfFrame();
				
		// Adjust sizes
		fullBack.transform.localScale = new Vector3(AppConfig.Instance.screenWidth + 200, AppConfig.Instance.screenHeight + 200, 1);
		// Heights are fixed values scaled by dialogsMulty; with 1.5 the settings back is 427.5
		// units tall and the language back 930.
		settingsBack.transform.localScale = new Vector3(AppConfig.Instance.screenWidth + 10, 285 * AppConfig.Instance.dialogsMulty, 1);
		languageBack.transform.localScale = new Vector3(AppConfig.Instance.screenWidth + 10, 620 * AppConfig.Instance.dialogsMulty, 1);
		
		// Inits
		for(int i = 0; i < flags.Length; i ++)
		{
			flags[i].Init(this);
			flags[i].InitColor();
		}
		
		// Half the screen in UI units minus 40 scaled units from each edge; with a 1024 by 768
		// screen, pixelSize 1 and dialogsMulty 1, it lands at (472, 344).
		closeButton.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty, Screen.height * 0.5f * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty, 0);
				
		var click_sender = closeButton.GetComponent<ClickSender>();		
		click_sender.MouseClick += CloseDialog;						
		
		languageTitle.text = TextUtil.Instance.GetText("Dialogs.Settings.LanguageTitle");
		languageTitle.MakePixelPerfect();										
		
		Vector3 dialogPos = transform.localPosition;
		dialogPos.z = -40;
		transform.localPosition = dialogPos;
	}
	
	private void CloseDialog(ClickSenderEvent cse)
	{
		NGUITools.SetActive(this.gameObject, false);
	}
		
	/// <summary>
	/// Removes the handler added in InitSpecialElements; removing a handler that was never added
	/// changes nothing.
	/// </summary>
	private void OnDestroy()
	{
		var click_sender = closeButton.GetComponent<ClickSender>();		
		click_sender.MouseClick -= CloseDialog;		
	}
}
