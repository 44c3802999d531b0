/*
 * Shows one item from items_library and lets the player buy it with cash. DressMe fills texts and
 * icon from booster_name, slides the panel in and subscribes the handlers; the buy button appears
 * only when the item's quantity is zero or less. Buy checks cash and sends an AMF purchase request
 * through a RemoteManager on this object, answered by OnSuccess or OnFail. Closing, success and
 * failure all deactivate the panel and remove both handlers, so the next DressMe starts with one
 * subscription each.
 */
using UnityEngine;
using System.Collections;

public class PermanentBoosterPanel : MonoBehaviour {
	
	#region Inspector
	
	public GameObject pop_ups_controller; 
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject play_btn;
	public GameObject name;
	public GameObject description;
	public GameObject price;
	public UISprite booster_icon;
	
	#endregion
	
	#region Private properties
	
	private PopUpsController _pop_ups_controller;
	private RemoteManager _remote_manager;
	private ItemVO _selected_booster;	
	
	#endregion
	
	#region MonoBehaviour
		
	private IEnumerator ShowIE() {		
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -20f);
		yield return new WaitForEndOfFrame();
		Hashtable settings = new Hashtable();  
		settings.Add("position", new Vector3(  0f, 0f, -20f));
		settings.Add("islocal", true);
		settings.Add("time", 0.2f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}	
	
	/// <summary>
	/// Must run before any button is clicked, since it caches the controller and selected item the
	/// other handlers use.
	/// </summary>
	public void DressMe(string booster_name) {
		
		StartCoroutine(ShowIE());
		
		_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController>();
		
		_selected_booster = AppModel.Instance.items_library[booster_name];
		
		// label
		UILabel lbl = label_txt.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("label_permanent");
		
		// close
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick += CloseMe;
		
		booster_icon.spriteName = "permanent_booster_" + booster_name;
				
				
		// When the quantity is positive, Buy is never subscribed; the later removals of it then
		// change nothing.
		if(_selected_booster.quantity > 0) {
			NGUITools.SetActive(play_btn, false);	
		} else {
			NGUITools.SetActive(play_btn, true);	
		
			cs = play_btn.GetComponent<ClickSender>();
			cs.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), string.Empty);
			cs.MouseClick += Buy;
		}
		
		lbl = name.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("powerup_" + booster_name);
		
		lbl = description.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("info_" + booster_name);
		
		lbl = price.GetComponent<UILabel>();
		lbl.text = "" + _selected_booster.price;
	}
	
	private void CloseMe(ClickSenderEvent cse) {
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		NGUITools.SetActive(gameObject, false);
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick -= CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();
		cs.MouseClick -= Buy;
	}
	
	/**
	 * BUY
	 */
	private void Buy(ClickSenderEvent cse) {
		// Too little cash opens the coins panel instead of sending a request; otherwise the
		// overlay is shown first.
		if(PlayerModel.Instance.player.cash >= _selected_booster.price) {
			ShowWaiting();
			
			// The RemoteManager is fetched and given its headers and URL once, so later purchases
			// do not add the headers again.
			if(_remote_manager == null) {
                _remote_manager = gameObject.GetComponent<RemoteManager>();
                _remote_manager.AddHeader("Content-Type", "application/x-amf");
                _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
                _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
            }            
			
			Amf.Amf3Array args = new Amf.Amf3Array();
			Amf.Amf3Array bought_items = new Amf.Amf3Array();
			
			// The item's own quantity is set to 1 and sent as a name-to-count map, followed by
			// false, as the two request arguments.
			_selected_booster.quantity = 1;
			bought_items.AssociativeArray.Add(_selected_booster.name, _selected_booster.quantity);
			args.DenseArray.Add(bought_items);
			args.DenseArray.Add(false);
			
			AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, args);
			
			request.successHandler += OnSuccess;
			request.failHandler += OnFail;
			_remote_manager.Call(request);	
		} else {
			_pop_ups_controller.ShowAdditionalPanel("coins");
			if(_pop_ups_controller.Audio_Source) {
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			}	
		}		
	}
	
	private void OnSuccess(object data) {
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		object resp = null;
		if(data != null) {
			resp = ((AMFResponse)data).body.Content;	
		}
		
		// Cash is deducted locally, e.g. 500 with a price of 120 leaves 380, before both models
		// announce the update.
		PlayerModel.Instance.player.cash = PlayerModel.Instance.player.cash - _selected_booster.price;
		PlayerModel.Instance.Updated();
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
		AppModel.Instance.Updated(null);		
		
		NGUITools.SetActive(gameObject, false);
		ClickSender cs;
	
		cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick -= CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();
		cs.MouseClick -= Buy;	
	}
	
	private void OnFail(object data) {
		NGUITools.SetActive(gameObject, false);
		ClickSender cs;
	
		cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick -= CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();
		cs.MouseClick -= Buy;	
		
		// Uses the controller held by AppConfig rather than the cached one.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem"); 
	}
	
	private void ShowWaiting() {
		_pop_ups_controller.waiting.FadeInNoBack();
	}
	#endregion
	
}
