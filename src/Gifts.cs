/*
 * Runs a gifts dialog with two tabs: a give tab with a send-life button, and a received tab that
 * lists PlayerModel.gifts_pending as GiftSlot rows in a grid. OnEnable wires the buttons, and
 * Start scales the layout by dialogsMulty and opens the give tab. Show slides the panel in and
 * subscribes to PlayerModel.DataUpdate, which later refreshes the rows. ShowReceived rebuilds the
 * rows only when the pending list no longer matches them, and RefreshGiftsList recomputes each
 * row's state through the shared _gifts_slotes map. Clicking a row either sends a gift back
 * through FacebookController or sends an AMF accept request, and the server reply rebuilds
 * gifts_received before the rows are refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Amf;
using System;

/// <summary>
/// Each row offers one of three actions: accept a gift, send one back, or wait out a cooldown. The
/// same decision code runs in ShowGiftsLines and in RefreshGiftsList, so any change to it must be
/// made in both places.
/// </summary>
public class Gifts : MonoBehaviour {

	public GameObject gift_slot_pf;
    public GameObject pop_ups_controller;
    public GameObject label_txt;
    public GameObject close_btn;
    public GameObject gift_btn_go;
    public GameObject received_btn_go;
    public GameObject give_tab_go;
    public GameObject received_tab_go;
    public GameObject send_life_go;
    public GameObject label_life_go;
    public GameObject topScrollBarButton;
    public GameObject bottomScrollBarButton;
    public GameObject scrollBar;
    public GameObject giftsListArea;
    /// <summary>
    /// Rows are added as children of this grid, and setting grid.repositionNow asks it to lay them
    /// out again.
    /// </summary>
    public UIGrid grid;
	[HideInInspector]
	public List<GiftSlot> initedGifts;

	/// <summary>
	/// This button and askDescription are shown only when there are no pending gifts.
	/// </summary>
	public ClickSender askButton;
	public UISprite askIcon;
	public UILabel askDescription;
	/// <summary>
	/// Becomes true once the rows match the pending list; ShowReceived clears it to force a
	/// rebuild.
	/// </summary>
	private bool giftsLinesInited;
	private bool clickAllowed;

	private PopUpsController _pop_ups_controller;
	/// <summary>
	/// Keyed by the GiftVO instance from gifts_pending, so RefreshGiftsList can update each row's
	/// GameObject without rebuilding it.
	/// </summary>
	private Dictionary<GiftVO, GameObject> _gifts_slotes;
	/// <summary>
	/// Fetched and configured lazily on the first accept request.
	/// </summary>
	private RemoteManager _remote_manager;

	/// <summary>
	/// Guards the one-time scaling and subscription in ShowReceived, which runs many times; without
	/// it, a multiplier of 1.5 would compound to 2.25 on the second call.
	/// </summary>
	private bool askButtonInited = false;

	private bool recievedTabActive = false;
	/// <summary>
	/// The gift whose accept request is in flight; the success and fail handlers read it, and only
	/// one is tracked at a time.
	/// </summary>
	private GiftVO _accepting_gift;

	/// <summary>
	/// Subscribes the same four handlers that OnDisable removes, so closing and reopening the
	/// dialog never stacks them.
	/// </summary>
	void OnEnable(){
		ClickSender click_sender_r = close_btn.GetComponent<ClickSender>();
		click_sender_r.MouseClick += CloseMe;
		click_sender_r = gift_btn_go.GetComponent<ClickSender>();
        click_sender_r.SetLabel(TextUtil.Instance.GetText("btn_gift"), string.Empty);
		click_sender_r.MouseClick += ShowGift;
		click_sender_r = received_btn_go.GetComponent<ClickSender>();
        click_sender_r.SetLabel(TextUtil.Instance.GetText("btn_recieved"), string.Empty);
		click_sender_r.MouseClick += ShowReceived;
		click_sender_r = send_life_go.GetComponent<ClickSender>();
		// The GIFT_LIFE id and the "invite" panel id travel in the event that SendGift hands to
		// ShowPanel.
		click_sender_r.click_sender_event.id = AppConfig.Instance.GIFT_LIFE;
		click_sender_r.click_sender_event.panel_id = "invite";
		click_sender_r.MouseClick += SendGift;
        click_sender_r.SetLabel(TextUtil.Instance.GetText("btn_send"), string.Empty);
	}


	// Use this for initialization
	void Start () {
		// Created before ShowGift and before any rows are built, so the map is never null later
		// on.
		_gifts_slotes = new Dictionary<GiftVO, GameObject> ();
		_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController> ();

		UILabel label = label_txt.GetComponent<UILabel>();

		label.text = TextUtil.Instance.GetText("label_gift");

		label = label_life_go.GetComponent<UILabel>();
		string sendTitle = TextUtil.Instance.GetText("gift_life");
		label.text = sendTitle;

		// ShowGift ignores its argument, so passing null is fine here; it still plays the click
		// sound.
		ShowGift (null);

		UIPanel panel = giftsListArea.GetComponent<UIPanel>();
		// All four components are multiplied, so the centre offset and the size both scale. For
		// example, a multiplier of 2 turns (0, 10, 300, 400) into (0, 20, 600, 800).
		Vector4 range = panel.clipRange;
		range.w = range.w * AppConfig.Instance.dialogsMulty;
		range.z = range.z * AppConfig.Instance.dialogsMulty;
		range.x = range.x * AppConfig.Instance.dialogsMulty;
		range.y = range.y * AppConfig.Instance.dialogsMulty;
		panel.clipRange = range;
		// The cell sizes are scaled as well, so the rows keep filling the enlarged clip area.
		grid.cellWidth = grid.cellWidth * AppConfig.Instance.dialogsMulty;
		grid.cellHeight = grid.cellHeight * AppConfig.Instance.dialogsMulty;

		received_tab_go.transform.localPosition = received_tab_go.transform.localPosition * AppConfig.Instance.dialogsMulty;
	}

	void Show(){
		StartCoroutine(ShowIE());
	}

	/// <summary>
	/// Tweens the panel to local (0, 0, -10) over 0.2 s and hides the scroll controls. It
	/// subscribes to DataUpdate only after about 0.3 s, so refreshes begin after the slide-in.
	/// </summary>
	IEnumerator ShowIE () {
		yield return new WaitForEndOfFrame();

		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0f, 0f, -10f));
		settings.Add("islocal", true);
		settings.Add("time", 0.2f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(this.gameObject, settings); 

		NGUITools.SetActive(topScrollBarButton, false);
		NGUITools.SetActive(bottomScrollBarButton, false);
		NGUITools.SetActive(scrollBar, false);

		yield return new WaitForEndOfFrame();

		yield return new WaitForSeconds(0.3f);

		PlayerModel.Instance.DataUpdate += PlayerDataUpdate;
	}

	private void PlayerDataUpdate(){
		StartCoroutine(RefreshGiftsListWithDelay());
	}

	/// <summary>
	/// Waits 0.2 s before refreshing. This only updates the existing rows; it never adds or removes
	/// any.
	/// </summary>
	private IEnumerator RefreshGiftsListWithDelay(){

		yield return new WaitForSeconds(0.2f);

		RefreshGiftsList();
	}

	/// <summary>
	/// Used by both the send-life button and the ask button; it plays the click sound and passes
	/// the event on to the pop-ups controller.
	/// </summary>
	void SendGift(ClickSenderEvent cse){
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		_pop_ups_controller.ShowPanel(cse);
		
	}

	/// <summary>
	/// A non-null cse means a user click, which switches the tab visuals and resets the scrollbar.
	/// A null cse comes from ReinitGiftsListWithDelay and only resyncs the rows.
	/// </summary>
	void ShowReceived (ClickSenderEvent cse) {
		if(cse != null){
			recievedTabActive = true;
			if(_pop_ups_controller.Audio_Source){
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			}
			ClickSender my_click_sender = received_btn_go.GetComponent<ClickSender>();
			my_click_sender.is_locked = true;
			// The active tab's button is locked and tinted white, and the other one is unlocked
			// and tinted grey; ShowGift does the reverse.
			my_click_sender.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_orange_button";
			TweenColor tween_color1 = TweenColor.Begin(my_click_sender.colliding_sprite, 0.01f, Color.white);
			TweenColor tween_color2 = TweenColor.Begin(my_click_sender.label_go, 0.01f, Color.white);

			my_click_sender = gift_btn_go.GetComponent<ClickSender>();
			my_click_sender.is_locked = false;
			my_click_sender.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_green_button";
			tween_color1 = TweenColor.Begin(my_click_sender.colliding_sprite, 0.01f, Color.gray);
			tween_color2 = TweenColor.Begin(my_click_sender.label_go, 0.01f, Color.gray);
			NGUITools.SetActive(give_tab_go, false);
			NGUITools.SetActive(received_tab_go, true);
		}
		
		// Assumes the rows are current; the difference check below decides whether they must be
		// destroyed and rebuilt.
		giftsLinesInited = true;


		if(GiftsDifferencesExists()){
			if(initedGifts != null && initedGifts.Count > 0){
				for(int i = 0; i < initedGifts.Count; i++){
					if(initedGifts[i].gameObject != null){
						NGUITools.DestroyImmediate(initedGifts[i].gameObject);
					}
				}
			}
			// Clearing the map stops RefreshGiftsList from touching rows that were just destroyed.
			_gifts_slotes.Clear();

			giftsLinesInited = false;
		}

		if(!giftsLinesInited){
			// ShowGiftsLines spreads its work over later frames, so the empty check below reads
			// gifts_pending, not the rows.
			StartCoroutine(ShowGiftsLines());
		}
		// если это ручной запуск, то надо бы скроллбар сбросить
		if(cse != null){
			StartCoroutine(ResetScrollBar());
		}

		// если пусто
		if(PlayerModel.Instance.gifts_pending == null || PlayerModel.Instance.gifts_pending.Count < 1){

			askDescription.enabled = true;
			askDescription.text = TextUtil.Instance.GetText("Dialogs.Gifts.NoGiftsDescription");
			NGUITools.SetActive(askButton.gameObject, true);

			askButton.click_sender_event.id = AppConfig.Instance.GIFT_LIFE;
			askButton.click_sender_event.panel_id = "invite";
			askButton.SetLabel(TextUtil.Instance.GetText("Dialogs.Gifts.AskButtonTitle"), string.Empty);

			// Subscribes SendGift and scales the ask widgets once.
			if(!askButtonInited){
				askButton.MouseClick += SendGift;
				askIcon.transform.localPosition *= AppConfig.Instance.dialogsMulty;
				askDescription.transform.localScale *= AppConfig.Instance.dialogsMulty;
				askDescription.transform.localPosition *= AppConfig.Instance.dialogsMulty;
				askDescription.MakePixelPerfect();
				askButtonInited = true;
				
				// lineWidth is an integer, so the product is rounded; for example, 300 × 1.5 gives
				// 450.
				askDescription.lineWidth = Mathf.RoundToInt(askDescription.lineWidth * AppConfig.Instance.dialogsMulty);
				
				askButton.transform.localPosition *= AppConfig.Instance.dialogsMulty;
				askButton.colliding_sprite.transform.localScale *= AppConfig.Instance.dialogsMulty;
			}

		}
		else{
			askDescription.enabled = false;
			NGUITools.SetActive(askButton.gameObject, false);
		}
	}

	/// <summary>
	/// grid.repositionNow only takes effect on a later grid update, so the flag is set again on
	/// later frames, each time with the bar pushed near its start.
	/// </summary>
	private IEnumerator ResetScrollBar(){
		yield return new WaitForEndOfFrame();
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
		grid.repositionNow = true;
		bar.scrollValue = 0.001f;
		
		// For i = 1 to 5, the alpha goes 0.2, 0.4, 0.6, 0.8, 1.0, one step per frame.
		for(int i = 1; i <= 5; i++){
			barPanel.alpha = i/5f;
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f;
		clickAllowed = true;
		
		giftsLinesInited = true;
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f;
	}

	/// <summary>
	/// Builds one row per pending gift and replaces both initedGifts and _gifts_slotes.
	/// </summary>
	private IEnumerator ShowGiftsLines(){

		yield return new WaitForEndOfFrame();

		initedGifts = new List<GiftSlot>();
		
		_gifts_slotes = new Dictionary<GiftVO, GameObject> ();
		
		List<GameObject> acceptable_slotes = new List<GameObject>();
		List<GameObject> waiting_slotes = new List<GameObject>();
		
		bool unlimLives = false;
		
		// Unlimited lives are active while their end time is later than the current time.
		if(ChronoModel.Instance.unlimited_lifes_time > ChronoModel.Instance.current_time){
			unlimLives = true;
		}
		
		for (int i = 0; i < PlayerModel.Instance.gifts_pending.Count; i++) {
			GameObject gift_slot_go = NGUITools.AddChild(grid.gameObject, gift_slot_pf);
			GiftVO gift = PlayerModel.Instance.gifts_pending[i];

			// Lower-cases the label on the shared GiftVO itself, so the later lookups in
			// gifts_received and in the config use the same key. A label missing from giftsMaxQnt
			// makes the dictionary indexer throw.
			gift.label = gift.label.ToLower();

			// Copies the server-side quantity and cooldown data for this label into the pending
			// gift.
			if(PlayerModel.Instance.gifts_received.ContainsKey(gift.label)){
				gift.quantity = PlayerModel.Instance.gifts_received[gift.label].quantity;
				gift.timestamp = PlayerModel.Instance.gifts_received[gift.label].timestamp;
				gift.cooldown = PlayerModel.Instance.gifts_received[gift.label].cooldown;
				gift.countdown = PlayerModel.Instance.gifts_received[gift.label].countdown;
				gift.localTimeCounterFinish = PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish;
			}
			
			gift.max_quantity = AppConfig.Instance.giftsMaxQnt[gift.label.ToLower()];
			
			// Cleared for every row and set true again only in the cooldown branch below.
			gift.countdown = false;
			_gifts_slotes.Add(gift, gift_slot_go);
			string title = TextUtil.Instance.GetText("text_giftRecieved");
			GiftSlot gift_slot = gift_slot_go.GetComponent<GiftSlot>();
			
			gift_slot.gift = gift;
			gift_slot.giftsPanel = this;
			
			UIDragPanelContents draggablePanel = gift_slot_go.GetComponent<UIDragPanelContents>();
			if(draggablePanel != null){
				draggablePanel.draggablePanel = giftsListArea.GetComponent<UIDraggablePanel>();
			}
			
			initedGifts.Add(gift_slot);
			gift_slot.DressMe(gift.label, string.Empty, title);
			gift_slot.ShowPhoto(gift.sender.photo_Path);
			gift_slot.Lock(false);
			
			gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("text_accept", gift.sender.FirstName()), string.Empty);
			// OnGiftSlotClick uses this index into gifts_pending, so the rows must stay in list
			// order.
			gift_slot.click_sender.id_int = i;
			gift_slot.click_sender.MouseClick += OnGiftSlotClick;
			
			// An accepted gift gets a send-back button, which is locked with a countdown while its
			// cooldown runs. An unaccepted gift is locked when lives are full (for example, lives
			// 5 of life_slots 5) or when unlimited lives are active. Otherwise it is unlocked for
			// accepting if it is a life gift or its quantity is below the max. If no branch
			// matches, the row keeps the accept label and the unlocked state set above.
			if (gift.accepted) {
				
				if(!PlayerModel.Instance.CheckGiftCooldown(gift.sender.user_id, AppConfig.Instance.GIFT_LIFE)){
					gift.countdown = true;
					
					gift_slot.Lock(true);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_cooldown");
					gift_slot.time_left = PlayerModel.Instance.GetGiftCooldown(gift.sender.user_id, AppConfig.Instance.GIFT_LIFE);
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_sendBack"), string.Empty);
				}
				else{
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_sendBack"), string.Empty);
					gift_slot.Lock(false);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept", gift.sender.FirstName());
				}
			} else if (PlayerModel.Instance.player.lives >= PlayerModel.Instance.player.life_slots || unlimLives) {
				gift_slot.Lock(true);
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_maxLives");
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"), string.Empty);
			}else if(gift.label == AppConfig.Instance.GIFT_LIFE || gift.quantity < gift.max_quantity){
				
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept", gift.sender.FirstName());
				
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"), string.Empty);
				
				gift_slot.Lock(false);
			}
			
		}

		// Shows the scrollbar and settles the grid with the same sequence as ResetScrollBar.
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
		grid.repositionNow = true;
		bar.scrollValue = 0.001f;

		for(int i = 1; i <= 5; i++){
			barPanel.alpha = i/5f;
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f;
		clickAllowed = true;

		giftsLinesInited = true;

		yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		grid.repositionNow = true;
		bar.scrollValue = 0.01f;

	}

	/// <summary>
	/// Recomputes the state of the existing rows with the same rules as ShowGiftsLines. Here
	/// max_quantity comes from gifts_received instead of the config. When no branch matches, the
	/// row keeps the labels from the previous pass.
	/// </summary>
	public void RefreshGiftsList(){
		
		bool unlimLives = false;
		
		if(ChronoModel.Instance.unlimited_lifes_time > ChronoModel.Instance.current_time){
			unlimLives = true;
		}
		
		foreach(KeyValuePair<GiftVO, GameObject> valuePair in _gifts_slotes){
			GameObject slot = valuePair.Value;
			GiftVO gift = valuePair.Key;
			
			if(PlayerModel.Instance.gifts_received.ContainsKey(gift.label)){
				gift.quantity = PlayerModel.Instance.gifts_received[gift.label].quantity;
				gift.timestamp = PlayerModel.Instance.gifts_received[gift.label].timestamp;
				gift.max_quantity = PlayerModel.Instance.gifts_received[gift.label].max_quantity;
				gift.cooldown = PlayerModel.Instance.gifts_received[gift.label].cooldown;
				gift.countdown = PlayerModel.Instance.gifts_received[gift.label].countdown;
				gift.localTimeCounterFinish = PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish;
			}
			
			gift.countdown = false;
			
			string title = TextUtil.Instance.GetText("text_giftRecieved");
			GiftSlot gift_slot = slot.GetComponent<GiftSlot>();
			
			gift_slot.gift = gift;
			
			if (gift.accepted) {
				
				if(!PlayerModel.Instance.CheckGiftCooldown(gift.sender.user_id, AppConfig.Instance.GIFT_LIFE)){
					gift.countdown = true;
					
					gift_slot.Lock(true);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_cooldown");
					gift_slot.time_left = PlayerModel.Instance.GetGiftCooldown(gift.sender.user_id, AppConfig.Instance.GIFT_LIFE);
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_sendBack"), string.Empty);
				}
				else{
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_sendBack"), string.Empty);
					gift_slot.Lock(false);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept", gift.sender.FirstName());
				}
			} else if (PlayerModel.Instance.player.lives >= PlayerModel.Instance.player.life_slots || unlimLives) {
				gift_slot.Lock(true);
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_maxLives");
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"), string.Empty);
			} else if(gift.label == AppConfig.Instance.GIFT_LIFE || gift.quantity < gift.max_quantity){
				
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept", gift.sender.FirstName());
				
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"), string.Empty);
				
				gift_slot.Lock(false);
			}
			
		}
	}

	/// <summary>
	/// The accepted flag picks the path. Already accepted: send a gift back, record the cooldown,
	/// remove the pending entry, and rebuild the list after 0.1 s. Not accepted: ask the server to
	/// accept it.
	/// </summary>
	private void OnGiftSlotClick(ClickSenderEvent cse){
		string code = PlayerModel.Instance.gifts_pending[cse.id_int].label;
		string sender_id = PlayerModel.Instance.gifts_pending[cse.id_int].sender.user_id;
		string requestId = PlayerModel.Instance.gifts_pending[cse.id_int].request_id;

		if(PlayerModel.Instance.gifts_pending[cse.id_int].accepted){

			FacebookController.Instance.SendGift (sender_id, code);
			PlayerModel.Instance.SaveGiftCooldown(sender_id, code);
			// The rebuild is delayed, and ShowReceived(null) then sees that gifts_pending differs
			// from the rows and recreates them.
			PlayerModel.Instance.RemovePendingGift(requestId);
			StartCoroutine(ReinitGiftsListWithDelay());

			if(AppConfig.Instance.giftsButton != null){
				AppConfig.Instance.giftsButton.SetCount();
			}
			return;
		}
		
		// The flag is set before the request is sent, so a refresh while waiting already shows
		// send-back; OnFailGiftAccept sets it back to false.
		PlayerModel.Instance.gifts_pending[cse.id_int].accepted = true;
		_accepting_gift = PlayerModel.Instance.gifts_pending[cse.id_int];
		
		_pop_ups_controller.waiting.FadeInNoBack ();
		
		// The headers are added only on this first setup, so they are not duplicated on later
		// requests.
		if(_remote_manager == null){
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader( "Accept-Encoding", "gzip,deflate,sdch");
			
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		// The only parameter sent is the gift label.
		Amf3Array params_array = new Amf.Amf3Array();		
		params_array.DenseArray.Add(code);
		
		AMFRequest req = new AMFRequest(AppConfig.Instance.GIFTS_SERVICE, AppConfig.Instance.ACCEPT_GIFT_METHOD, params_array);
		req.successHandler += OnSuccessGiftAccept;
		req.failHandler += OnFailGiftAccept;
		_remote_manager.Call(req);

		if(AppConfig.Instance.giftsButton != null){
			AppConfig.Instance.giftsButton.SetCount();
		}
	}

	
	/// <summary>
	/// After 0.2 s, finds the map panel by name and asks its Intro to reload lives; if that panel
	/// is not in the scene, nothing happens.
	/// </summary>
	private IEnumerator UpdateLifes(){
		
		yield return new WaitForSeconds(0.2f);
		GameObject mapPanel = GameObject.Find("Map panel");
		if(mapPanel != null){
			Intro intro = mapPanel.GetComponent<Intro>();
			intro.UpdateLivesFromServer();
		}
	}
	
	private IEnumerator ReinitGiftsListWithDelay(){
		yield return new WaitForSeconds(0.1f);
		ShowReceived(null);
	}

	/// <summary>
	/// Each node is read inside its own try block, so a missing or malformed node only leaves its
	/// default value (0 or null) and is logged.
	/// </summary>
	private void OnSuccessGiftAccept(object data) {

		FacebookController.Instance.DeleteAppRequest(_accepting_gift.request_id);
		object serverData = null;

		if(data != null){

			try {
				serverData = ((AMFResponse)data).body.Content;
			} catch(Exception e) {
				Debug.Log("[OnSuccessGiftAccept] cannot find the \'response\'" );
			}
		}
		
		int count = 0;
		Amf3Object gift_obj = null;
		
		double serverTime = 0.0;
		if(serverData!=null){
			try {
				serverTime = Convert.ToDouble(Amf.Resolver.Resolve(serverData, new string[]{"serverTime"}));
			} catch(Exception e) {
				Debug.Log("[OnSuccessGiftAccept] cannot find the 'serverTime' node" );
			}
		}
		
		Amf3Array gifts_data = null;
		if(serverData!=null){
			try {
				gifts_data = (Amf.Amf3Array)Amf.Resolver.Resolve(serverData, new string[]{"gifts"});
			} catch(Exception e) {
				Debug.Log("[OnSuccessGiftAccept] cannot find the 'gifts' node" );
			}
		}

		// Replaced rather than merged, so when the gifts node is missing, gifts_received ends up
		// empty.
		PlayerModel.Instance.gifts_received = new Dictionary<string, GiftVO>();
		
		if(gifts_data != null){
			count = gifts_data.DenseArray.Count;
			
			GiftVO gift = null;
			
			gift_obj = null;
			for (int i = 0; i < count; i++) {
				gift_obj = (Amf3Object)gifts_data.DenseArray[i];
				
				gift = new GiftVO();
				gift.FillData(gift_obj);
				
				gift.name = gift.label;

				gift.cooldown = AppConfig.Instance.giftsCooldowns[gift.label.ToLower()];
				gift.max_quantity = AppConfig.Instance.giftsMaxQnt[gift.label.ToLower()];

				// Converts the server-side end of the cooldown to the local clock. For example,
				// with current_time 1000, timestamp 500, cooldown 300 and serverTime 700, this
				// gives 1000 + (800 − 700) = 1100.
				gift.localTimeCounterFinish = ChronoModel.Instance.current_time + ((gift.timestamp + gift.cooldown) - serverTime);
				// When the reply holds the same label twice, the first entry is kept.
				if(!PlayerModel.Instance.gifts_received.ContainsKey(gift.label)){
					PlayerModel.Instance.gifts_received.Add(gift.label, gift);
				}
			}
		}
		
		Amf3Array items_data = null;
		if(serverData!=null){
			try {
				items_data = (Amf.Amf3Array)Amf.Resolver.Resolve(serverData, new string[]{"items"});
			} catch(Exception e) {
				Debug.Log("[OnSuccessGiftAccept] cannot find the 'items' node" );
			}
		}
		
		// Refreshes the rows, updates the gifts counter, reloads lives, and hides the waiting
		// overlay after 0.5 s.
		RefreshGiftsList();
		
		if(AppConfig.Instance.giftsButton != null){
			AppConfig.Instance.giftsButton.SetCount();
		}
		
		StartCoroutine(UpdateLifes());
		StartCoroutine(RemoveWaitingWithDelay());

	}

	private IEnumerator RemoveWaitingWithDelay(){
		yield return new WaitForSeconds(0.5f);
		_pop_ups_controller.waiting.FadeOutNoBack (0.04f, 0.0f);
	}
	
	/// <summary>
	/// Reverts the accepted flag so the row offers accept again, then hides the waiting overlay at
	/// once.
	/// </summary>
	private void OnFailGiftAccept(object data) {

		Debug.LogError("[Gifts] [OnFailGiftAccept] data = " + data);

		AppModel.Instance.SendStats_error("Gifts", "[Gifts] [OnFailGiftAccept] data = " + data);
		_accepting_gift.accepted = false;
		RefreshGiftsList();
		if(AppConfig.Instance.giftsButton != null){
			AppConfig.Instance.giftsButton.SetCount();
		}

		_pop_ups_controller.waiting.FadeOutNoBack (0.04f, 0.0f);
	}

	/// <summary>
	/// Switches to the give tab; this is the mirror of the tab switch in ShowReceived.
	/// </summary>
	void ShowGift (ClickSenderEvent cse) {
		recievedTabActive = false;
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		ClickSender my_click_sender = received_btn_go.GetComponent<ClickSender>();
		my_click_sender.is_locked = false;
		my_click_sender.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_orange_button";
		TweenColor tween_color1 = TweenColor.Begin(my_click_sender.colliding_sprite, 0.01f, Color.gray);
		TweenColor tween_color2 = TweenColor.Begin(my_click_sender.label_go, 0.01f, Color.gray);
		
		my_click_sender = gift_btn_go.GetComponent<ClickSender>();
		my_click_sender.is_locked = true;
		my_click_sender.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_green_button";
		tween_color1 = TweenColor.Begin(my_click_sender.colliding_sprite, 0.01f, Color.white);
		tween_color2 = TweenColor.Begin(my_click_sender.label_go, 0.01f, Color.white);
		
		NGUITools.SetActive(give_tab_go, true);
		NGUITools.SetActive(received_tab_go, false);
	}
	
	/// <summary>
	/// Deactivating the GameObject makes Unity call OnDisable, which removes the handlers; the
	/// level is then unpaused.
	/// </summary>
	private void CloseMe (ClickSenderEvent cse = null) {
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		NGUITools.SetActive(this.gameObject, false);
		LevelModel.Instance.PauseLevel (false);
	}
	
	void OnDisable(){
		ClickSender click_sender_r = close_btn.GetComponent<ClickSender>();
		click_sender_r.MouseClick -= CloseMe;
		click_sender_r = gift_btn_go.GetComponent<ClickSender>();
		click_sender_r.MouseClick -= ShowGift;
		click_sender_r = received_btn_go.GetComponent<ClickSender>();
		click_sender_r.MouseClick -= ShowReceived;
		click_sender_r = send_life_go.GetComponent<ClickSender>();
		click_sender_r.MouseClick -= SendGift;
		// With this removed, a later Show has to subscribe again, so pending refreshes stop while
		// the dialog is closed.
		PlayerModel.Instance.DataUpdate -= PlayerDataUpdate;
	}

	/// <summary>
	/// Returns true when there are no rows, when a request id differs at the same index, or when
	/// the counts differ. For example, rows [A, B] against pending [A, C] return true at index 1,
	/// and rows [A] against [A, B] return true from the final count check.
	/// </summary>
	private bool GiftsDifferencesExists(){

		if(initedGifts == null || initedGifts.Count == 0){

			return true;
		}

		for (int i = 0; i < initedGifts.Count; i++) {
			if(i >= PlayerModel.Instance.gifts_pending.Count){

				return true;
			}
			if(initedGifts[i].gift.request_id != PlayerModel.Instance.gifts_pending[i].request_id){

				return true;
			}
		}

		return initedGifts.Count != PlayerModel.Instance.gifts_pending.Count;
	}
}
