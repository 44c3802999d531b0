/*
 * Runs a dialog that offers a Facebook login. Start fills in the texts and hooks up the close and
 * login buttons, and Show finds the pop-up controller by its scene name and slides the panel in.
 * The login button plays a click, calls FbLogin and hides the panel. FbLogin shows the waiting
 * indicator and then either asks FacebookController to log in while listening for its success and
 * failure events, or, when a session is already valid, reuses the player id and name saved
 * earlier. On success it saves those values, copies the token, destroys the model objects and
 * reloads the Start scene.
 */
using UnityEngine;
using System.Collections;

public class FacebookLoginPanel : MonoBehaviour
{
	public GameObject pop_ups_controller;
	public UILabel title;
	public GameObject close_btn;
	public GameObject login_btn;
	public UILabel description;
	
	/// <summary>
	/// This is filled only in Show, and the click handlers and FbLogin read it, so Show must run
	/// before any button is pressed.
	/// </summary>
	private PopUpsControllerBase _pop_ups_controller;
	
	void Start ()
	{
		title.text = TextUtil.Instance.GetText("Dialogs.FBlogin.Title");
		
		ClickSender cls = close_btn.GetComponent<ClickSender>();
		cls.MouseClick += CloseMe;
		
		description.text = TextUtil.Instance.GetText("Dialogs.FBlogin.Description");
		ClickSender clfb = login_btn.GetComponent<ClickSender>();
		clfb.SetLabel(TextUtil.Instance.GetText("Dialogs.FBlogin.FBbutton"), string.Empty);
		clfb.MouseClick += LoginToFB;
	}
	
	void Show ()
	{
		if (_pop_ups_controller == null) {
			_pop_ups_controller = GameObject.Find("Pop ups panel").GetComponent<PopUpsControllerBase>();
		}
		
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE()
	{
		// Starts half a screen width to the right in world units; for example, Screen.width 800
		// and pixelSize 1 give x 400 at depth -40.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -40);
		// Waits one frame, then tweens linearly to the centre at the same depth in 0.3 seconds.
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -40));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);	
	}
	
	void LoginToFB (ClickSenderEvent cse) {
		if (_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		FbLogin();
		NGUITools.SetActive(gameObject, false);	
	}
	
	void CloseMe (ClickSenderEvent cse) {
		
		if (_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}	
		NGUITools.SetActive(gameObject, false);	

	}
	
	void FbLogin(ClickSenderEvent cse = null)
	{	
		_pop_ups_controller.waiting.FadeIn();
		
		// With no valid session, it subscribes to both outcome events before calling Login, and
		// each handler removes both subscriptions once it runs.
		if (!FacebookAndroid.isSessionValid())
		{
			FacebookController.Instance.onUserAuthenticated += OnFacebookUserAuthenticated;
			FacebookController.Instance.onLoginFailed += OnLoginFailed;

			FacebookController.Instance.Login();
		}
		else
		{
			// A valid session skips the login call; the id and name are read from version-suffixed
			// PlayerPrefs keys, the same keys OnFacebookUserAuthenticated writes.
			PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id"+AppConfig.Instance.app_version);
			PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name"+AppConfig.Instance.app_version);
			OnFacebookUserAuthenticated(false);
		}
	}
	
	void OnLoginFailed(string error)
	{
		//uninstall our events
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		
		// Only the waiting indicator fades out here, because LoginToFB already deactivated the
		// panel.
		_pop_ups_controller.waiting.FadeOut(speed: 0.04f, delay: 0.0f);
	}
	
	void OnFacebookUserAuthenticated(bool hideLoader = true)
	{
		//uninstall our events
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		
		// Saves the id and name under version-suffixed keys so that a later valid session can
		// restore them in FbLogin.
		PlayerPrefs.SetString("s_t_user_id"+AppConfig.Instance.app_version, PlayerModel.Instance.player.user_id);
		PlayerPrefs.SetString("s_t_first_name"+AppConfig.Instance.app_version, PlayerModel.Instance.player.username);
        
		PingController.Instance.mobi_id = PlayerModel.Instance.mobi_id;
		PlayerModel.Instance.fb_token = FacebookController.Instance.GetAccessToken();
		
		AppModel.Instance.user_type = "fb";
		
		//clear all models after login
		GameObject _go_model = GameObject.Find("AppConfig");
		// Destroys each model object, found by its scene name, before the Start scene loads, so
		// none of them carry over into it.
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
		
		Application.LoadLevel("Start");	
	}
}
