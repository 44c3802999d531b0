/*
 * Toggles between Facebook login and logout. For guests, a click opens the facebook_login popup
 * and hides the settings panel. Otherwise it logs out, stores guest state in PlayerPrefs, destroys
 * the named model objects and reloads the Start scene.
 */
using UnityEngine;
using System.Collections;

public class LogoutButtonManager : MonoBehaviour {

	public UILabel label;
	public GameObject go_settingsPanel;

	private WaitingManager wManager;

	public void DisableButton() {
		NGUITools.SetActive(this.gameObject, false);
	}

	void Start () {
        StartCoroutine(InitDelay());

	    if (AppModel.Instance.user_type == "guest")
		{
			label.text = "Facebook Login";
		}
		else {
			label.text = "Facebook Logout";
		}
	}

	/// <summary>
	/// wManager is assigned only two frames after Start, so a logged-in click before then finds it
	/// null.
	/// </summary>
	IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		wManager =  GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().waiting;
	}

	void OnClick()
	{
		Debug.Log("LogoutButtonManager:: user_type=" + AppModel.Instance.user_type);
		
		if (AppModel.Instance.user_type == "guest")
		{
			// Open Facebook Login panel
			PopUpsController pupController = GameObject.Find("Pop ups panel").GetComponent<PopUpsController>();
			pupController.ShowPanel("facebook_login");
			NGUITools.SetActive(go_settingsPanel, false);
		}
		else {
			wManager.FadeIn();

			FacebookController.Instance.Logout();
			PlayerModel.Instance.fb_token = "_";
			AppModel.Instance.user_type = "guest";
			
			// These keys are suffixed with app_version, as the language key in LanguagesPanel is.
			PlayerPrefs.SetString("s_t_type" + AppConfig.Instance.app_version, "guest");
			PlayerPrefs.SetString("s_t_user_id" + AppConfig.Instance.app_version, string.Empty);
			PlayerPrefs.SetString("s_t_first_name" + AppConfig.Instance.app_version, string.Empty);
			// GameObject.Find returns null when no active object has that name.
			GameObject go = GameObject.Find("AppConfig");
			Destroy(go);
			go = GameObject.Find("AppModel");
			Destroy(go);
			go = GameObject.Find("ChronoModel");
			Destroy(go);
			go = GameObject.Find("LevelModel");
			Destroy(go);
			go = GameObject.Find("PlayerModel");
			Destroy(go);
			go = GameObject.Find("TextUtil");
			Destroy(go);
			
			Application.LoadLevel("Start");
		}
	}
}
