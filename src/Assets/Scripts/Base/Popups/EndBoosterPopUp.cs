/*
 * Offers a last-chance booster, either extra time or extra cards, bought with in-game cash.
 * DressMe records the booster type, whether the level can resume and the success flag, then labels
 * the buttons and attaches their handlers. Buying sends an AMF purchase request, deducts cash once
 * it succeeds and reports the booster type through AppModel.Updated. The end button reports an
 * empty type instead, and resume unpauses the level. CloseMe hides the popup and removes the
 * handlers DressMe attached.
 */
using UnityEngine;
using System.Collections;
using Amf;

public class EndBoosterPopUp : MonoBehaviour {
	public 	GameObject 			pop_ups_controller_go;
	public 	GameObject			label_txt_go;
	public 	GameObject 			close_btn_go;
	public 	GameObject 			buy_btn_go;
	public 	GameObject 			exit_btn_go;
	public 	GameObject 			description_txt_go;
	
	// private
	private PopUpsControllerGame 	_pop_ups_controller;
	private string 					_type;
	private bool					_resume = false;
	private bool					_succes = false;
	private RemoteManager			_remote_manager;
	
	/// <summary>
	/// DressMe may run before Start; _available shows Start has run, and _dressed shows the buttons
	/// are already wired.
	/// </summary>
	private bool					_available = false;
	private bool					_dressed = false;
	
	private string					_buy_label;

	void Awake() {
		_available = false;
		_dressed = false;
	}
	
	/// <summary>
	/// If DressMe was called before Start, its stored arguments are replayed here so the buttons
	/// get wired.
	/// </summary>
	void Start() {
		_available = true;
		
		if (!_dressed)
			DressMe(_type, _resume, _succes);
	}
	
	private IEnumerator ShowIE() {
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -10);
		
		yield return new WaitForEndOfFrame();
		
		float z = -10;
		// With another popup active, this one slides to z -20 instead of -10, putting it at a
		// different depth.
		if (_pop_ups_controller.ActivatedPopUps() > 1) z -= 10;
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, z));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
	}
	
	/// <summary>
	/// The arguments are stored even when the panel is not yet available, so Start can apply them
	/// later.
	/// </summary>
	public void DressMe(string type, bool resume, bool succes = false) {
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		StartCoroutine(ShowIE());
		
		_type     = type;
		_resume   = resume;
		_succes   = succes;
		
		_buy_label = TextUtil.Instance.GetText("btn_buy");
		
		if (_available) {
			_dressed = true;
			ItemVO itemVO       = AppModel.Instance.items_library[type];
			
			ClickSender cs = close_btn_go.GetComponent<ClickSender>();
			cs.MouseClick += OnResumeClickHandler;
			
			if (type == AppConfig.END_BOOST_EXTRA_TIME) {
				UILabel t = label_txt_go.GetComponent<UILabel>();
				t.text    = TextUtil.Instance.GetText("label_extra_time");
				
				t         = description_txt_go.GetComponent<UILabel>();
				t.text    = TextUtil.Instance.GetText("info_extra_time_panel", new string[] {(AppConfig.END_EXTRA_TIME_VALUE).ToString()});
				
				cs        = buy_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(_buy_label, (itemVO.price).ToString());
				cs.MouseClick += OnBuyClickHandler;
				
				cs        = exit_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"), string.Empty);
				cs.MouseClick += OnEndClickHandler;
				
			} else if (type == AppConfig.END_BOOST_EXTRA_CARDS) {
				UILabel t = label_txt_go.GetComponent<UILabel>();
				t.text    = TextUtil.Instance.GetText("label_extra_cards");
				
				t         = description_txt_go.GetComponent<UILabel>();
				t.text    = TextUtil.Instance.GetText("info_extra_cards_panel", new string[] {(AppConfig.END_EXTRA_CARDS_VALUE).ToString()});
				
				cs        = buy_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(_buy_label, (itemVO.price).ToString());
				cs.MouseClick += OnBuyClickHandler;
				
				cs        = exit_btn_go.GetComponent<ClickSender>();
				// For extra cards, the exit button resumes the level when resume is true and ends
				// the level otherwise.
				if (resume) {
					cs.SetLabel(TextUtil.Instance.GetText("btn_resume"), string.Empty);
					cs.MouseClick += OnResumeClickHandler;
				} else {
					cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"), string.Empty);
					cs.MouseClick += OnEndClickHandler;
				}
			}
			
		}
		
	}
	
	/// <summary>
	/// An empty event type tells listeners the level ends without a booster, with the stored
	/// success flag.
	/// </summary>
	private void OnEndClickHandler(ClickSenderEvent cse) {
		CloseMe();
		
		GameEventArgs game_event_args = new GameEventArgs();
		game_event_args.type          = "";
		game_event_args.game_succes   = _succes;
		AppModel.Instance.Updated(game_event_args);
	}
	
	private void OnBuyClickHandler(ClickSenderEvent cse) {
		
		ItemVO itemVO           = AppModel.Instance.items_library[_type];
		// With enough cash, a purchase request is sent; otherwise the coins panel opens so the
		// player can top up.
		if (PlayerModel.Instance.player.cash >= itemVO.price) {
			
			_pop_ups_controller.waiting.FadeInNoBack();
			
			if (_pop_ups_controller.Audio_Source)
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
			
			// The remote manager is set up with AMF headers and the gateway URL only once, then
			// reused.
			if (_remote_manager == null) {
				_remote_manager     = gameObject.GetComponent<RemoteManager>();
				_remote_manager.AddHeader("Content-Type", "application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			}
			
			Amf3Array arr       = new Amf3Array();
			Amf3Array item      = new Amf3Array();
			
			itemVO.quantity     = 1;
			
			// The request arguments are [{item name: 1}, false], sent to the store service's
			// purchase method.
			item.AssociativeArray.Add(itemVO.name, itemVO.quantity);
			arr.DenseArray.Add(item);
			arr.DenseArray.Add(false);
			AMFRequest request  = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, arr);
			request.successHandler  += OnSuccess;
			request.failHandler     += OnFail;
			_remote_manager.Call(request);
		} else {
			if (_pop_ups_controller.Audio_Source)
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			
			_pop_ups_controller.ShowAdditionalPanel("coins");
		}
	}
	
	private void OnSuccess(object data) {
		if (data!=null) {
			AMFResponse amf   = (AMFResponse)data;
			object     asobj  = amf.body.Content;
		}
		
		ItemVO itemVO          = AppModel.Instance.items_library[_type];
		// Cash is deducted locally only after the server call succeeds; the player model is then
		// notified and the purchase recorded in stats.
		PlayerModel.Instance.player.cash -= itemVO.price;
		PlayerModel.Instance.Updated();
		
		LevelModel.Instance.isBuyer = true;
		AppModel.Instance.SendStats_helper_buy(_type, itemVO.price);
		
		OnRemoveSuccess();
	}
	
	private void OnRemoveSuccess(object data = null) {
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
		
		CloseMe();
		
		GameEventArgs game_event_args = new GameEventArgs();
		// Carries the booster type so listeners can apply it along with the level's success flag.
		game_event_args.type          = _type;
		game_event_args.game_succes   = _succes;
		AppModel.Instance.Updated(game_event_args);
	}
	
	/// <summary>
	/// On failure the popup stays open and the connection problem panel is shown.
	/// </summary>
	private void OnFail(object data) {
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	private void OnResumeClickHandler(ClickSenderEvent cse) {
		CloseMe();
		
		LevelModel.Instance.PauseLevel(false);
	}
	
	/// <summary>
	/// Removes exactly the handlers DressMe attached for the current type and resume flag, so
	/// showing the popup again does not stack them; the branches must match DressMe.
	/// </summary>
	private void CloseMe() {
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		NGUITools.SetActive(gameObject, false);
		
		if (_type == AppConfig.END_BOOST_EXTRA_TIME) {
			ClickSender cs = buy_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= OnBuyClickHandler;
			
			cs = exit_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= OnEndClickHandler;
			
			cs = close_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= OnResumeClickHandler;
		} else if (_type == AppConfig.END_BOOST_EXTRA_CARDS) {
			ClickSender cs = buy_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= OnBuyClickHandler;
			
			cs = exit_btn_go.GetComponent<ClickSender>();
			if (_resume) {
				cs.MouseClick -= OnResumeClickHandler;
			} else {
				cs.MouseClick -= OnEndClickHandler;
			}
			
			cs = close_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= OnResumeClickHandler;
		}
	}
}
