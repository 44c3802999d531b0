/*
 * Runs a popup that sells one of four life packages through Google in-app billing and then has the
 * game server verify the purchase. Show resets the selection and slides the panel in, and Init
 * then fills the slots with localized text and store prices and wires their clicks. Buy turns the
 * selected slot into a SKU, subscribes to the billing events and starts the purchase.
 * OnPurchaseSucceeded posts the order to a verify endpoint, and only a verified purchase is
 * consumed and refreshes lives on the map. Each billing or verify outcome ends in CloseMe, which
 * re-enables the buttons and hides the panel.
 */
using UnityEngine;
using System.Collections;

public class BuyLife : MonoBehaviour {
	public 	GameObject 		 pop_ups_controller;
	public 	GameObject		 label_txt;
	public 	GameObject 		 close_btn;
	public 	GameObject 		 buy_btn;
	public 	GameObject		 slot_1_btn;
	public 	GameObject		 slot_2_btn;
	public 	GameObject		 slot_3_btn;
	public 	GameObject		 slot_4_btn;
	/// <summary>
	/// Tinted by ShowSelectedSlot, where index i is compared with _selected_slot_id, so icons must
	/// be in slot order.
	/// </summary>
	public	UISprite[]		 icons;
	
	// private
	private 	 PopUpsControllerBase _pop_ups_controller;
	private		 UILabel			 _label_txt;
	private		 GameObject[]		 _slots;
	private		 string[]			 _infos;
	private		 string[]			 _prices;
	private		 string				 _sku;
	private 	 RemoteManagerSimple _remote_manager_simple;
	/// <summary>
	/// Set by Buy and cleared by Show; CloseMe offers the cross promo panel only while this is
	/// false.
	/// </summary>
	private		 bool				 isBuyer = false;
	/// <summary>
	/// Kept as text because it is compared with ClickSenderEvent.id, which Init sets to the slot
	/// index as a decimal string; "0" selects the first slot.
	/// </summary>
	private      string              _selected_slot_id = "0";
	/// <summary>
	/// Slot i maps to product number 11 + i, so slots 0..3 are products 11..14; Init and Buy build
	/// SKUs from it, and ParseSlotData matches package ids with it.
	/// </summary>
	private      int                 _product_start_index = 11;
	
	/// <summary>
	/// Button handlers are attached once here; CloseMe has an optional event so callbacks can also
	/// call it directly.
	/// </summary>
	void Start() {
		_label_txt = label_txt.GetComponent<UILabel>();
		
		ClickSender cs_close = close_btn.GetComponent<ClickSender>();
		cs_close.MouseClick += CloseMe;
		ClickSender cs_buy = buy_btn.GetComponent<ClickSender>();
		cs_buy.MouseClick += Buy;
		
		
		_label_txt.text = TextUtil.Instance.GetText("label_addLives"); 

		cs_buy.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), string.Empty);
	}
	
	private void Show() {
        _selected_slot_id = "0";
		// init
		if (_pop_ups_controller == null) 	_pop_ups_controller	 = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		
		StartCoroutine(ShowIE());
		
		isBuyer = false;
	}
	
	private IEnumerator ShowIE() {
		// Starts half a screen width to the right, scaled by pixelSize, then after one frame
		// slides to the local origin at z -20 over 0.3 s.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -20);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -20));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
		
		Init();
	}
	
	private void Init() {
		// parse data
		ParseSlotData();
		
		// init slots
		_slots = new GameObject[4];
		_slots[0] = slot_1_btn;
		_slots[1] = slot_2_btn;
		_slots[2] = slot_3_btn;
		_slots[3] = slot_4_btn;
		
		string   price = "0";
		string[] info = new string[4];
		info[0] = TextUtil.Instance.GetText("info_livesForWeek");
		info[1] = TextUtil.Instance.GetText("info_livesForDay");
		info[2] = TextUtil.Instance.GetText("info_additionalSlot");
		info[3] = TextUtil.Instance.GetText("info_refill");
		
		for (int i = 0; i < _slots.Length; i++) {
            // For slot 2, product_id is 13 and the SKU is PRODUCT_ID followed by "13"; the store
            // list is scanned for that productId to get its price text.
            int product_id   = _product_start_index + i;
            string sku       = AppConfig.Instance.PRODUCT_ID + product_id;
            
			for (int j = 0; j < AppModel.Instance.google_sku_info.Count; j++) {
				GoogleSkuInfo product = AppModel.Instance.google_sku_info[j];
				if (product.productId == sku) {
					price = product.price;
				}
			}
			
			BuyLifeSlot bls = _slots[i].GetComponent<BuyLifeSlot>();
			bls.DressMe(info[i], price);
			
			// The extra-slot package is disabled once the player has 8 or more life slots.
			if (i == 2 && PlayerModel.Instance.player.life_slots >= 8) {
				bls.Disable();
			}
			// The refill package is disabled when lives already equal life_slots.
			if (i == 3 && PlayerModel.Instance.player.life_slots == PlayerModel.Instance.player.lives) {
				bls.Disable();
			}
			
			ClickSender cs = _slots[i].GetComponent<ClickSender>();
			// Each slot gets a fresh event carrying its index, which SlotSelected copies into
			// _selected_slot_id.
			cs.click_sender_event    = new ClickSenderEvent();
            cs.click_sender_event.id = "" + i;
			// Removing before adding leaves one handler per slot even though Init runs again on
			// every Show.
			cs.MouseClick -= SlotSelected;
			cs.MouseClick += SlotSelected;
			
            if (("" + i) == _selected_slot_id) {
                UICheckbox cb            = _slots[i].GetComponent<UICheckbox>();
				cb.isChecked             = true;
            }
		}
		
		// The icon tint waits a frame so it reflects the selection that has just been set.
		StartCoroutine(ShowSelectedSlot());
	}
	
	private void Buy(ClickSenderEvent cse) {
		isBuyer = true;
		
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		// Both buttons stay disabled while the waiting overlay shows, until CloseMe re-enables
		// them.
		close_btn.GetComponent<ClickSender>().enabled = false;
		buy_btn.GetComponent<ClickSender>().enabled = false;
		
		_pop_ups_controller.waiting.FadeInNoBack();
		
		// Selected slot "3" gives 3 + 11 = 14, so _sku becomes PRODUCT_ID + "14"; _sku is kept so
		// OnVerifyApiCallSuccess can consume the same product.
		int product_id   = int.Parse(_selected_slot_id) + _product_start_index;
		string sku_id    = product_id.ToString();
		_sku             = AppConfig.Instance.PRODUCT_ID + sku_id;
		
		// Added for each purchase and removed by whichever billing callback fires, so handlers do
		// not pile up across purchases.
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent    += OnPurchaseFailed;
		
		GoogleIAB.purchaseProduct(_sku);
        
	}
	
	private void OnPurchaseSucceeded(GooglePurchase google_purchase) {
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent    -= OnPurchaseFailed;
		
		string url, hash, order_id, package_id, json_sig, sig;
		
		WWWForm			form = new WWWForm();
		
		// The text after the last dot of the product id is mapped to the server's package id; with
		// no dot, LastIndexOf gives -1 and the whole id is used.
		int pos               = google_purchase.productId.LastIndexOf(".");
		string sku_string     = google_purchase.productId.Substring(pos + 1);
		string serverId       = AppModel.Instance.ProductStoreIdToServerId(sku_string);
		
		// Guests are identified by device id, other users by user id and access token; both send
		// an MD5 of those fields joined with API_SECRET, plus the order id, original JSON and
		// signature.
		if (AppModel.Instance.user_type == "guest") {
			
			url                   = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidMobilePayments/format/xml";
			hash   			      = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);      
			order_id              = google_purchase.orderId;
			package_id            = serverId;
			json_sig              = google_purchase.originalJson;
			sig                   = google_purchase.signature;
			
			form.AddField("device_id", PlayerModel.Instance.device_id);
			form.AddField("hash", hash);
			form.AddField("order_id", order_id);
			form.AddField("package_id", package_id);
			form.AddField("json_sig", json_sig);
			form.AddField("signature", sig);
			
		} else {
			
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidPayments/format/xml";
			hash   			= AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);      
			order_id        = google_purchase.orderId;
			package_id      = serverId;
			json_sig        = google_purchase.originalJson;
			sig             = google_purchase.signature;
			
			form.AddField("token", FacebookController.Instance.GetAccessToken());
			form.AddField("uid", PlayerModel.Instance.player.user_id);
			form.AddField("hash", hash);
			form.AddField("order_id", order_id);
			form.AddField("package_id", package_id);
			form.AddField("json_sig", json_sig);
			form.AddField("signature", sig);
		}
		
		// Fetched from this GameObject on first use and reused; both verify callbacks remove the
		// handlers added below.
		if (_remote_manager_simple == null) {
			_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
		}
		
		_remote_manager_simple.form = form;
		
		_remote_manager_simple.url = url;
		_remote_manager_simple.SuccesHandler += OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler += OnVerifyApiCallFail;
		_remote_manager_simple.Call();
	}
	
	private void OnVerifyApiCallSuccess(string data) {
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler   -= OnVerifyApiCallFail;
		
		// The product is consumed only after the server accepts it, which makes it purchasable
		// again.
		GoogleIAB.consumeProduct(_sku);
		
		int pos = _sku.LastIndexOf(".");
		string sku_string = _sku.Substring(pos + 1);
		
		string serverId = AppModel.Instance.ProductStoreIdToServerId(sku_string);
		BuyCallback(true);
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}
	
	private void OnVerifyApiCallFail(string data) {
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler   -= OnVerifyApiCallFail;
		// On failed verification the connection problem panel opens and this popup closes without
		// consuming the product.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
		CloseMe();
	}
	
	private void OnPurchaseFailed(string error, int responce) {
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent    -= OnPurchaseFailed;
		
		// A failed or cancelled purchase hides the waiting overlay and closes without contacting
		// the server.
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
		
		 
		CloseMe();
	}
	
	/// <summary>
	/// On success, asks the Intro on the object named "Map panel", if one exists, to reload lives
	/// from the server; false does nothing.
	/// </summary>
	private void BuyCallback(bool res) {
		if (res) {
			GameObject go = GameObject.Find("Map panel");
			if (go != null) {
				Intro intro = (Intro) go.GetComponent<Intro>();
				intro.UpdateLivesFromServer();
			}
			CloseMe();
		}
	}
	
	private void SlotSelected(ClickSenderEvent cse) {
		if (cse == null) return;
		
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		
		_selected_slot_id = cse.id;
		
		StartCoroutine(ShowSelectedSlot());
	}
	
	private IEnumerator ShowSelectedSlot() {
		yield return new WaitForEndOfFrame();
		
		for (int i = 0; i < icons.Length; i++) {
            // The selected slot's icon is drawn white and every other icon grey at 0.75.
            Color c = i.ToString() == _selected_slot_id ? Color.white : new Color(0.75f, 0.75f, 0.75f);
            icons[i].color = c;
		}
	}
	
	/// <summary>
	/// The cross promo panel opens only when an Intro exists in the scene, no buy was attempted and
	/// the player has fewer than 1 life.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse = null) {
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		Intro intro = FindObjectOfType(typeof(Intro)) as Intro;
		if (intro != null) {
			if (!isBuyer)
				if (PlayerModel.Instance.player.lives < 1) {
					_pop_ups_controller.ShowPanel("cross_promo");
				}
		}
		
		close_btn.GetComponent<ClickSender>().enabled = true;
		buy_btn.GetComponent<ClickSender>().enabled = true;
		NGUITools.SetActive(gameObject, false);
	}
	
	/// <summary>
	/// _infos[i] gets the currency of the package whose id is 11 + i; it stays null when no package
	/// matches, and a later match overwrites an earlier one.
	/// </summary>
	private void ParseSlotData() {
		_infos = new string[4];
		for (int i = 0; i < _infos.Length; i++) {
			for (int j = 0; j < AppModel.Instance.packages.Count; j++) {
				int product_id = _product_start_index + i;
				if (AppModel.Instance.packages[j].id == product_id) {
					_infos[i] = AppModel.Instance.packages[j].currency.ToString();
				}
			}
		}
	}
}
