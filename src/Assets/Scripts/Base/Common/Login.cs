/*
 * Drives the login screen from startup to the start of app initialisation. Awake restores sound,
 * music and language choices from PlayerPrefs keys suffixed with app_version, sizes the background
 * and starts two coroutines: InitBackground resizes art and fonts after the first frame, and
 * CheckInternetAndInit probes the REST base URL before offering login. Both login routes end the
 * same way. One is Facebook, through FbLogin and OnFacebookUserAuthenticated; the other is guest,
 * through RegisterAsGuest and PostRegisterAsGuest. Each hides the login buttons, shows a loading
 * label, and hands the shared WaitingManager to the ApplicationInitCommand before starting it.
 */
using UnityEngine;
using System.Collections;

public class Login : MonoBehaviour {
	
	#region Inspector	
	
	public ApplicationInitCommand 	command;
	public GameObject 				pop_ups_controller_go; 	
	public RegisterUser 			registerUser;		
	public UILabel 					login_txt;
	public WaitingManager 			wManager;
	public UITexture 				background;
	/// <summary>
	/// Background textures picked by SetBackground; android800 also serves the android640 device
	/// name.
	/// </summary>
	public Texture 					android800;
	public Texture 					android1200;
	/// <summary>
	/// Each font here must carry a DefSizeOfFont component, read by PrepareFontsForResolution.
	/// </summary>
	public UIFont[]					fonts;
	public LoaderCapsuleManager		loaderCapsule;
	public AudioSource				music;
	#endregion
	
	#region MonoBehaviour

	private void Awake () {	
		
		// prevent Screen Dimmling & Lock
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		AppConfig.Instance.loginManager = this;
		AppConfig.Instance.mapFirstLoad = true;
		
		AppConfig.Instance.UnSetNotifications();
        
		SetBackground();
		
		// Sound and music default to on; only the stored string "off" turns either off, so a
		// missing key leaves them on.
		string soundStr = PlayerPrefs.GetString("s_t_sound" + AppConfig.Instance.app_version);
        string musicStr = PlayerPrefs.GetString("s_t_music" + AppConfig.Instance.app_version);
        
		AppModel.Instance.Sound = true;
		AppModel.Instance.Music	= true;
		if(soundStr == "off") {
			AppModel.Instance.Sound = false;	
		}
		if(musicStr == "off") {
			AppModel.Instance.Music = false;	
		}
		if(AppModel.Instance.Music) {
			music.Play();
		} else {
			music.Stop();	
		}
		
		// A missing or empty stored language falls back to the default language.
		string current_language = PlayerPrefs.GetString("s_t_lang" + AppConfig.Instance.app_version);
		if(current_language == string.Empty) {
			TextUtil.Instance.current_language = TextUtil.Instance.default_language;
		} else {
			TextUtil.Instance.current_language = current_language;
		}		
		StartCoroutine(InitBackground());
		StartCoroutine(CheckInternetAndInit());
	}
	
	/// <summary>
	/// Any reply counts as reaching the server, even one whose error contains a not-found variant.
	/// Any other error shows the connection problem panel and stops before the buttons are wired.
	/// </summary>
	private IEnumerator CheckInternetAndInit() {
		WWW www = new WWW(AppConfig.Instance.REST_API_BASE_URL);
        yield return www;
        if(!string.IsNullOrEmpty(www.error) && !www.error.Contains("not found") && !www.error.Contains("Not Found") && !www.error.Contains("NotFound")) {
			Debug.LogError("[Login][CheckInternetAndInit] www.error = " + www.error);
          	pop_ups_controller_go.GetComponent<PopUpsController>().ShowPanel("connection_problem");
			yield break;
		}
		//Если хоть раз инициализировался, игрок остается зарегистрированным
		if(string.IsNullOrEmpty(PlayerModel.Instance.player.user_id) && PlayerPrefs.HasKey("s_t_user_id" + AppConfig.Instance.app_version)){
			PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
			PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);
		}

		
		// A known user with no loaded texts goes straight to Facebook login; otherwise the
		// register panel is shown.
		if(!string.IsNullOrEmpty(PlayerModel.Instance.player.user_id) && TextUtil.Instance.lang.Count == 0) {
			FbLogin();
		} else {
			NGUITools.SetActive(registerUser.gameObject, true);
		}
		
		// The buttons are wired on every pass that gets this far, even after an automatic login:
		// Play runs FbLogin and Guest runs RegisterAsGuest.
		ClickSender click_sender = registerUser.fb_register_go.GetComponent<ClickSender>();
		click_sender.SetLabel("Play", string.Empty);
		click_sender.MouseClick += FbLogin;
		
		click_sender = registerUser.register_btn_go.GetComponent<ClickSender>();
		click_sender.SetLabel("Guest", string.Empty);
		click_sender.MouseClick += RegisterAsGuest;	
		// Once texts are loaded, login proceeds automatically: Facebook if the session is still
		// valid, guest otherwise.
		if(TextUtil.Instance.lang.Count > 0) {
			if(FacebookController.Instance.isSessionValid()){
				FbLogin ();
			} else {
				RegisterAsGuest();
			}
		}
	}
	
	/// <summary>
	/// Waits for the first frame to end before repeating the background sizing and scaling fonts,
	/// then one more frame before placing this panel at (0, 55, -5) times dialogsMulty.
	/// </summary>
	private IEnumerator InitBackground() {		
		yield return new WaitForEndOfFrame();		
		SetBackground();
		PrepareFontsForResolution();
		yield return new WaitForEndOfFrame();
		transform.localPosition = new Vector3(0f, 55f, -5f) * AppConfig.Instance.dialogsMulty;
	}
	
	/// <summary>
	/// Without the unversioned newUserInited key this opens language selection instead of
	/// registering.
	/// </summary>
	private void RegisterAsGuest(ClickSenderEvent cse = null) {
		pop_ups_controller_go.GetComponent<PopUpsController>().Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		if (!PlayerPrefs.HasKey("newUserInited")) {
			pop_ups_controller_go.GetComponent<PopUpsController>().ShowPanel ("select_language");
		} else {
			PostRegisterAsGuest ();
		}
	}
	/// <summary>
	/// Stores the guest type and device id in PlayerPrefs; OnFacebookUserAuthenticated later checks
	/// that type to choose a merge.
	/// </summary>
	public void PostRegisterAsGuest() {
		AppModel.Instance.user_type = "guest";
		PlayerPrefs.SetString("s_t_type" + AppConfig.Instance.app_version, "guest");
		PlayerPrefs.SetString("s_t_device_id" + AppConfig.Instance.app_version, PlayerModel.Instance.device_id);
		
		NGUITools.SetActive(registerUser.coinsBonus, false);
		NGUITools.SetActive(registerUser.fb_register_go, false);
		NGUITools.SetActive(registerUser.register_btn_go, false);
		
		NGUITools.SetActive(login_txt.gameObject, true);
		NGUITools.SetActive(loaderCapsule.gameObject, true);
		login_txt.text = "Loading...";
		login_txt.MakePixelPerfect();
		
		command.wManager = wManager;
		command.StartCommand();		
	}
	
	/**
	 * FB LOGIN
	 */
	private void FbLogin(ClickSenderEvent cse = null) {
		// A real click (cse not null) also plays the click sound and fades in the overlay;
		// automatic calls do neither.
		NGUITools.SetActive(registerUser.gameObject, false);
		if(cse != null) {
			pop_ups_controller_go.GetComponent<PopUpsController>().Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			wManager.FadeIn();
		}
		
		// Handlers are subscribed before Login so either outcome is caught. A valid session
		// instead restores the stored id and name and completes at once without fading out the
		// overlay.
		if(!FacebookController.Instance.isSessionValid()){
				FacebookController.Instance.onUserAuthenticated += OnFacebookUserAuthenticated;
				FacebookController.Instance.onLoginFailed += OnLoginFailed;
					FacebookController.Instance.Login();
		} else {
			PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
			PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);
			OnFacebookUserAuthenticated(false);
		}
	}
	
	/// <summary>
	/// Only errors whose first three characters are "URL" also show the connection problem panel.
	/// </summary>
	private void OnLoginFailed(string error) {
		Debug.Log("[Login][OnLoginFailed] error=" + error);
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		NGUITools.SetActive(registerUser.gameObject, true);
		wManager.FadeOut(0.04f, 0f);
		if(error.Substring(0, 3) == "URL") {
			pop_ups_controller_go.GetComponent<PopUpsController>().ShowPanel("connection_problem");
		}
	}
	
	/// <summary>
	/// Removing both handlers here keeps a later FbLogin from adding a second copy of each.
	/// </summary>
	private void OnFacebookUserAuthenticated(bool hideLoader = true) {
		Debug.Log("[Login][OnFacebookUserAuthenticated] userId=" + PlayerModel.Instance.player.user_id);
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		
		if(hideLoader) {
			wManager.FadeOut(0.04f, 0f);
		}
		
		PlayerPrefs.SetString("s_t_user_id" + AppConfig.Instance.app_version, PlayerModel.Instance.player.user_id);
		PlayerPrefs.SetString("s_t_first_name" + AppConfig.Instance.app_version, PlayerModel.Instance.player.username);
		
		PlayerModel.Instance.fb_token = FacebookController.Instance.GetAccessToken();
		
		AppModel.Instance.user_type = "fb";
		
		
		NGUITools.SetActive(registerUser.coinsBonus, false);
		NGUITools.SetActive(registerUser.fb_register_go, false);
		NGUITools.SetActive(registerUser.register_btn_go, false);
		
		NGUITools.SetActive(login_txt.gameObject, true);
		NGUITools.SetActive(loaderCapsule.gameObject, true);
		login_txt.text = "Loading...";
		login_txt.MakePixelPerfect();
		
		command.wManager = wManager;
		// A stored guest type makes the command merge instead of starting fresh; this method does
		// not change the stored type.
		if(PlayerPrefs.HasKey("s_t_type" + AppConfig.Instance.app_version) && PlayerPrefs.GetString("s_t_type" + AppConfig.Instance.app_version) == "guest") {
			command.StartCommandMerge();
		} else {
			command.StartCommand();
		}
	}
	
	/// <summary>
	/// Scales the background by a factor cof chosen per device name; the default branch keeps
	/// whatever texture is already assigned.
	/// </summary>
	private void SetBackground() {
		float cof = -1f;
		switch(retinaProAtlasController.realDeviceName){
			case "android640":
				background.mainTexture = android800;
				cof = AppConfig.Instance.screenHeight / background.mainTexture.height;
				background.transform.localScale = new Vector3(background.mainTexture.width * cof, background.mainTexture.height * cof, 1);

				break;
			case"android800":
				background.mainTexture = android800;
				cof = AppConfig.Instance.screenHeight / background.mainTexture.height;
				//scale for phones with width>aspect*800
				if((AppConfig.Instance.screenWidth/background.mainTexture.width) > cof) {
					cof = (AppConfig.Instance.screenWidth/background.mainTexture.width);
				} 
				background.transform.localScale = new Vector3(background.mainTexture.width * cof, background.mainTexture.height * cof, 1);
				break;
			case"android1200":
				background.mainTexture = android1200;
				cof = AppConfig.Instance.screenHeight / background.mainTexture.height;
				background.transform.localScale = new Vector3(background.mainTexture.width * cof, background.mainTexture.height * cof, 1);
				if(AppConfig.Instance.pixelSize > 0 ){
					background.transform.localScale *= AppConfig.Instance.pixelSize;
				}
				break;
				
			default:
				float cof2 = 1f;
				// Example: Screen.height 1080 with a 1024×768 texture gives scaleWidth 1024 × 1080
				// / 768 = 1440, and cof2 0.5 yields scale (720, 540, 1).
				if (Screen.height >= 1080) {
					cof2 = 0.5f;
				}
				float scaleWidth = background.mainTexture.width * ((float)Screen.height / background.mainTexture.height);
				background.transform.localScale = new Vector3(scaleWidth, Screen.height, 1) * cof2;
				break;
		}
		
	}
	
	/// <summary>
	/// Divides the global multy by dialogsResolution and shrinks it for four languages, then sizes
	/// each font from its base size. Example: multy 1.0 in French becomes 0.8, so base 30 becomes
	/// 24.
	/// </summary>
	private void PrepareFontsForResolution(){
		float multy = AppConfig.Instance.multy / AppConfig.Instance.dialogsResolution;
		string current_language = TextUtil.Instance.current_language;
		
		// GERMAN
		if(current_language == "de") {
			multy *= 0.9f;
		}

		//PORTUGESE
		if(current_language == "pt") {
			multy *= 0.85f;
		}

		//FRENCH
		if(current_language == "fr") {
			multy *= 0.8f;
		}
		
		//GREEK
		if(current_language == "el") {
			multy *= 0.8f;
		}
		
		for(int i = 0; i < fonts.Length; i++) {
			fonts[i].dynamicFontSize = Mathf.RoundToInt(fonts[i].GetComponent<DefSizeOfFont>().size * multy);	
			fonts[i].pixelSize = AppConfig.Instance.pixelSize;
		}
		AppConfig.Instance.fontsAreReady = true;
	}
	
	#endregion
	
}
