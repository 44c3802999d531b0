/*
 * Drives the game's heads-up display: coin and life readouts, permanent-booster buttons and
 * tooltips, and the buttons that open pop-up panels. Start caches labels and click senders and
 * wires most buttons to ShowPanel, which plays a click sound and forwards the event to the
 * PopUpsController; sound, music, language and story buttons get their own handlers. It restores
 * music playback, then subscribes to PlayerModel, AppModel and ChronoModel events so readouts and
 * booster states refresh when those models change or the clock ticks. The handlers rely on
 * references that only Start fills in. InitPosition slides the HUD and two button groups into
 * place after a short delay. OnDisable removes the model subscriptions and the add, sound and
 * music click handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUD : MonoBehaviour {
	/// <summary>
	/// Start calls GetComponent on these references without checks, so each must be assigned and
	/// carry the component read from it below (ClickSender, UILabel, ToggleVisual,
	/// PermanentBooster).
	/// </summary>
	public GameObject pop_ups_controller;
	public GameObject map_go;
	public GameObject coins_txt;
	public GameObject life_txt;
	public GameObject life_time_txt;
	public GameObject life_label_txt;
	public GameObject score_label_txt;
	public GameObject score_txt;
	public GameObject add_cash;
	public GameObject add_coins;
	public GameObject add_life;
	public GameObject bg;
	public GameObject undo_permanent;
	public GameObject deck_hint_permanent;
	public GameObject wizard_permanent;
	public GameObject dwarf_permanent;
	public GameObject highlight_matched_permanent;
	public GameObject elf_permanent;
	public GameObject unlock_slot_permanent;
	public GameObject goblin_permanent;
	public GameObject show_2_cards_permanent;

	public GameObject show_gifts_btn_go;
	public GameObject story_btn_go;
	public GameObject moregames_btn_go;
	public GameObject fb_btn_go;

	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;

	public GameObject music_btn_go;
	public GameObject sound_btn_go;
	public GameObject settings_btn_go;
	public GameObject language_btn_go;

	/// <summary>
	/// Cached components; they stay null until Start runs.
	/// </summary>
	private PopUpsController _pop_ups_controller_cs;

	private UILabel _coins_txt;
	private UILabel _life_txt;
	private UILabel _life_time_txt;
	private UILabel _life_label_txt;
	private UILabel _score_txt;

	// cached local link to UIButtons ClickSender
	private ClickSender _add_cash_btn;
	private ClickSender _add_coins_btn;
	private ClickSender _add_life_btn;

	// booster buttons
	private Dictionary<string, GameObject> _permanent_boosters;

	public int min_depth;
	public int max_depth;

	public PanelPositionInit panelPosition;
	public PanelPositionInit bottomHUD;
	public PanelPositionInit leftButtons;
	public PanelPositionInit leftButtons2;
	public PanelPositionInit topRightButtons;

	/////////////
	// OPENED TOOLTIPS
	List<GameObject> openedTooltips;
	/////////////

	//////////////////////////////
	// INIT
	//////////////////////////////
	void Start () {
		
		// set references
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsController>();

		// set references
		_coins_txt = coins_txt.GetComponent<UILabel>();
		_life_txt = life_txt.GetComponent<UILabel>();
		_life_time_txt = life_time_txt.GetComponent<UILabel>();
		_life_label_txt = life_label_txt.GetComponent<UILabel>();

		// set sender references
		_add_cash_btn = add_cash.GetComponent<ClickSender>();
		_add_coins_btn = add_coins.GetComponent<ClickSender>();
		_add_life_btn = add_life.GetComponent<ClickSender>();

		// set event type and reference for open panel click sender
		_add_cash_btn.click_sender_event = new ClickSenderEvent();
		// The three add buttons each get a new ClickSenderEvent, replacing whatever the component
		// held. Only panel_id is set on it.
		_add_cash_btn.click_sender_event.panel_id = "cash";
		_add_coins_btn.click_sender_event = new ClickSenderEvent();
		_add_coins_btn.click_sender_event.panel_id = "coins";
		_add_life_btn.click_sender_event = new ClickSenderEvent();
		_add_life_btn.click_sender_event.panel_id = "life";

		// set delegate for clicks
		_add_cash_btn.MouseClick += ShowPanel;
		_add_coins_btn.MouseClick += ShowPanel;
		_add_life_btn.MouseClick += ShowPanel;

		// permanent boosters: the item as the click's id, a tip or the booster's panel
		_permanent_boosters = new Dictionary<string, GameObject>();
		// Dictionary.Add throws on a duplicate key, so if two of these AppConfig booster constants
		// were equal, Start would stop here.
		_permanent_boosters.Add(AppConfig.BOOST_UNDO, undo_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_HIGHLIGHT_DECK, deck_hint_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_PERMANENT_WIZARD, wizard_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_PERMANENT_DWARF, dwarf_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_HIGHLIGHT_MATCHED, highlight_matched_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_PERMANENT_ELF, elf_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_OPEN_BOOST_SLOT, unlock_slot_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_PERMANENT_GOBLIN, goblin_permanent);
		_permanent_boosters.Add(AppConfig.BOOST_SEE_DECK_CARDS, show_2_cards_permanent);
		foreach(KeyValuePair<string, GameObject> _p in _permanent_boosters) {
			// The booster buttons reuse the ClickSenderEvent already on their ClickSender rather
			// than creating one, so that event must exist on each prefab.
			ClickSender _p_btn = _p.Value.GetComponent<ClickSender>();
			_p_btn.click_sender_event.id = _p.Key;
			_p_btn.click_sender_event.panel_id = "permanent_booster";
			_p_btn.MouseClick += ShowPanel;
		}

		ClickSender _c_btn_s = sound_btn_go.GetComponent<ClickSender>();
		_c_btn_s.MouseClick += SoundToggle;

		_c_btn_s = music_btn_go.GetComponent<ClickSender>();
		_c_btn_s.MouseClick += MusicToggle;

		_c_btn_s = language_btn_go.GetComponent<ClickSender>();
		_c_btn_s.MouseClick += ShowSettingsPanel;

		// Both toggle visuals start from the saved model flags, not from the current state of the
		// audio.
		sound_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
		music_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);

		// handle music
		AudioSource music = gameObject.GetComponent<AudioSource>();
		music.enabled = true;
		// Playback resumes at the offset stored in stoppedMusic. Resetting it to 0 means a later
		// Start begins from the top unless something stores a new offset.
		music.time = AppConfig.Instance.stoppedMusic;
		AppConfig.Instance.stoppedMusic = 0;
		// With music off, the source stays enabled but paused, so MusicToggle can start it later.
		if(!AppModel.Instance.Music) {
			music.Pause();
		} else {
			StartCoroutine(FadeInMusic(music));
		}
		// handle sounds
		_pop_ups_controller_cs.Audio_Source.mute = !AppModel.Instance.Sound;

		// gifts
		if(AppConfig.Instance.GIFT_LIFE_ALLOWED) {
			NGUITools.SetActive( show_gifts_btn_go, true);
			ClickSender _btn_s = show_gifts_btn_go.GetComponent<ClickSender>();
			// Guests go straight to the login panel. Any other user type gets "gifts" here, and
			// ShowPanel still redirects that to login at click time unless user_type is "fb".
			if(AppModel.Instance.user_type == "guest") {
				_btn_s.click_sender_event.panel_id = "facebook_login";
			} else {
				_btn_s.click_sender_event.panel_id = "gifts";
			}
			_btn_s.MouseClick += ShowPanel;
		} else {
			NGUITools.SetActive( show_gifts_btn_go, false);
		}

		// story
		ClickSender _c_s_b = story_btn_go.GetComponent<ClickSender>();
		// ShowStory ignores this panel_id and always loads the "Story" scene.
		_c_s_b.click_sender_event.panel_id = "story";
		_c_s_b.MouseClick += ShowStory;

		// fb connect button (Connect with FB) for guest only
		if(AppModel.Instance.user_type == "guest") {
			ClickSender _c_s = fb_btn_go.GetComponent<ClickSender>();
			_c_s.click_sender_event.panel_id = "facebook_login";
			_c_s.MouseClick += ShowPanel;
		} else {
			NGUITools.SetActive( fb_btn_go, false);
			// hidding the fb button on player connected with fb
		}

		// These three subscriptions are the ones OnDisable removes.
		PlayerModel.Instance.DataUpdate += PlayerDataUpdate;
		AppModel.Instance.DataUpdate += AppDataUpdate;
		ChronoModel.Instance.Tick += OnTickHandler;

		// update player data
		PlayerDataUpdate();

		// update data
		UpdateMe();

		// Runs after the initial PlayerDataUpdate and UpdateMe calls, so the readouts are already
		// filled before the panels slide in.
		StartCoroutine(InitPosition());
	}


	IEnumerator InitPosition()
	{
		// The panels stay put for 0.4 s, then panelPosition is enabled and each group tweens over
		// 0.5 s in local space. Targets scale with dialogsMulty: with 2, the HUD goes to
		// (0,-76,0).
		yield return new WaitForSeconds(0.4f);
		panelPosition.enabled = true;

		Vector3 targetPosition = (new Vector3(0,-38,0))*AppConfig.Instance.dialogsMulty;
		Hashtable settings = new Hashtable();
		settings.Add("position",targetPosition);
		settings.Add("time",0.5f);
		settings.Add("easetype",iTween.EaseType.easeOutCirc);
		settings.Add("islocal",true);
		iTween.MoveTo(this.gameObject,settings);


		leftButtons.enabled = true;

		targetPosition = (new Vector3(55,-140,0))*AppConfig.Instance.dialogsMulty;
		// z is set after scaling, so it stays -10 at any multiplier. With dialogsMulty 2 the left
		// buttons end at (110,-280,-10).
		targetPosition.z = -10;
		settings = new Hashtable();
		settings.Add("position",targetPosition);
		settings.Add("time",0.5f);
		settings.Add("easetype",iTween.EaseType.easeOutCirc);
		settings.Add("islocal",true);
		iTween.MoveTo(leftButtons.gameObject,settings);


		topRightButtons.enabled = true;
		// A zero vector stays zero after scaling, so the top-right group always ends at (0,0,-10).
		targetPosition = new Vector3(0,0,0)*AppConfig.Instance.dialogsMulty;
		targetPosition.z = -10;
		settings = new Hashtable();
		settings.Add("position",targetPosition);
		settings.Add("time",0.5f);
		settings.Add("easetype",iTween.EaseType.easeOutCirc);
		settings.Add("islocal",true);
		iTween.MoveTo(topRightButtons.gameObject,settings);
	}

	private IEnumerator FadeInMusic (AudioSource aSource) {
		// Five steps of +0.2 every 0.1 s take the volume from 0 to about 1 in 0.5 s. The final
		// assignment then sets exactly 1 to remove float rounding.
		aSource.volume = 0f;
		aSource.Play();
		for(int i = 0; i < 5; i ++) {
			aSource.volume += .2f;
			yield return new WaitForSeconds(0.1f);
		}
		aSource.volume = 1;
	}

	private void ShowStory(ClickSenderEvent cse){
		// Loading the scene by name replaces the current scene, HUD included.
		Application.LoadLevel("Story");
	}

	private void ShowSettingsPanel(ClickSenderEvent cse){
		_pop_ups_controller_cs.ShowPanel("settings");
	}

	private void MusicToggle(ClickSenderEvent cse) {
		// The source is enabled first so Play can work. The branch reads the model flag before it
		// is flipped: if music was on it pauses, otherwise it plays.
		AudioSource music = gameObject.GetComponent<AudioSource>();
		music.enabled = true;
		if(AppModel.Instance.Music) {
			music.Pause();
		} else {
			music.Play();
		}
		AppModel.Instance.Music = !AppModel.Instance.Music;
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
	}

	private void SoundToggle(ClickSenderEvent cse) {
		// Mute is set from the old flag before the flip. Example: with Sound true, mute becomes
		// true and Sound becomes false.
		_pop_ups_controller_cs.Audio_Source.mute = AppModel.Instance.Sound;
		AppModel.Instance.Sound = !AppModel.Instance.Sound;
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
	}

	//////////////////////////////
	// SET POSITIONS
	//////////////////////////////
	void SetPositions () {
		
		// set temporal position
		Vector3 _position;

		// check permanents position
		_position = wizard_permanent.transform.localPosition;
		PermanentBooster _booster = wizard_permanent.GetComponent<PermanentBooster>();
			// Every booster button gets the same floored y: -Screen.height*pixelSize + 45.
			// Example: with height 640 and pixelSize 0.5, -320+45 gives -275. Only y changes; x
			// and z keep their values.
			float _y = -Screen.height*AppConfig.Instance.pixelSize + 45;
			_y = Mathf.FloorToInt (_y);
			_position.y = _y;
			
		wizard_permanent.transform.localPosition = _position;

		_position = goblin_permanent.transform.localPosition;
			_position.y = _y;
			
		goblin_permanent.transform.localPosition = _position;


		_position = dwarf_permanent.transform.localPosition;
			_position.y = _y;
			
		dwarf_permanent.transform.localPosition = _position;


		_position = elf_permanent.transform.localPosition;
			_position.y = _y;
			
		elf_permanent.transform.localPosition = _position;

		_position = undo_permanent.transform.localPosition;
			_position.y = _y;
			
		undo_permanent.transform.localPosition = _position;

		_position = deck_hint_permanent.transform.localPosition;
			_position.y = _y;
			
		deck_hint_permanent.transform.localPosition = _position;

		_position = highlight_matched_permanent.transform.localPosition;
			_position.y = _y;
			
		highlight_matched_permanent.transform.localPosition = _position;

		_position = unlock_slot_permanent.transform.localPosition;
			_position.y = _y;
			
		unlock_slot_permanent.transform.localPosition = _position;

		_position = show_2_cards_permanent.transform.localPosition;
		_position.y = _y;
		
		show_2_cards_permanent.transform.localPosition = _position;

		// gifts
		float _x = -Screen.width/2*AppConfig.Instance.pixelSize + 40*AppConfig.Instance.pixelSize;
		
		// Screen.width/2 is integer division. Example: width 1025 with pixelSize 1 gives -512+40 =
		// -472 before flooring. When gifts are not allowed, the button is hidden instead of moved.
		if(AppConfig.Instance.GIFT_LIFE_ALLOWED) { 
			_position = show_gifts_btn_go.transform.localPosition;
			_position.x = Mathf.FloorToInt(_x);
			show_gifts_btn_go.transform.localPosition = _position;
			
		} else {
			NGUITools.SetActive( show_gifts_btn_go, false);
			
		}
		// story
		_position = story_btn_go.transform.localPosition;
		// The story button shares the gifts button's x, so the two line up in one column.
		_position.x = Mathf.FloorToInt(_x);
		story_btn_go.transform.localPosition = _position;
	}

	/////////////
	// TOOLTIPS
	////////////
	void RemoveAllTooltips () {
		// Handles a null list (before the first tooltip) as well as an empty one. Unity's Destroy
		// removes the objects at the end of the frame, and a fresh list then replaces the old one.
		if(openedTooltips != null) {
			if(openedTooltips.Count > 0) {
				for(int i = 0; i < openedTooltips.Count; i++) {
					Destroy(openedTooltips[i]);
				}
			}
		}
		// make sure I have the list ready for new additions
		openedTooltips = new List<GameObject>();
	}
	

	// from booster button (top right), display a tooltip with power info
	public void ShowTooltipBooster (ClickSenderEvent cse) {
		
		// remove all other tooltips before creating a new one
		RemoveAllTooltips();
		
		// set up all the vars for tooltip
		string _title = string.Empty;
		// Every tooltip uses the coins icon and the same 100x60 size; only the texts vary.
		string _slot_icon = "coins";
		string _prize = string.Empty;
		string _description = string.Empty;
		float _tooltip_w = 100, _tooltip_h = 60;
		// get item data
		ItemVO _item_vo = AppModel.Instance.items_library[cse.id];
		_title = _item_vo.name;
		_description = _item_vo.description;
		_prize = _item_vo.price.ToString();
		// extra text
		if(cse.id == AppConfig.BOOST_UNDO)  {
			_title = TextUtil.Instance.GetText("info_undo");
			_description = TextUtil.Instance.GetText("info_undo_move");
		}
		if(cse.id == AppConfig.BOOST_HIGHLIGHT_DECK){
			_title = TextUtil.Instance.GetText("powerup_highlight_deck");
			_description = TextUtil.Instance.GetText("info_highlight_deck");
		}
		if(cse.id == AppConfig.BOOST_PERMANENT_WIZARD) {
			_title = TextUtil.Instance.GetText("powerup_permanent_wizard");
			_description = TextUtil.Instance.GetText("info_permanent_wizard");
		}
		if(cse.id == AppConfig.BOOST_PERMANENT_DWARF ){
			_title = TextUtil.Instance.GetText("powerup_permanent_dwarf");
			_description = TextUtil.Instance.GetText("info_permanent_dwarf");
		}
		if(cse.id == AppConfig.BOOST_HIGHLIGHT_MATCHED){
			_title = TextUtil.Instance.GetText("powerup_highlight_matched");
			_description = TextUtil.Instance.GetText("info_highlight_matched");
		}
		if(cse.id == AppConfig.BOOST_PERMANENT_ELF){
			_title = TextUtil.Instance.GetText("powerup_permanent_elf");
			_description = TextUtil.Instance.GetText("info_permanent_elf");
		}
		if(cse.id == AppConfig.BOOST_OPEN_BOOST_SLOT) {
			_title = TextUtil.Instance.GetText("powerup_open_boost_slot");
			_description = TextUtil.Instance.GetText("info_open_boost_slot");
		}
		if(cse.id == AppConfig.BOOST_PERMANENT_GOBLIN){
			_title = TextUtil.Instance.GetText("powerup_permanent_goblin");
			_description = TextUtil.Instance.GetText("info_permanent_goblin");
		}
		if(cse.id == AppConfig.BOOST_SEE_DECK_CARDS){
			_title = TextUtil.Instance.GetText("powerup_see_deck_cards");
			_description = TextUtil.Instance.GetText("info_see_deck_cards");
		}

		// This check runs last, so for a booster above the player's max_level the unlock message
		// with the item's level replaces any description set above.
		if(_item_vo.level > PlayerModel.Instance.player.max_level) {
			_description = TextUtil.Instance.GetText("text_unlock", new string[]{_item_vo.level.ToString()});
		}

		// create tooltip GO, handle fat ones
		GameObject _tooltip_go = tooltip_pf;
		// The phone prefab is used unless the device reports as a tablet.
		if(!AppConfig.Instance.isTablet()) {
			_tooltip_go = tooltip_phones_pf;
		}
		// The tooltip is created under the clicked button's parent, so it shares the button's
		// space. Init receives the button's transform as its anchor.
		GameObject _tooltip = NGUITools.AddChild( cse.clicked_game_object.transform.parent.gameObject, _tooltip_go );
		
		// set info
		TooltipManager _tooltip_manager = _tooltip.GetComponent<TooltipManager>();
		_tooltip_manager.Init(cse.clicked_game_object.transform, 
							  _title, 
							  _slot_icon, 
							  _prize, 
							  _description, 
							  _tooltip_w, 
							  _tooltip_h);
		
		// add to local list
		openedTooltips.Add(_tooltip);
	}


	//////////////////////////////
	// BROADCAST 
	//////////////////////////////
	private void ShowPanel ( ClickSenderEvent cse) {
		// Unity's object check makes this false when the source is missing or destroyed, so the
		// click sound is simply skipped.
		if (_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		// Clicks whose action is "tip" play the sound but open no panel.
		if ( cse.action != "tip") {
			// Gifts need a Facebook user. Any other user type is sent to login by rewriting
			// panel_id before forwarding.
			if (cse.panel_id == "gifts") {
				if(AppModel.Instance.user_type != "fb") {
					cse.panel_id = "facebook_login";
				}
			}
			_pop_ups_controller_cs.ShowPanel(cse);
		}
	}

	//////////////////////////////
	// UPDATE
	//////////////////////////////
	private void PlayerDataUpdate () {

		// Coins data

		_coins_txt.text = PlayerModel.Instance.player.cash.ToString();
		// A negative balance is shown as 0.
		if(PlayerModel.Instance.player.cash < 0 ) {
			_coins_txt.text = "0";
		}

		// Life and lives stuff, check for unlimited lives
		if(ChronoModel.Instance.unlimited_lifes_time < 0) {
			// A negative unlimited_lifes_time takes the normal path. Zero or more shows the
			// unlimited text, clears the count and hides add_life. Example: with 5 lives in 5
			// slots, the label shows the max text and the timer is cleared.
			if(PlayerModel.Instance.player.lives >= PlayerModel.Instance.player.life_slots) {
				_life_label_txt.text = TextUtil.Instance.GetText("text_maxLives");
				_life_time_txt.text = string.Empty;
			} else {
				// Here the timer label is left for OnTickHandler to fill.
				_life_label_txt.text = TextUtil.Instance.GetText("text_nextLifeIn");
			}
			_life_txt.text = PlayerModel.Instance.player.lives.ToString();
			NGUITools.SetActive(add_life,true);

		} else {
			_life_label_txt.text = TextUtil.Instance.GetText("text_unlimitedLives");
			_life_txt.text = string.Empty;
			NGUITools.SetActive(add_life,false);
		}
		
	}

	private void UpdateMe () {
		// permanent boosters: locked below the item's level, owned once bought, else to buy
		foreach(KeyValuePair<string, GameObject> _p in _permanent_boosters) {
			// The checks run in order: lock, then own, then buy. Example: an item at level 12 with
			// max_level 10 shows LockMode(12) even if its quantity is above 0.
			ItemVO _item = AppModel.Instance.items_library[_p.Key];
			PermanentBooster _booster = _p.Value.GetComponent<PermanentBooster>();
			if(_item.level > PlayerModel.Instance.player.max_level) {
				_booster.LockMode(_item.level);
			} else if(_item.quantity > 0) {
				_booster.OwnMode();
			} else {
				_booster.BuyMode();
			}
		}
	}

	// Level Data Updates
	private void AppDataUpdate ( GameEventArgs gea ) { UpdateMe(); }



	private void OnTickHandler () {
		// When locale_name is non-empty, it is used as a text key with lives_time as its argument;
		// otherwise the raw string is shown. This runs on every tick, whatever the number of
		// lives.
		string _s = ChronoModel.Instance.lives_time;
		string _res = _s;
		if(ChronoModel.Instance.locale_name != string.Empty) {
			_res = TextUtil.Instance.GetText(ChronoModel.Instance.locale_name, new string[]{ChronoModel.Instance.lives_time});
		}
		
		// A result of "-" is shown as empty text.
		_life_time_txt.text = _res == "-" ? string.Empty : _res;
	}

	public void SetDepth (int my_depth) {
		// Only min_depth is written; max_depth keeps its inspector value.
		min_depth = my_depth;
	}

	void OnDisable() {
		// The senders are still null if Start never ran, hence the checks.
		if(_add_cash_btn != null) {
			_add_cash_btn.MouseClick -= ShowPanel;
		}
		if(_add_coins_btn != null) {
			_add_coins_btn.MouseClick -= ShowPanel;
		}
		if(_add_life_btn!=null) {
			_add_life_btn.MouseClick -= ShowPanel;
		}
		
		ClickSender _d;
		if(sound_btn_go != null) {
			_d = sound_btn_go.GetComponent<ClickSender>();
			_d.MouseClick -= SoundToggle;
		}
		if(music_btn_go != null) {
			_d = music_btn_go.GetComponent<ClickSender>();
			_d.MouseClick -= MusicToggle;
		}
		
		// Removing a handler that was never added leaves a C# event unchanged, so this is harmless
		// even before Start has run.
		PlayerModel.Instance.DataUpdate -= PlayerDataUpdate;
		AppModel.Instance.DataUpdate -= AppDataUpdate;
		ChronoModel.Instance.Tick -= OnTickHandler;
	}

}
