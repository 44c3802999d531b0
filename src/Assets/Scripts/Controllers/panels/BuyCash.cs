/*
 * Shows a five-slot store panel for buying cash packs through Google Play billing, and credits the
 * player only after the game server has checked the receipt. Start fills each slot from AppModel's
 * package list and store prices, then wires the slot, buy and close buttons. Buy starts a purchase
 * for the selected slot. A successful billing result leads to a POST to a verify endpoint, and a
 * successful response leads to consuming the product, adding the pack's amount to player cash and
 * closing the panel. Show must run before any click handler, because only Show caches the pop-ups
 * controller that they all use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GAF.Assets;

public class BuyCash : MonoBehaviour {
	
	public GameObject pop_ups_controller;
	
	public GameObject label_txt;

	public GameObject close_btn;
	public GameObject buy_btn;
	
	public GameObject slot_1_btn;
	public GameObject slot_2_btn;
	public GameObject slot_3_btn;
	public GameObject slot_4_btn;
	public GameObject slot_5_btn;
	
	private PopUpsControllerBase _pop_ups_controller;

	private UILabel _label_txt;

	private GameObject[] _slots;
	/// <summary>
	/// _infos[i] holds the currency amount of slot i's package as text; it is shown on the slot and
	/// parsed back to credit the player.
	/// </summary>
	private string[] _infos;
	/// <summary>
	/// Set by Buy and read again after the server check, to consume the same product.
	/// </summary>
	private string _sku;
	
	private RemoteManagerSimple _remote_manager_simple;

	/// <summary>
	/// The selected slot index, kept as a string to match the ids given to slot click events; slot
	/// 0 starts selected.
	/// </summary>
	private string _selected_slot_id = "0";

	/// <summary>
	/// Slot i maps to product number 6 + i, so slots 0 to 4 buy PRODUCT_ID + "6" through PRODUCT_ID
	/// + "10" and match package ids 6 to 10.
	/// </summary>
	private int _product_start_index = 6;
	
	private void Start(){
		_label_txt = label_txt.GetComponent<UILabel>();
		
		ClickSender click_sender_component = close_btn.GetComponent<ClickSender>();
		click_sender_component.MouseClick += CloseMe;

		ClickSender cs_component = buy_btn.GetComponent<ClickSender>();
		cs_component.MouseClick += Buy;
		
		// This must run before the loop below, which reads _infos[i] for each slot.
		ParseSlotData();

		_slots = new GameObject[]{slot_1_btn, slot_2_btn, slot_3_btn, slot_4_btn, slot_5_btn};
		// price is declared outside the loop, so a slot whose SKU has no entry in google_sku_info
		// shows the previous slot's price, or an empty string for slot 0.
		string price = "";
		for(int i = 0; i < _slots.Length; i++){
			int real_index = _product_start_index+i;
			string sku = AppConfig.Instance.PRODUCT_ID + real_index.ToString();
			Debug.Log("[BuyCash] [Start] --> google_sku_info = "+AppModel.Instance.google_sku_info.Count);

			// There is no break, so if several entries share the SKU, the last one's price wins.
			for(int j=0; j<AppModel.Instance.google_sku_info.Count; j++){
				if(AppModel.Instance.google_sku_info[j].productId == sku){
					price = AppModel.Instance.google_sku_info[j].price;
				}
			}

			BuySlot buy_slot_component = _slots[i].GetComponent<BuySlot>();
			buy_slot_component.DressMe(_infos[i], price, "cash");
			
			ClickSender cs = _slots[i].GetComponent<ClickSender>();
			cs.click_sender_event = new ClickSenderEvent();
			// Each slot's click event carries its index, which SlotSelected stores as the
			// selection.
			cs.click_sender_event.id = "" + i;
			cs.MouseClick += SlotSelected;

			if(("" + i) == _selected_slot_id){
				UICheckbox uc = _slots[i].GetComponent<UICheckbox>();
				uc.isChecked = true;
			}
		}
		
		_label_txt.text = TextUtil.Instance.GetText("label_addCash");
		cs_component.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), "");
	}
	
	void Show(){
		// Caches the controller on first use; Buy, SlotSelected and CloseMe read
		// _pop_ups_controller without a null check.
		if(_pop_ups_controller == null){
			_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		}
		
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE(){
		// Starts the panel half a screen width to the right, scaled by pixelSize, then tweens it
		// to the centre over 0.3 seconds.
		transform.localPosition = new Vector3(0.5f * Screen.width * AppConfig.Instance.pixelSize, 0, -40);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -40));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
	}
	
	private void Buy(ClickSenderEvent cse){
		Debug.Log("[BuyCash] [Buy]");
		
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}

		// The waiting overlay stays up until one of the result handlers fades it out.
		_pop_ups_controller.waiting.FadeInNoBack();
		
		// For example, a selected id of "2" gives 2 + 6 = 8, so the SKU is PRODUCT_ID + "8".
		int real_index = int.Parse(_selected_slot_id) + _product_start_index;
		string real_index_str = real_index.ToString();
		_sku = AppConfig.Instance.PRODUCT_ID + real_index_str;

		Debug.Log("[BuyCash] [Buy] _sku = "+_sku);

		// These billing events are static, and both result handlers remove both subscriptions, so
		// each Buy call's pair lasts until the first result.
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIAB.purchaseProduct(_sku);
	}
	
	private void OnPurchaseSucceeded(GooglePurchase google_purchase){
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;

		WWWForm form = new WWWForm();
		string post_url;
		string hash;
		
		// If the product id has no period, LastIndexOf returns -1 and Substring(0) keeps the whole
		// id.
		int last_period_index = google_purchase.productId.LastIndexOf(".");
		//android.test.purchased -> purchased
		string package_id = AppModel.Instance.ProductStoreIdToServerId(google_purchase.productId.Substring(last_period_index+1));

		// Guests are identified by device id; other users are identified by user id and access
		// token, each path with its own endpoint and hash.
		if(AppModel.Instance.user_type == "guest"){
			post_url = AppConfig.Instance.REST_API_BASE_URL+"/verifyAndroidMobilePayments/format/xml";

			// The hash is the MD5 of the device id followed by API_SECRET; the other path hashes
			// user id, token and API_SECRET in that order.
			hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id+AppConfig.Instance.API_SECRET);

			form.AddField("device_id", PlayerModel.Instance.device_id);
			form.AddField("hash", hash);
			form.AddField("order_id", google_purchase.orderId);
			form.AddField("package_id", package_id);
			form.AddField("json_sig", google_purchase.originalJson);
			form.AddField("signature", google_purchase.signature);
		}else{
			post_url = AppConfig.Instance.REST_API_BASE_URL+"/verifyAndroidPayments/format/xml";
			
			hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id+FacebookController.Instance.GetAccessToken()+AppConfig.Instance.API_SECRET);

			form.AddField("token", FacebookController.Instance.GetAccessToken());
			form.AddField("uid", PlayerModel.Instance.player.user_id);
			form.AddField("hash", hash);
			form.AddField("order_id", google_purchase.orderId);
			form.AddField("package_id", package_id);
			form.AddField("json_sig", google_purchase.originalJson);
			form.AddField("signature", google_purchase.signature);
		}

		// Fetched from this same GameObject on first use, then reused.
		if(!_remote_manager_simple){
			_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
		}
		
		_remote_manager_simple.form = form;
		_remote_manager_simple.url = post_url;
		// These handlers are added for each call and removed by whichever of the two runs.
		_remote_manager_simple.SuccesHandler += OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler += OnVerifyApiCallFail;
		_remote_manager_simple.Call();
	}
	
	private void OnVerifyApiCallSuccess(string data){
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnVerifyApiCallFail;
		
		// The product is consumed only after the server accepts the receipt, so a failed check
		// leaves it owned and not consumed.
		GoogleIAB.consumeProduct(_sku);
		
		// BuyCallback closes the panel first; the sound and overlay fade still work because they
		// go through the pop-ups controller.
		BuyCallback(true);
		
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
	}
	
	private void OnVerifyApiCallFail(string data){
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnVerifyApiCallFail;

		AppConfig.Instance.popupsController.ShowPanel("connection_problem");

		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
	}
	
	private void OnPurchaseFailed(string error, int responce){
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
	}
	
	private void OnPurchaseFailedIOS(string error){
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
	}
	
	private void OnPurchaseCancelled(string error){
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
	}
	
	private void BuyCallback(bool res){
		if(res){
			int slot_number = int.Parse(_selected_slot_id);
			// Throws if no package matched this slot, because _infos holds null there.
			PlayerModel.Instance.player.cash += int.Parse(_infos[slot_number]);
			PlayerModel.Instance.Updated();
			
			CloseMe();
		}
	}
	
	private void SlotSelected(ClickSenderEvent cse){
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		}

		_selected_slot_id = cse.id;
	}
	
	/// <summary>
	/// cse defaults to null so that BuyCallback can call this directly, as well as the close
	/// button.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse = null){
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		NGUITools.SetActive(gameObject, false);

		LevelModel.Instance.PauseLevel(false);
	}
	
	private void ParseSlotData(){
		_infos = new string[5];
		
		// There is no break, so when packages share an id the last match wins; a slot with no
		// match stays null.
		for(int i=0; i<_infos.Length; i++){
			for(int j=0; j<AppModel.Instance.packages.Count; j++){
				int real_index = _product_start_index+i;

				if(AppModel.Instance.packages[j].id == real_index){

					_infos[i] = AppModel.Instance.packages[j].currency.ToString();
				}
			}
		}
	}
}
