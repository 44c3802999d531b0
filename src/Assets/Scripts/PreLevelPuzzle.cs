/*
 * Drives the pre-level popup for puzzle levels. DressMe is the entry point: it resets the
 * per-showing state, then starts ShowIE to slide the popup and friends list in, and UpdateBoosters
 * to wire and lay out the booster buttons. Selecting a booster takes its price from the player's
 * cash at once and adds it to _current_prize; deselecting gives it back. Close and Play both
 * return that running total to cash. Play then charges each selected booster again, sends the
 * start-level request and loads the level scene once the server answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreLevelPuzzle : MonoBehaviour {
	public GameObject pop_ups_controller;
	public UIPanel panelController;
	
	public GameObject label_txt;
	public UILabel description_txt;
	public GameObject close_btn, play_btn;
	public BoosterSelector booster_1;
	public BoosterSelector booster_2;
	public BoosterSelector booster_3;
	public BoosterSelector booster_4;
	public BoosterSelector booster_5;
	public BoosterSelector booster_6;
	public BoosterSlot slot_1;
	public BoosterSlot slot_2;
	public BoosterSlot slot_3;
	public BoosterSlot slot_4;
	public GameObject star_1_go, star_2_go, star_3_go;
	public GameObject friends_list_go;
	public GameObject top_container_go;
	public GameObject top_bg_go;
	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;
	public GameObject invite_all_btn;
	
	public GameObject arrow_go;
	
	/// <summary>
	/// Signed horizontal step for the hint arrow's tween. Move flips its sign after each leg, so
	/// the arrow swings back and forth between two x positions.
	/// </summary>
	private float _move = 0;
	
	public bool tablet_mode = false;
	
	public WaitingManager wManager;
	
	/// <summary>
	/// Set by DressMe for levels 7, 9, 13, 16, 19 and 42. While true, prices are neither taken from
	/// cash nor added to _current_prize, and PlayDo sends no purchases.
	/// </summary>
	[HideInInspector]
	public bool tutorialMode = false;
	
	private PopUpsController _pop_ups_controller;
	
	private UILabel _label_txt;
	
	/// <summary>
	/// Boosters picked during this showing. Unless tutorialMode is on, each one's price has already
	/// been taken from cash.
	/// </summary>
	private List<ItemVO> _selected_boosters = new List<ItemVO>();
	/// <summary>
	/// Running total of cash taken for the current selections; CloseMe and PlayDo add it back.
	/// Example: picking boosters priced 10 and 25 leaves it at 35, with cash 35 lower.
	/// </summary>
	private int _current_prize = 0;
	
	/// <summary>
	/// Holds whether the level has a time task. DressMe sets it true and UpdateBoosters clears it a
	/// frame later when no TIME task is found; PreselectBoosters skips the extra-time booster while
	/// it is false.
	/// </summary>
	private bool _time_task = false;
	
	/// <summary>
	/// Counted against _max_boosters. PlayDo appends the selections to it and hands the list to
	/// LevelModel.
	/// </summary>
	private List<ItemVO> _owned_boosters = new List<ItemVO>();
	
	/// <summary>
	/// Button i pairs with AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i] and with click id_int i. When the
	/// level has no time task, entry 5 is removed, leaving five buttons.
	/// </summary>
	private List<BoosterSelector> _booster_buttons;
	/// <summary>
	/// Set to 5 by DressMe; SelectBooster accepts a pick only while owned plus selected boosters
	/// stay below it.
	/// </summary>
	private int _max_boosters;
	private List<BoosterSlot> _booster_slots;
	
	/// <summary>
	/// Maps booster names to button indices 0 to 5; DressMe fills it.
	/// </summary>
	private Dictionary<string,int> _name_to_id = new Dictionary<string,int>();
	
	private RemoteManager _remote_manager;
	
	private AudioSource _audio_source;
	
	/// <summary>
	/// Shared by all stars: each AnimateStar call overwrites it, and AnimateStarStep2 tweens back
	/// to whatever value was stored last.
	/// </summary>
	private Vector3 _star_scale;
	
	/// <summary>
	/// Stays null until the first RemoveAllTooltips call, which ShowTooltipBooster always makes
	/// before adding to it.
	/// </summary>
	private List<GameObject> openedTooltips;
	
	/// <summary>
	/// False until the first DressMe. Until then, stored local positions are multiplied by
	/// dialogsMulty; later showings use them as they stand, because the earlier showing left them
	/// at their scaled values.
	/// </summary>
	private bool inited = false;
	
	/// <summary>
	/// Labels the optional invite button with a text key chosen by tablet_mode and hooks its click
	/// to InviteAll.
	/// </summary>
	void Start () {
		_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController>();
		if(invite_all_btn!=null){
			ClickSender cs = invite_all_btn.GetComponent<ClickSender>();
			if(tablet_mode){
				cs.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"), "");
			}else{
				cs.SetLabel(TextUtil.Instance.GetText("text_invite"), "");
			}
			cs.MouseClick += InviteAll;
		}
	}
		
	/// <summary>
	/// Guests are sent to the login panel; other users get the invite panel.
	/// </summary>
	private void InviteAll(ClickSenderEvent cse){
		if(AppModel.Instance.user_type=="guest"){
			cse.panel_id="facebook_login";
		}else{
			cse.panel_id="invite";
			cse.id="invite";
		}
		_pop_ups_controller.ShowPanel(cse);
	}

	/// <summary>
	/// Click handler for a booster button that is not selected yet; UpdateBoosters and
	/// RefreshBoostersView fill cse.id and cse.id_int.
	/// </summary>
	public void SelectBooster(ClickSenderEvent cse){
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		}
		
		int boosters=3;
		
		if(tutorialMode){
			boosters=1;
		}
		
		if(!AppModel.Instance.items_library.ContainsKey(cse.id)){
			Debug.LogError("[SelectBooster] No item data for item "+cse.id);
			return;
		}
			
		ItemVO boosterVO = AppModel.Instance.items_library[cse.id];
		
		//проверка максимального количества бустеров
		if(_owned_boosters.Count + _selected_boosters.Count < _max_boosters){
			
			//увеличивание суммы
			if(!tutorialMode){
				// The price is added up front and taken off again below if the player cannot pay.
				_current_prize += boosterVO.price;
			}
			
			//проверка возможности покупки
			if(boosterVO.price <= PlayerModel.Instance.player.cash || tutorialMode){
			
				_selected_boosters.Add(boosterVO);
				
				if(!tutorialMode){
					PlayerModel.Instance.player.cash -= boosterVO.price;
					PlayerModel.Instance.Updated();
				}
				
				// Swapping handlers makes the next click on the same button call DeselectBooster,
				// which refunds the price.
				if(cse.clicked_game_object!=null){
					ClickSender cs = cse.clicked_game_object.GetComponent<ClickSender>();
					cs.MouseClick -= SelectBooster;
					cs.MouseClick += DeselectBooster;
				}
				
				// id_int is the button's index in _booster_buttons, set when the click event is
				// wired.
				BoosterSelector boosterSelector=_booster_buttons[cse.id_int];
				boosterSelector.already_owned=true;
				
				RefreshBoostersView(boosters);
							
			}else{
			
				if(!tutorialMode){
					_current_prize -= boosterVO.price;
				}
				
				_pop_ups_controller.ShowAdditionalPanel("coins");
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Undoes SelectBooster for the clicked button: restores its select handler, refunds the price
	/// and drops the booster from _selected_boosters.
	/// </summary>
	private void DeselectBooster(ClickSenderEvent cse){
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		}
		
		// Needs clicked_game_object, which UpdateBoosters sets on each button's click event.
		ClickSender cs = cse.clicked_game_object.GetComponent<ClickSender>();
		cs.MouseClick -= DeselectBooster;
		cs.MouseClick += SelectBooster;
		
		BoosterSelector boosterSelector=_booster_buttons[cse.id_int];
		boosterSelector.already_owned=false;
		
		// Detaches the matching top slot's handler, if a slot exists at the same index.
		if(this._booster_slots!=null) {
			if (cse.id_int<_booster_slots.Count && _booster_slots[cse.id_int]!=null){
				cs = _booster_slots[cse.id_int].GetComponent<ClickSender>();
				cs.MouseClick -= DeselectBoosterTop;
			}
		}
		
		// When item data is missing, the handler swap above has already happened, but no refund is
		// made.
		if(!AppModel.Instance.items_library.ContainsKey(cse.id)){
			Debug.LogError("[DeselectBooster] No item data for item "+cse.id);
			return;
		}
		ItemVO itemVO = AppModel.Instance.items_library[cse.id];
		
		// Reverses the charge made in SelectBooster, or in PreselectBoosters.
		_current_prize -= itemVO.price;
		PlayerModel.Instance.player.cash += itemVO.price;
		PlayerModel.Instance.Updated();
		
		// Only the first entry with a matching id is removed.
		for(int i=0;i<_selected_boosters.Count;i++) {
			if(_selected_boosters[i].id==itemVO.id) {
				Debug.LogError("[DeselectBooster] removed from _selected_boosters = "+cse.id);
				_selected_boosters.RemoveAt(i);
				break;
			}
		}
		
		RefreshBoostersView();
	}
	
	/// <summary>
	/// Deselects a booster through its top slot. It mirrors DeselectBooster, but rewires the
	/// booster button at the same index instead of the slot.
	/// </summary>
	private void DeselectBoosterTop(ClickSenderEvent cse){
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		}
		
		ClickSender cs = cse.clicked_game_object.GetComponent<ClickSender>();
		cs.MouseClick -= DeselectBoosterTop;
		
		cs = _booster_buttons[cse.id_int].GetComponent<ClickSender>();
		cs.MouseClick -= DeselectBooster;
		cs.MouseClick += SelectBooster;
		
		if(!AppModel.Instance.items_library.ContainsKey(cse.id)){
			Debug.LogError("[DeselectBoosterTop] No item data for item "+cse.id);
			return;
		}
		ItemVO itemVO = AppModel.Instance.items_library[cse.id];
		
		_current_prize -= itemVO.price;
		PlayerModel.Instance.player.cash += itemVO.price;
		PlayerModel.Instance.Updated();
		
		for(int i=0;i<_selected_boosters.Count;i++) {
			if(_selected_boosters[i].id==itemVO.id) {
				_selected_boosters.RemoveAt(i);
				break;
			}
		}
		
		RefreshBoostersView();
		
	}
		
	/// <summary>
	/// Reassigns each button's index, unlocks it, reinitialises it and grays every button whose
	/// item is currently selected.
	/// </summary>
	private void RefreshBoostersView(int count=3){
		
		for(int i=0;i<_booster_buttons.Count;i++){
			
			ClickSender cs = _booster_buttons[i].GetComponent<ClickSender>();
			cs.click_sender_event.id_int = i;
			cs.is_locked = false;
			
			BoosterSelector boosterSelector=_booster_buttons[i];
			boosterSelector.Init();
			
			boosterSelector.GrayMe(false);
			
			// A button is grayed when its item id matches any selected booster; a button whose id
			// is missing from items_library logs once per selection and stays ungrayed.
			for(int j=0;j<_selected_boosters.Count;j++) {
				
				if(!AppModel.Instance.items_library.ContainsKey(cs.click_sender_event.id)){
					Debug.LogError("[RefreshBoostersView] No item data for item "+cs.click_sender_event.id);
					continue;
				}
				
				if(_selected_boosters[j].id==AppModel.Instance.items_library[cs.click_sender_event.id].id) {
					cs.is_locked = false;
					boosterSelector.GrayMe(true);
				}
				
			}
			
		}
		
	}
		
	/// <summary>
	/// Auto-selects each configured booster whose quantity is above zero and whose price is no more
	/// than current cash, charging it the way SelectBooster does.
	/// </summary>
	private void PreselectBoosters() {
		
		int boostersToBuy=0;
		
		_owned_boosters=new List<ItemVO>();
		_selected_boosters=new List<ItemVO>();
		
		for(int i=0;i<AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS.Count;i++) {
			
			if(!AppModel.Instance.items_library.ContainsKey(AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i])){
				Debug.LogError("[PreselectBoosters] No item data for item "+AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]);
				continue;
			}
			
			ItemVO vo = AppModel.Instance.items_library[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]];
			
			// Cash drops with each preselection, so later boosters in the list are checked against
			// what is left.
			if(vo.quantity>0 && vo.price<=PlayerModel.Instance.player.cash) {
				
				// If no timer
				if(vo.name==AppConfig.BOOST_EXTRA_TIME && !this._time_task) {
					continue;
				}
				
				_current_prize+=vo.price;
				
				PlayerModel.Instance.player.cash-=vo.price;
				PlayerModel.Instance.Updated();
				
				// The button index comes from _name_to_id, not from the loop index i.
				int j=_name_to_id[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]];
				BoosterSelector selector=_booster_buttons[j];
				selector.GrayMe(true);
				selector.SetQty(vo.quantity);
				selector.already_owned=true;
				
				ClickSender cs=_booster_buttons[j].GetComponent<ClickSender>();
				cs.MouseClick -= SelectBooster;
				cs.MouseClick += DeselectBooster;
			
				_selected_boosters.Add(vo);
				
				continue;
				
			}
			
		}
		
	}
		
	/// <summary>
	/// Entrance animation. It slides the popup in, brings in the friends list and, after a short
	/// wait, starts the tutorial for the current level.
	/// </summary>
	private IEnumerator ShowIE(){
		UIPanel frPanel = friends_list_go.GetComponent<UIPanel>();
		frPanel.enabled = false;
		Vector3 fr_pos = Vector3.one;
		
		// Moves the popup from DressMe's off-screen start to the centre over 0.3 seconds.
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0,0,-20));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype",iTween.EaseType.linear);
		iTween.MoveTo(gameObject,settings);
		
		if(tablet_mode) {
			// end pos for friend container
			fr_pos = friends_list_go.transform.localPosition*(inited?1f:AppConfig.Instance.dialogsMulty);
			// Starts the list 70 scaled units along x, then tweens it to its end position after
			// the popup's 0.3 second slide.
			friends_list_go.transform.localPosition = new Vector3(70f*AppConfig.Instance.dialogsMulty,fr_pos.y,fr_pos.z);
			
			frPanel.enabled = true;
			
			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal", true);
			settings.Add("time", 0.3f);
			settings.Add("easetype",iTween.EaseType.easeOutCirc);
			settings.Add("delay",0.3f);
			iTween.MoveTo(friends_list_go,settings);
		} else {
			fr_pos = friends_list_go.transform.localPosition;
			// On phones the list drops by one screen height in world units and rises to half a
			// screen below centre. Example: Screen.height 800 gives a target y of -400 times
			// pixelSize.
			fr_pos.y -= Screen.height*AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
			fr_pos.y = -Screen.height/2f*AppConfig.Instance.pixelSize;
			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal", true);
			settings.Add("time", 0.3f);
			settings.Add("easetype",iTween.EaseType.linear);
			settings.Add("delay",0.5f);
			iTween.MoveTo(friends_list_go,settings);
		}
		
		// DressMe disabled panelController; it comes back on one frame later.
		yield return new WaitForEndOfFrame();
		if(panelController != null) {
			panelController.enabled = true;
		}
		
		yield return new WaitForSeconds(0.2f);
		
		// Each listed level enables the tutorial panel, points it at this popup and starts that
		// level's tutorial coroutine.
		if(tutorialMode){
			
			if(LevelModel.Instance.current_level==7){
				tutorialMode=true;
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel=this;
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial7());
			}
			
			if(LevelModel.Instance.current_level==9){
				tutorialMode=true;
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel=this;
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial9());
			}
			
			if(LevelModel.Instance.current_level==13){
				tutorialMode=true;
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel=this;
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial13());
			}
			
			if(LevelModel.Instance.current_level==16){
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel=this;
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial16());
			}
			
			if(LevelModel.Instance.current_level==19){
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel=this;
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial19());
			}
			
			if(LevelModel.Instance.current_level==42){
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel=this;
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial42());
			}
			
			// On tablets the tutorial panel is shifted 100 scaled units to the right.
			if(tablet_mode){
				_pop_ups_controller.tutorialPanel.transform.localPosition+=new Vector3(100f,0,0)*AppConfig.Instance.dialogsMulty;
			}
			
		}
		
	}
	
	/// <summary>
	/// Runs one frame after DressMe. It fills each button's price and click data and hooks up the
	/// select and hold handlers. It then shows or drops the extra-time button, depending on whether
	/// the level has a time task, and lays the buttons out.
	/// </summary>
	private IEnumerator UpdateBoosters(){
		
		// Show all boosters
		yield return new WaitForEndOfFrame();
			
		bool timeTaskFound = false;
			
		if(AppModel.Instance.levels_library.Count>0 && LevelModel.Instance.current_level>0){
			// levels_library is zero-based, so level 1 reads entry 0.
			List<int> tasks = AppModel.Instance.levels_library[LevelModel.Instance.current_level-1].tasks;
			if(tasks!=null) {
				for(int i=0;i<tasks.Count;i++) {
					if(tasks[i]== (int)ETask.TIME) {
						timeTaskFound = true;
						break;
					}
				}
			}
		}
			
		// AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i] is indexed for every button, so that list needs
		// at least as many entries as there are buttons.
		for(int i=0;i<_booster_buttons.Count;i++){
			
			UILabel ui_label = null;
			ClickSender cs = null;
			
			if(_booster_buttons[i] == null) {
				Debug.LogError("[DressMe1] Booster "+i+" is not inited");
				continue;
			}
			
			ui_label = _booster_buttons[i].GetComponent<BoosterSelector>().label.GetComponent<UILabel>();
			
			if(!AppModel.Instance.items_library.ContainsKey(AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i])){
				Debug.LogError("[DressMe] No item data for item "+AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]);
				continue;
			}
			
			ItemVO item = AppModel.Instance.items_library[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]];
			
			ui_label.text=item.price.ToString();
			
			_booster_buttons[i].GetComponent<BoosterSelector>().item_name=AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i];
			
			cs = _booster_buttons[i].GetComponent<ClickSender>();
			cs.click_sender_event.id_int = i;
			cs.click_sender_event.id = AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i];
			cs.click_sender_event.clicked_game_object = _booster_buttons[i].gameObject;
			// Each call adds these handlers, and CloseMe removes them again.
			cs.MouseClick += SelectBooster;
			cs.MouseHold += ShowTooltipBooster;
			
		}
		
		// Writes the price labels again, putting "-" on any button whose item has no data.
		for(int i=0;i<_booster_buttons.Count;i++){
			
			if(_booster_buttons[i] == null) {
				continue;
			}
			
			UILabel ui_label = _booster_buttons[i].label.GetComponent<UILabel>();
			if(AppModel.Instance.items_library.ContainsKey(AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i])){
				ui_label.text=AppModel.Instance.items_library[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]].price.ToString();
			}else{
				ui_label.text="-";
				Debug.LogError("No price data for item "+AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]);
			}
		}
		
		// The sixth button is visible only when the level has a time task.
		if(booster_6 != null) {
			NGUITools.SetActive(booster_6.gameObject, timeTaskFound);
		}
		
		if(!timeTaskFound) {
			
			// Remove boosters and set proper positions
			_time_task = false;
			
			// Drops the sixth button and its handlers, so later loops cover only five.
			if(_booster_buttons.Count>5){
				ClickSender cs = _booster_buttons[5].GetComponent<ClickSender>();
				cs.MouseClick -= SelectBooster;
				cs.MouseHold -= ShowTooltipBooster;
				_booster_buttons.RemoveAt(5);
			}
			// Apart from the null check above, these index lookups assume the first five (or six)
			// buttons are present.
			if(tablet_mode) {
				_booster_buttons[3].transform.localPosition = new Vector3(-63f*AppConfig.Instance.dialogsMulty,_booster_buttons[3].transform.localPosition.y,_booster_buttons[3].transform.localPosition.z);
				_booster_buttons[4].transform.localPosition = new Vector3(63f*AppConfig.Instance.dialogsMulty,_booster_buttons[4].transform.localPosition.y,_booster_buttons[4].transform.localPosition.z);
			} else {
				// Five phone buttons sit 145 scaled units apart and centred: -290, -145, 0, 145,
				// 290.
				_booster_buttons[0].transform.localPosition = new Vector3(-290f*AppConfig.Instance.dialogsMulty,_booster_buttons[0].transform.localPosition.y,_booster_buttons[0].transform.localPosition.z);
				_booster_buttons[1].transform.localPosition = new Vector3(-145f*AppConfig.Instance.dialogsMulty,_booster_buttons[1].transform.localPosition.y,_booster_buttons[1].transform.localPosition.z);
				_booster_buttons[2].transform.localPosition = new Vector3(0*AppConfig.Instance.dialogsMulty,_booster_buttons[2].transform.localPosition.y,_booster_buttons[2].transform.localPosition.z);
				_booster_buttons[3].transform.localPosition = new Vector3(145f*AppConfig.Instance.dialogsMulty,_booster_buttons[3].transform.localPosition.y,_booster_buttons[3].transform.localPosition.z);
				_booster_buttons[4].transform.localPosition = new Vector3(290f*AppConfig.Instance.dialogsMulty,_booster_buttons[4].transform.localPosition.y,_booster_buttons[4].transform.localPosition.z);
			}
		} else {
			
			if(tablet_mode) {
				_booster_buttons[3].transform.localPosition = new Vector3(-126.9f*AppConfig.Instance.dialogsMulty,_booster_buttons[3].transform.localPosition.y,_booster_buttons[3].transform.localPosition.z);
				_booster_buttons[4].transform.localPosition = new Vector3(0*AppConfig.Instance.dialogsMulty,_booster_buttons[4].transform.localPosition.y,_booster_buttons[4].transform.localPosition.z);
			} else {
				// Six phone buttons sit 125 scaled units apart: -315, -190, -65, 65, 190, 315.
				_booster_buttons[0].transform.localPosition = new Vector3(-315f*AppConfig.Instance.dialogsMulty,_booster_buttons[0].transform.localPosition.y,_booster_buttons[0].transform.localPosition.z);
				_booster_buttons[1].transform.localPosition = new Vector3(-190f*AppConfig.Instance.dialogsMulty,_booster_buttons[1].transform.localPosition.y,_booster_buttons[1].transform.localPosition.z);
				_booster_buttons[2].transform.localPosition = new Vector3(-65f*AppConfig.Instance.dialogsMulty,_booster_buttons[2].transform.localPosition.y,_booster_buttons[2].transform.localPosition.z);
				_booster_buttons[3].transform.localPosition = new Vector3(65f*AppConfig.Instance.dialogsMulty,_booster_buttons[3].transform.localPosition.y,_booster_buttons[3].transform.localPosition.z);
				_booster_buttons[4].transform.localPosition = new Vector3(190f*AppConfig.Instance.dialogsMulty,_booster_buttons[4].transform.localPosition.y,_booster_buttons[4].transform.localPosition.z);
				_booster_buttons[5].transform.localPosition = new Vector3(315f*AppConfig.Instance.dialogsMulty,_booster_buttons[5].transform.localPosition.y,_booster_buttons[5].transform.localPosition.z);
			}
		}
		
		RefreshBoostersView();
	}
	
	/// <summary>
	/// Prepares and opens the popup for LevelModel's current level. It has to run before any
	/// booster click, because it builds _booster_buttons and _name_to_id.
	/// </summary>
	public void DressMe(){
		
		// Starts half a screen width to the right, so ShowIE can slide the popup into view.
		transform.localPosition = new Vector3(Screen.width/2f*AppConfig.Instance.pixelSize,0,-10);
		
		if(panelController != null) {
			panelController.enabled = false;
		}
		
		if(LevelModel.Instance.current_level==7 || LevelModel.Instance.current_level==9 || LevelModel.Instance.current_level==13 || LevelModel.Instance.current_level==16 || LevelModel.Instance.current_level==19 || LevelModel.Instance.current_level==42){
			tutorialMode=true;
		}
		
		// ShowIE runs synchronously up to its first yield, so its friends-list positioning reads
		// inited before it is set further down.
		StartCoroutine(ShowIE());
		
		LevelModel.Instance.prelevel_boosters=new List<ItemVO>();
		
		_label_txt = label_txt.GetComponent<UILabel>();
		_label_txt.text = TextUtil.Instance.GetText("text_level")+" "+LevelModel.Instance.current_level;
		
		if(description_txt!=null){
			description_txt.text = TextUtil.Instance.GetText("text_tip");
		}
		
		star_1_go.GetComponent<UISprite>().enabled = false;
		star_2_go.GetComponent<UISprite>().enabled = false;
		star_3_go.GetComponent<UISprite>().enabled = false;
		
		// Stars are keyed by level.number - 1, and only a stored entry triggers the animation.
		if(LevelModel.Instance.level!=null && PlayerModel.Instance.player != null && PlayerModel.Instance.player.stars != null && PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number-1)) {
			// Example: 2 stars animates the first two stars, with delays of 0 and 0.4 seconds.
			if(PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1] > 0) AnimateStar(star_1_go, 0);
			if(PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1] > 1) AnimateStar(star_2_go, 0.4f);
			if(PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1] > 2) AnimateStar(star_3_go, 0.8f);
		}
		
		
		_selected_boosters = new List<ItemVO>();
		_booster_buttons = new List<BoosterSelector>();
		_name_to_id = new Dictionary<string,int>();
		_booster_slots = new List<BoosterSlot>();
		_current_prize = 0;
		_max_boosters = 5;
			
		// These subscriptions are added on every DressMe, and CloseMe removes them.
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick += CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_play"), "");
		
		cs.MouseClick += Play;

		// Shows the bouncing hint arrow only on level 2 when hi_scores holds exactly two entries.
		if(PlayerModel.Instance.player.hi_scores.Count == 2 && LevelModel.Instance.current_level==2) {
			Vector3 pos = arrow_go.transform.localPosition*(inited?1f:AppConfig.Instance.dialogsMulty);
			if(tablet_mode) {
				pos.x += 35f*AppConfig.Instance.dialogsMulty;
				_move = -35f*AppConfig.Instance.dialogsMulty;
			} else {
				// On phones the arrow starts 35 units left of its stored spot and swings right by
				// 35; tablets mirror this.
				pos.x -= 35f*AppConfig.Instance.dialogsMulty;
				_move = 35f*AppConfig.Instance.dialogsMulty;
			}
			arrow_go.transform.localPosition = pos;
			
			pos.x += _move;
			TweenPosition tp = TweenPosition.Begin(arrow_go,1,pos);
			tp.onFinished += Move;
			
			NGUITools.SetActive(arrow_go,true);
		} else {
			NGUITools.SetActive(arrow_go,false);
		}
		
		if(!inited) {
			inited = true;
			StartCoroutine(ReinitPlayButtonText(cs.label_go));
		}
			
		// A null entry is tolerated in the loop below and in UpdateBoosters' first loops, but not
		// in the layout code.
		_booster_buttons.Add(booster_1);
		_booster_buttons.Add(booster_2);
		_booster_buttons.Add(booster_3);
		_booster_buttons.Add(booster_4);
		_booster_buttons.Add(booster_5);
		_booster_buttons.Add(booster_6);
		for (int i = 0; i < _booster_buttons.Count; i++) {
			if (_booster_buttons[i] != null) {
				_booster_buttons[i].tablet_mode = tablet_mode;
			}
		}
		
		_name_to_id.Add(AppConfig.BOOST_TAKE_AWAY_CARDS,0);
		_name_to_id.Add(AppConfig.BOOST_EXTRA_JOKER,1);
		_name_to_id.Add(AppConfig.BOOST_SHOW_ALL_CARDS,2);
		_name_to_id.Add(AppConfig.BOOST_EXTRA_CARDS,3);
		_name_to_id.Add(AppConfig.BOOST_ELF,4);
		_name_to_id.Add(AppConfig.BOOST_EXTRA_TIME,5);
		
		// Provisionally true; UpdateBoosters corrects it once the level's tasks are read.
		_time_task = true;
		
		StartCoroutine(UpdateBoosters());
		
	}
	
	/// <summary>
	/// Runs when each one-second arrow tween ends. It unhooks itself, reverses the step and starts
	/// the next leg.
	/// </summary>
	private void Move(UITweener tween){
		if(tween != null) {
			tween.onFinished -= Move;
			
			_move = -1f*_move;
			Vector3 pos = arrow_go.transform.localPosition;
			pos.x += _move;
			TweenPosition tp = TweenPosition.Begin(arrow_go,1,pos);
			tp.onFinished += Move;
		}
	}
	
	private IEnumerator ReinitPlayButtonText(GameObject label) {
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Shows a star, shrinks it to 1 percent, then grows it to 140 percent of its size over 0.4
	/// seconds after the given delay. AnimateStarStep2 then settles it back to its stored size in
	/// 0.2 seconds.
	/// </summary>
	private void AnimateStar(GameObject star_go, float delay) {
		UISprite ui_sprite = star_go.GetComponent<UISprite>();
		ui_sprite.enabled = true;
		ui_sprite.MakePixelPerfect();
		_star_scale = star_go.transform.localScale;
		Vector3 vect = _star_scale*0.01f;
		star_go.transform.localScale = vect;
		vect = _star_scale*1.4f;
		TweenScale ts = TweenScale.Begin(star_go,0.4f,vect);
		ts.onFinished += AnimateStarStep2;
		ts.delay = delay;
	}
	
	private void AnimateStarStep2(UITweener ui_tween) {
		if(ui_tween != null) {
			ui_tween.onFinished -= AnimateStarStep2;
			TweenScale.Begin(ui_tween.gameObject,0.2f,_star_scale).delay = 0;
		}
	}
	
	/// <summary>
	/// Hides the popup, refunds the cash taken for selections, unhooks every handler added by
	/// DressMe and UpdateBoosters and resets the button visuals.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse){
		NGUITools.SetActive(gameObject,false);
				
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick -= CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();
		cs.MouseClick -= Play;
		
		// Gives back everything SelectBooster and PreselectBoosters charged during this showing.
		PlayerModel.Instance.player.cash+=_current_prize;
		PlayerModel.Instance.Updated();
		
		int boosters=_booster_buttons.Count;
		
		for(int i=0;i<boosters;i++){
			
			ClickSender csTemp = _booster_buttons[i].GetComponent<ClickSender>();
			csTemp.MouseClick -= SelectBooster;
			csTemp.MouseClick -= DeselectBooster;
			csTemp.MouseHold -= ShowTooltipBooster;
			
			BoosterSelector temp=_booster_buttons[i].GetComponent<BoosterSelector>();
			temp.GrayMe(false);
			temp.already_owned=false;
			
		}
		
		UIPanel frPanel = friends_list_go.GetComponent<UIPanel>();
		frPanel.enabled = false;
		
		
		_pop_ups_controller.HidePanel("pre_level_puzzle");
	}
	/// <summary>
	/// Entry point for the Play button; the work runs as a coroutine so it can wait for the fade.
	/// </summary>
	public void Play(ClickSenderEvent cse){
		StartCoroutine(PlayDo(cse));
	}
	
	private IEnumerator PlayDo(ClickSenderEvent cse){
		
		if(_pop_ups_controller.Audio_Source!=null) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		// Starts the fade and waits 0.1 seconds, then parks the popup off screen at y = -3000.
		wManager.FadeIn();
		yield return new WaitForSeconds(0.1f);
			
			
		Vector3 pos = gameObject.transform.localPosition;
		pos.y = -3000;
		gameObject.transform.localPosition = pos;
		
		// Cash is refunded here and charged again per booster below, so outside tutorials the
		// balance ends where selection left it.
		PlayerModel.Instance.player.cash+=_current_prize;
		PlayerModel.Instance.Updated();
		
		// Looked up and configured once; later plays reuse it without adding the headers again.
		if(_remote_manager == null) {
			
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type","application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding","gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		// Request content is, in order: the purchase map, false, and an empty removal list.
		Amf.Amf3Array content = new Amf.Amf3Array();
		Amf.Amf3Array boosters_to_purchase = new Amf.Amf3Array();
		
		if(_selected_boosters.Count>0) {
			for (int i = 0; i < _selected_boosters.Count; i++)  {
				// Each selected booster is sent with quantity 1 and reported to stats at its
				// price.
				_selected_boosters[i].quantity = 1;
				if(!tutorialMode){
					boosters_to_purchase.AssociativeArray.Add(_selected_boosters[i].name, _selected_boosters[i].quantity);
					AppModel.Instance.SendStats_helper_buy(_selected_boosters[i].name,_selected_boosters[i].price);
				}
			}
		}
		
		content.DenseArray.Add(boosters_to_purchase);
	
		content.DenseArray.Add(false);
		
		if(!tutorialMode){
			for (int i = 0; i < _selected_boosters.Count; i++)  {
				ItemVO booster = _selected_boosters[i];
				PlayerModel.Instance.player.cash-=booster.price;
			}
			PlayerModel.Instance.Updated();
		}
		
		// The level scene reads the chosen boosters from LevelModel.prelevel_boosters.
		_owned_boosters.AddRange(_selected_boosters);
		LevelModel.Instance.prelevel_boosters = _owned_boosters;
		
		Amf.Amf3Array boosters_to_remove = new Amf.Amf3Array();
		content.DenseArray.Add(boosters_to_remove);
		
		AMFRequest start_level_service = new AMFRequest(AppConfig.Instance.LEVEL_SERVICE,AppConfig.Instance.START_LEVEL_METHOD,content);
		start_level_service.successHandler += new OnResponseDelegate(this.OnSuccess);
		start_level_service.failHandler += new OnResponseDelegate(this.OnFail);
		_remote_manager.Call( start_level_service );
		
	}
	
	/// <summary>
	/// Reads the lives block from the start-level response and updates lives, life slots and the
	/// next refill time, then loads the level scene.
	/// </summary>
	private void OnSuccess(System.Object data) {
		if(data != null){
			object content ;
			content = ((AMFResponse)data).body.Content;
			
			Amf.Amf3Array lives_data = (Amf.Amf3Array) Amf.Resolver.Resolve(content, new string[] {"lives"});
			
			if(lives_data != null) {
				// The server sends lives as a fractional count; its whole part is the number of
				// lives. The casts require "lives" to be a boxed double and "lifeSlots" a boxed
				// int.
				double lives_db = Math.Floor((double)lives_data.AssociativeArray["lives"]);
				PlayerModel.Instance.player.lives = (int) lives_db;
			
				PlayerModel.Instance.player.life_slots = (int)lives_data.AssociativeArray["lifeSlots"];
				if(PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
					// Example: lives 3.25 with a refill time of 1800 gives 450 elapsed and 1350
					// remaining, so the next refill is at current_time + 1350.
					double time_delay = (((double)lives_data.AssociativeArray["lives"] - (int)lives_db) * AppConfig.Instance.LIFE_REFILL_TIME);
					time_delay = AppConfig.Instance.LIFE_REFILL_TIME-time_delay;
					time_delay = Math.Round(time_delay);
					time_delay = ChronoModel.Instance.current_time + time_delay;
					ChronoModel.Instance.life_refill_time = (int)time_delay;
				} else {
					ChronoModel.Instance.life_refill_time = 0;
				}
			}
			
		}
		
		// The scene loads even when data is null, keeping the previous lives values.
		NGUITools.SetActive(gameObject, false);
		AppConfig.Instance.screenHeight = 0;
		Application.LoadLevel ("LevelScene");
	}
	
	/// <summary>
	/// Shows the connection-problem panel; the popup stays where PlayDo moved it.
	/// </summary>
	private void OnFail(System.Object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Destroys every open tooltip and starts a new list, so at most one tooltip stays open after
	/// ShowTooltipBooster.
	/// </summary>
	private void RemoveAllTooltips(){
		if((openedTooltips!=null)&&(openedTooltips.Count>0)){
			for(int i=0;i<openedTooltips.Count;i++){
				Destroy(openedTooltips[i]);
			}
		}
		openedTooltips = new List<GameObject>();
	}
	
	/// <summary>
	/// Hold handler that opens a tooltip for the held booster, with its title, description and
	/// price.
	/// </summary>
	public void ShowTooltipBooster(ClickSenderEvent cse){
		
		RemoveAllTooltips();
		
		string title = string.Empty;
		string currency = "coins";
		string price = string.Empty;
		string info = string.Empty;
		float offset_x = 0;
		float offset_y = 100f;
		
		// These lookups index items_library directly and throw if the item is missing. An
		// unmatched id leaves the title, info and price empty.
		if(cse.id==AppConfig.BOOST_TAKE_AWAY_CARDS){
			title = TextUtil.Instance.GetText("booster_strike_cards");
			info = TextUtil.Instance.GetText("info_strike_cards");
			price = AppModel.Instance.items_library[AppConfig.BOOST_TAKE_AWAY_CARDS].price.ToString();
		}else if(cse.id==AppConfig.BOOST_EXTRA_JOKER){
			title = TextUtil.Instance.GetText("booster_extra_joker");
			info = TextUtil.Instance.GetText("info_extra_joker");
			price = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_JOKER].price.ToString();
		}else if(cse.id==AppConfig.BOOST_SHOW_ALL_CARDS){
			title = TextUtil.Instance.GetText("booster_show_all_cards");
			info = TextUtil.Instance.GetText("info_show_all_cards");
			price = AppModel.Instance.items_library[AppConfig.BOOST_SHOW_ALL_CARDS].price.ToString();
		}else if(cse.id==AppConfig.BOOST_EXTRA_CARDS){
			title = TextUtil.Instance.GetText("booster_extra_cards");
			info = TextUtil.Instance.GetText("info_extra_cards");
			price = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_CARDS].price.ToString();
		}else if(cse.id==AppConfig.BOOST_ELF){
			title = TextUtil.Instance.GetText("booster_remove_selected_card");
			info = TextUtil.Instance.GetText("info_remove_selected_card");
			price = AppModel.Instance.items_library[AppConfig.BOOST_ELF].price.ToString();
		}else if(cse.id==AppConfig.BOOST_EXTRA_TIME){
			title = TextUtil.Instance.GetText("booster_extra_time");
			info = TextUtil.Instance.GetText("info_extra_time");
			price = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_TIME].price.ToString();
		}
		
		// Tablets use tooltip_pf; other devices use tooltip_phones_pf.
		GameObject go = tooltip_pf;
		if(!AppConfig.Instance.isTablet()) {
			go = tooltip_phones_pf;
		}
		
		// The tooltip is parented to the held button's parent and positioned against the button,
		// 100 units up.
		GameObject tooltip = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject,go);
		TooltipManager tm = tooltip.GetComponent<TooltipManager>();
		
		tm.Init(cse.clicked_game_object.transform, title, currency, price, info, offset_x, offset_y);
		
		openedTooltips.Add(tooltip);
	}
	
}
