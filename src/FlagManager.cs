/*
 * Acts as one language flag in the settings dialog. Init sizes the flag and its click area, and
 * InitColor marks whether its language is the current one. A click switches the game to that
 * language by saving it, destroying the model objects and reloading the Start scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagManager : MonoBehaviour
{
	public UITexture texture;
	public UILabel title;
	public string language;
	
	SettingsDialogNew dialog;
	
	public void Init(SettingsDialogNew sdialog)
	{
		dialog = sdialog;
		
		Vector3 size = new Vector3(256, 256, 1);
		// With dialogsMulty 2, the 256 texture scales to 256 (256 times 2 times 0.5); the collider
		// grows by the same factor without the half.
		texture.transform.localScale = size * AppConfig.Instance.dialogsMulty * 0.5f;
		
		gameObject.GetComponent<BoxCollider>().size = new Vector3(120, 100, 1) * AppConfig.Instance.dialogsMulty;
		
		title.text = string.Empty;
	}
	
	public void InitColor()
	{
		// White marks the active language, and yellow marks every other flag.
		if (TextUtil.Instance.current_language == language)
		{
			title.color = Color.white;
		}
		else
		{
			title.color = Color.yellow;
		}
	}
	
	void OnClick()
	{
		string ifExistsLanguage = string.Empty;
		// The language is applied only if it is a key of AppConfig.languages; otherwise an error
		// is reported and nothing changes.
		foreach (KeyValuePair<string, string> lang in AppConfig.Instance.languages)
		{
			if (lang.Key == language)
			{
				ifExistsLanguage = lang.Key;
				break;
			}
		}
		
		if (string.IsNullOrEmpty(ifExistsLanguage))
		{
			AppModel.Instance.SendStats_error("map", "[FlagManager] Cannot find languge by this.language [" + language + "]");
			return;
		}
		
		// Clicking the flag of the current language does nothing.
		if (TextUtil.Instance.current_language != language)
		{
			TextUtil.Instance.current_language = ifExistsLanguage;
			PlayerPrefs.SetString("s_t_lang" + AppConfig.Instance.app_version, TextUtil.Instance.current_language);
			
			GameObject _go_model = GameObject.Find("AppConfig");
			Destroy(_go_model);
			_go_model = GameObject.Find("AppModel");
			Destroy(_go_model);
			_go_model = GameObject.Find("ChronoModel");
			Destroy(_go_model);
			_go_model = GameObject.Find("LevelModel");
			Destroy(_go_model);
			_go_model = GameObject.Find("PlayerModel");
			Destroy(_go_model);
			_go_model = GameObject.Find("TextUtil");
			Destroy(_go_model);
			// The Facebook controller object is destroyed along with the models before the reload.
			_go_model = GameObject.Find("_FacebookController");
			Destroy(_go_model);	
	
			Application.LoadLevel("Start");
		}
	}
}
