#if !UNITY_IPHONE
#define UNITY_ANDROID
#endif
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrossPromoPanel : MonoBehaviour {
	public UILabel				title = null;
	public ClickSender			playButton = null;
	public ClickSender			closeButton = null;
	public ClickSender 			imageButton = null;
	public ExternalImage		gameView = null;
	
	private PopUpsControllerBase _pop_ups_controller;
	
	private GamePromotionData	gameData;
	[HideInInspector]
	public bool					noLivesMode = true;
	private string				panelTitle = string.Empty;
	
	// Use this for initialization
	void Start () {
		PromotionController.Instance.IsShown = true;
		
		playButton.MouseClick += OnClickPlay;
		imageButton.MouseClick += OnClickPlay;
		closeButton.MouseClick += OnClickClose;
		
#if UNITY_ANDROID || UNITY_IPHONE
		if (PromotionController.Instance.GamesList.Count == 0) {
			PromotionController.Instance.onLoadGamesList += OnDataSyncronized;
		}
		else {
			OnDataSyncronized();
		}
		
		if (noLivesMode) {
			string url = AppConfig.livesXpromoUrl;
			#if UNITY_ANDROID
				url += "android";
			#elif UNITY_IPHONE
				url += "ios";
			#endif
			
			WWW www = new WWW(url);
			StartCoroutine(WaitForXpromoNolives(www));
		}
#else
		OnClickClose(null);
#endif
	}
	
	void Show() {
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE() {
		if (_pop_ups_controller == null) {
			GameObject go         = GameObject.Find("Pop ups panel");
			_pop_ups_controller	  = go.GetComponent<PopUpsControllerBase>();
		}
		
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -15);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		playButton.SetLabel(TextUtil.Instance.GetText("btn_play"), string.Empty);

		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -15));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);

		iTween.MoveTo(gameObject, settings);
	}
	
	
	private IEnumerator WaitForXpromoNolives(WWW www) {
		yield return www;
		
		string selectGameId = string.Empty;
		if (string.IsNullOrEmpty(www.text)) {
			selectGameId = "error";
			yield break;
		} 
		
		JSONObject data = new JSONObject(www.text);
		if (data.type == JSONObject.Type.NULL) {
			selectGameId = "error";
			panelTitle = "Try Another Game!";
		}
		else {
			if (data.HasField("game_name") && data["game_name"].type == JSONObject.Type.STRING) {
				selectGameId = data["game_name"].str;
			}
			else {
				selectGameId = "error";
			}
			
			if (data.HasField("text") && data["text"].type == JSONObject.Type.STRING) {
				panelTitle = data["text"].str;
			}
			else {
				panelTitle = "Try Another Game!";
			}
		}
		
		if (title != null) {
			title.text = panelTitle;
		}
	}
	
	void OnDisable() {
		PromotionController.Instance.onLoadGamesList -= OnDataSyncronized;
	}
	
	void OnDataSyncronized() {
		IList<GamePromotionData> gamesList = PromotionController.Instance.GamesList;
		
		if (gamesList.Count > 0) {
			int ind = Random.Range(0, gamesList.Count);
			gameData = gamesList[ind];
			
			if (gameView != null) {
				gameView.onLoaded += OnImageLoaded;
				gameView.imageURL = gameData.IconUrl;
			}
		}
	}
	
	private void OnImageLoaded() {
		if (gameView != null) {
			gameView.onLoaded -= OnImageLoaded;
		}
	}
	
	private void OnClickPlay(ClickSenderEvent cse) {
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		PromotionController.Instance.OpenGame(gameData);
		
		OnClose();
	}
	
	private void OnClickClose(ClickSenderEvent cse) {
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		OnClose();
	}
	
	private void OnClose() {
		NGUITools.SetActive(gameObject, false);
	}
}
