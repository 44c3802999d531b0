/*
 * Runs the in-level heads-up display of a card game: coin label, pause, exit, music and sound
 * buttons, four character boosters, up to three cure buttons and booster tooltips. Start does only
 * the synchronous setup and hands the rest to StartInOneFrame, which caches components, wires
 * click handlers, subscribes to the model singletons and adjusts puzzle-mode booster stock. A
 * booster click stores the chosen item in _selected_booster and calls BoosterAction. BoosterAction
 * spends stock, buys through an AMF request, or opens the coin shop, then calls BoosterActionCore
 * for the effect. BoosterActionCore starts AllowBoosters, which unlocks boosters after three
 * seconds. boostersIsAllowed, _selected_booster, _selected_booster_go and _cures are the state
 * these methods share, and SetCures must run before the cure methods have anything to act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Amf;
using UnityEngine;


public class HUDGame : MonoBehaviour {

	/// <summary>
	/// Animation prefabs added as children when the goblin and dwarf boosters play.
	/// </summary>
	public GameObject dwarf_anim_pf;
	public GameObject goblin_anim_pf;
	public GameObject wizard_anim_pf;

	/// <summary>
	/// Object whose PopUpsControllerGame is cached in StartInOneFrame; that component's AudioSource
	/// plays every one-shot sound effect in this class.
	/// </summary>
	public GameObject pop_ups_controller;
	public GameObject cash_txt;
	/// <summary>
	/// Label with the player's cash, written by PlayerDataUpdate.
	/// </summary>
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
	public GameObject pause_btn_go;
	public GameObject exit_btn_go;
	public GameObject music_btn_go;
	public GameObject sound_btn_go;
	public GameObject reshuffle_btn_go;
	public GameObject wizard;
	public GameObject dwarf;
	public GameObject elf;
	public GameObject goblin;

	/// <summary>
	/// The three cure slots are filled in this order by SetCures, and slots left unused are hidden.
	/// </summary>
	public GameObject cure_1;
	public GameObject cure_2;
	public GameObject cure_3;
	
	/// <summary>
	/// Its TableWithCards component reports affected-card counts and carries out cures, strikes and
	/// shuffles.
	/// </summary>
	public GameObject table_with_cards;
	/// <summary>
	/// Tooltip prefab for tablets; ShowTooltipBooster uses the phone prefab on other devices.
	/// </summary>
	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;

	/// <summary>
	/// When true, BoosterAction runs effects without spending or buying, and
	/// CheckCureBoostersActual keeps cure buttons enabled.
	/// </summary>
	[HideInInspector]
	public bool tutorialMode = false;


	
	///////////////////////////////////////////
	//	Cached
	
	// objects
	public Game game;
	/// <summary>
	/// Stays null until StartInOneFrame runs at the end of the first frame, so click handlers that
	/// use it depend on that having happened.
	/// </summary>
	[HideInInspector]
	public PopUpsControllerGame _pop_ups_controller_cs;
	
	// UI
	private UILabel _cash_txt;
	private UILabel _coins_txt;
	
	private UILabel _life_txt;
	private UILabel _life_time_txt;
	private UILabel _life_label_txt;

	private UILabel _score_txt;
	
	private ClickSender _add_cash_btn;
	private ClickSender _add_coins_btn;
	private ClickSender _add_life_btn;
	
	// Boosters	
	private Dictionary<string, bool> giftsUsed;

	/// <summary>
	/// Cleared when a booster is spent or bought, and set again by AllowBoosters three seconds
	/// after the effect, and by StartInOneFrame.
	/// </summary>
	[HideInInspector]
	public bool boostersIsAllowed = true; // Только один booster за раз

	/// <summary>
	/// Item picked by the last booster or cure click; BoosterAction, BoosterActionCore and
	/// OnSuccess all read it.
	/// </summary>
	private ItemVO _selected_booster;
	/// <summary>
	/// Cure button that was clicked, set only by CureAction; the cure branches of BoosterActionCore
	/// deactivate it, and the field is cleared at the end of every BoosterActionCore call.
	/// </summary>
	private GameObject _selected_booster_go;
	/// <summary>
	/// Maps a cure item name to the slot button showing it; null until SetCures runs.
	/// </summary>
	private Dictionary<string, CureBtn> _cures;
	
	/// <summary>
	/// Fetched on the first purchase, with its headers and gateway URL set once and reused for
	/// later purchases.
	/// </summary>
	private RemoteManager _remote_manager;
	
	private bool settingsOpen = false;
	
	/// <summary>
	/// Null until the first tooltip is opened; RemoveAllTooltips creates it.
	/// </summary>
	private List<GameObject> openedTooltips;
	
	/// <summary>
	/// Waypoints for the dwarf animation, one per struck card plus a final exit point, consumed
	/// from the front by ExecuteDwarfBoost.
	/// </summary>
	private List<Vector3> _dwarf_list_pos;
	/// <summary>
	/// Struck cards waiting to be killed, kept in the same order as the first waypoints.
	/// </summary>
	private List<Card> _dwarf_list_card;
	
	//////////////////////////////////////////
	//	EVENT HANDLERS
	
	// Use this for initialization
	private void Start () {
		// Created here rather than in the coroutine because StartInOneFrame only resumes at the
		// end of the frame and writes into it.
		giftsUsed = new Dictionary<string, bool>();
		StartCoroutine( StartInOneFrame() );
		
		// Counts level attempts in PlayerPrefs: a missing key counts as 0, so the first level
		// stores 1, and each HUD start adds one.
		int levelsStartedCount = 0;
		if (PlayerPrefs.HasKey("levels_tries"))
		{
			levelsStartedCount = PlayerPrefs.GetInt("levels_tries");
		}
		levelsStartedCount ++;
		PlayerPrefs.SetInt("levels_tries", levelsStartedCount);
	}
	
	private IEnumerator StartInOneFrame() {
		// Resuming at the end of the frame lets the other components started in the same frame
		// finish their Start before they are read here.
		yield return new WaitForEndOfFrame();
		
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();

		_coins_txt = coins_txt.GetComponent<UILabel>();
		
		_add_coins_btn = add_coins.GetComponent<ClickSender>();
		// The add-coins button gets its own event carrying panel_id "coins", which ShowPanel
		// passes on to the pop-up controller.
		_add_coins_btn.click_sender_event = new ClickSenderEvent();
		_add_coins_btn.click_sender_event.panel_id = "coins";
		_add_coins_btn.MouseClick += this.ShowPanel;
		
		ClickSender cs = pause_btn_go.GetComponent<ClickSender>();
		cs.MouseClick += this.PauseGame;
		
		cs = exit_btn_go.GetComponent<ClickSender>();
		cs.MouseClick += this.ExitGame;

		cs = sound_btn_go.GetComponent<ClickSender>();
		cs.MouseClick += this.SoundToggle;
		
		cs = music_btn_go.GetComponent<ClickSender>();
		cs.MouseClick += this.MusicToggle;
		
		// Each line attaches the click handler and also tells the button's OnDemandBooster which
		// library item it represents.
		wizard.GetComponent<ClickSender>().MouseClick += this.BoosterWizard; wizard.GetComponent<OnDemandBooster>().ItemName = AppConfig.BOOST_WIZARD;
		goblin.GetComponent<ClickSender>().MouseClick += this.BoosterGoblin; goblin.GetComponent<OnDemandBooster>().ItemName = AppConfig.BOOST_GOBLIN;
		dwarf.GetComponent<ClickSender>().MouseClick += this.BoosterDwarf; dwarf.GetComponent<OnDemandBooster>().ItemName = AppConfig.BOOST_DWARF;
		elf.GetComponent<ClickSender>().MouseClick += this.BoosterElf; elf.GetComponent<OnDemandBooster>().ItemName = AppConfig.BOOST_ELF;
		
		// Toggle visuals start from the stored settings, and the HUD's AudioSource plays or pauses
		// to match the Music flag.
		sound_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
		music_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
		         
		AudioSource as_temp = this.gameObject.GetComponent<AudioSource>();
		if (AppModel.Instance.Music == false) {
			as_temp.Pause();
		} else {
			as_temp.Play();
		}
		
		// Sound effects go through the pop-up controller's source, so muting it silences all
		// effects played here.
		_pop_ups_controller_cs.Audio_Source.mute = !AppModel.Instance.Sound;
		
		
		// OnDisable removes these subscriptions except the LevelModel one, which OnDestroy
		// removes.
		PlayerModel.Instance.DataUpdate += this.PlayerDataUpdate;
		AppModel.Instance.DataUpdate += this.AppDataUpdate;
		
		ChronoModel.Instance.Tick += OnTickHandler;
		LevelModel.Instance.DataUpdate += this.LevelDataUpdated;
		
		// Fills the coin label once at start and schedules the first cure-button check.
		PlayerDataUpdate();
		
		// In puzzle mode each of the four booster stocks is reset to 0, raised to 1 if the
		// permanent version is owned, then raised by 1 for a received wizard, dwarf or elf gift.
		// Example: permanent dwarf owned and a dwarf gift of quantity 3 gives a dwarf stock of 1 +
		// 1 = 2, because a gift adds one whatever its quantity.
		if (LevelModel.Instance.level.mode == "puzzle") {		
			
			AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity = 0;
			AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].quantity = 0;
			AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity = 0;
			AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity = 0;
			
			if (AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_WIZARD].quantity > 0) {
				AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity = 1;
			}
			if (AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_GOBLIN].quantity > 0) {
				AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].quantity = 1;
			}
			if (AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_DWARF].quantity > 0) {
				AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity = 1;
			}
			if (AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_ELF].quantity > 0) {
				AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity = 1;
			}	
			
			
			// gifts_received can be null, and then no gift bonus is applied.
			if ( PlayerModel.Instance.gifts_received != null ) {
				if ( PlayerModel.Instance.gifts_received.ContainsKey(AppConfig.Instance.GIFT_WIZARD) && PlayerModel.Instance.gifts_received[AppConfig.Instance.GIFT_WIZARD].quantity > 0 ) {
					AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity += 1;
					
					giftsUsed[AppConfig.BOOST_WIZARD] = false;
				}
				if ( PlayerModel.Instance.gifts_received.ContainsKey(AppConfig.Instance.GIFT_DWARF) && PlayerModel.Instance.gifts_received[AppConfig.Instance.GIFT_DWARF].quantity > 0 ) {
					AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity += 1;
					
					giftsUsed[AppConfig.BOOST_DWARF] = false;
				}
				if ( PlayerModel.Instance.gifts_received.ContainsKey(AppConfig.Instance.GIFT_ELF) && PlayerModel.Instance.gifts_received[AppConfig.Instance.GIFT_ELF].quantity > 0 ) {
					AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity += 1;
					
					giftsUsed[AppConfig.BOOST_ELF] = false;
				}
			}
		} 
		

		UpdateBoostersView();
		
		boostersIsAllowed = true;

	}
	
	/// <summary>
	/// Only the "deactivate_cure" action is handled; its action_value names the cure item whose
	/// button is turned off.
	/// </summary>
	private void LevelDataUpdated(GameEventArgs gea) {
		if (gea.action == "deactivate_cure" ) {
			DeactivateCure(gea.action_value);
		}
	}
	
	
	/// <summary>
	/// Needs SetCures to have run first, because _cures is null before that.
	/// </summary>
	public void DeactivateAllCures() {
		foreach( KeyValuePair<string, CureBtn> kvp in _cures ) {
			if (kvp.Value.isActive == true) {
				kvp.Value.Deactivate();
			}
		}
	}
	
	/// <summary>
	/// Called by name through Invoke in UpdateBoostersView, so renaming it breaks that string. For
	/// each active cure it turns the button off when the table has no cards of that kind left;
	/// otherwise it enables the button when the item is stocked, affordable or the tutorial is on,
	/// and disables it otherwise. Example: price 50, cash 30, quantity 0, not tutorial gives
	/// Disable.
	/// </summary>
	public void CheckCureBoostersActual() {
		if (_cures == null) {
			return;
		}
		
		if (table_with_cards == null) {
			return;
		}
		
		TableWithCards tableCS = table_with_cards.GetComponent<TableWithCards>();
		
		bool needDeactivate = false;
		
		foreach( KeyValuePair<string, CureBtn> kvp in _cures ) {
			// Reset for each entry so a button switched off in this pass is not re-enabled by the
			// affordability check below.
			needDeactivate = false;
			if (kvp.Value.isActive == false) continue;
			
			
			if (kvp.Key == AppConfig.BOOST_CURE_ALL_WAX) {
				if ( tableCS.GetWaxCardsCount() <1 ) {
					kvp.Value.Deactivate();
					needDeactivate = true;
				}
			}
			
			if (kvp.Key == AppConfig.BOOST_CURE_ALL_COBEWEB) {
				if ( tableCS.GetCobwebCardsCount() <1 ) {
					kvp.Value.Deactivate();
					needDeactivate = true;
				}				
			}
			
			if (kvp.Key == AppConfig.BOOST_CURE_ALL_FROZEN) {
				if ( tableCS.GetFrozenCardsCount() <1 ) {
					kvp.Value.Deactivate();
					needDeactivate = true;
				}					
			}

			if (kvp.Key == AppConfig.BOOST_CURE_ALL_INFECTED) {
				if ( tableCS.GetInfectedCardsCount() <1 ) {
					kvp.Value.Deactivate();
					needDeactivate = true;
				}					
			}			
			if (kvp.Key == AppConfig.BOOST_CURE_ALL_SAND) {
				if ( tableCS.GetSandCardsCount() <1 ) {
					kvp.Value.Deactivate();
					needDeactivate = true;
				}					
			}
			
			if (kvp.Key == AppConfig.BOOST_CURE_ALL_WOOD) {
				// For wood, having no wood cards is not enough; LevelModel must also report
				// wood_cured.
				if ( tableCS.GetWoodCardsCount() <1  &&  LevelModel.Instance.wood_cured) {
					kvp.Value.Deactivate();
					needDeactivate = true;
				}					
			}


			// Items missing from the library leave the button's enabled state unchanged.
			if ( !needDeactivate && AppModel.Instance.items_library != null && AppModel.Instance.items_library.ContainsKey(kvp.Key) == true ) {
				if (PlayerModel.Instance.player.cash >= AppModel.Instance.items_library[kvp.Key].price  || AppModel.Instance.items_library[kvp.Key].quantity > 0  || tutorialMode) {
					kvp.Value.Undisable();
				} else {
					kvp.Value.Disable();
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Reads the old flag before flipping it: with music on, the source pauses, Music becomes false
	/// and the toggle shows off.
	/// </summary>
	private void MusicToggle ( ClickSenderEvent cse ) {

		AudioSource as_temp = this.gameObject.GetComponent<AudioSource>();
		if (AppModel.Instance.Music == true) {
			as_temp.Pause();
		} else {
			as_temp.Play();
		}

		AppModel.Instance.Music = !AppModel.Instance.Music;
		
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
	}
	
	private void SoundToggle ( ClickSenderEvent cse ) {
		// Mute is set from the old Sound value, so turning sound off (Sound true before the click)
		// mutes the source, and turning it on unmutes it.
		_pop_ups_controller_cs.Audio_Source.mute = AppModel.Instance.Sound;
		AppModel.Instance.Sound = !AppModel.Instance.Sound;
		
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
	}

	
	/// <summary>
	/// Inverts is_paused, so a second press resumes the level, but the "game_paused" panel is
	/// requested on either press.
	/// </summary>
	private void PauseGame ( ClickSenderEvent cse ) {
		
		if (_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		bool pause_status = !LevelModel.Instance.is_paused;
		
		LevelModel.Instance.PauseLevel(pause_status);
		
		GameEventArgs gea = new GameEventArgs();
		gea.panel_id = "game_paused";
		_pop_ups_controller_cs.ShowPanel(gea);
	}
	
	
	/// <summary>
	/// Same pause flip as PauseGame, followed by the "end_game" panel.
	/// </summary>
	private void ExitGame ( ClickSenderEvent cse ) {
		
		if (_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		bool pause_status = !LevelModel.Instance.is_paused;
		
		LevelModel.Instance.PauseLevel(pause_status);
		
		GameEventArgs gea = new GameEventArgs();
		gea.panel_id = "end_game";
		_pop_ups_controller_cs.ShowPanel(gea);
	}
	
		
	/// <summary>
	/// Negative cash is shown as "0"; for example, -5 displays "0" and 120 displays "120".
	/// </summary>
	private void PlayerDataUpdate () {
		
		if (PlayerModel.Instance.player.cash < 0) {
			_coins_txt.text = "0";
		} else {
			_coins_txt.text = PlayerModel.Instance.player.cash.ToString();
		}
		
		
		UpdateBoostersView();
		
	}
	
	/// <summary>
	/// Does nothing; it is subscribed in StartInOneFrame and removed in OnDisable.
	/// </summary>
	private void AppDataUpdate( GameEventArgs gea ) {
		
	}
	
	/// <summary>
	/// Empty tick handler, subscribed and removed alongside the data handlers.
	/// </summary>
	private void OnTickHandler() {
		
	}
	
	/// <summary>
	/// Flips the pause state, then forwards the click event so the pop-up controller opens the
	/// panel named by its panel_id.
	/// </summary>
	private void ShowPanel( ClickSenderEvent cse ) {
		
		if (_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		bool pause_status = !LevelModel.Instance.is_paused;
		
		LevelModel.Instance.PauseLevel(pause_status);
		
		_pop_ups_controller_cs.ShowPanel(cse);
	}
	

	
	/// <summary>
	/// Defers the check by 0.2 s through Invoke by method name; each call schedules its own check,
	/// so quick successive updates run it several times.
	/// </summary>
	private void UpdateBoostersView() {
		Invoke("CheckCureBoostersActual", 0.2f);
	}

	
	/// <summary>
	/// Arguments are counts of affected cards per type, mapped in code as c = cobweb, i = frozen, p
	/// = infected, s = sand, w = wax. At most three cures fit, taken in that priority order.
	/// Example: c=0, i=2, p=0, s=1, w=3, wood=1 gives slot 1 frozen, slot 2 sand, slot 3 wax, and
	/// wood is dropped. _cures is rebuilt on each call.
	/// </summary>
	public void SetCures(int c, int i, int p, int s, int w, int wood) {
		_cures = new Dictionary<string, CureBtn>();
		int cure_active_count = 0;
		
		
		CureBtn cure_1_cs = cure_1.GetComponent<CureBtn>();
		CureBtn cure_2_cs = cure_2.GetComponent<CureBtn>();
		CureBtn cure_3_cs = cure_3.GetComponent<CureBtn>();
		
		List<CureBtn> cures_pull = new List<CureBtn>();
		cures_pull.Add(cure_1_cs);
		cures_pull.Add(cure_2_cs);
		cures_pull.Add(cure_3_cs);
		
		// The count check keeps the index inside the three-element slot list.
		if (c > 0 && cure_active_count < 3) {
			cures_pull[cure_active_count].ActivateCure(AppConfig.BOOST_CURE_ALL_COBEWEB);
			_cures.Add(AppConfig.BOOST_CURE_ALL_COBEWEB, cures_pull[cure_active_count]);
			
			if ( 
			AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_COBEWEB].quantity < 1 &&
			PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_COBEWEB].price
			) {
				// Grays the slot when the item is neither stocked nor affordable. Cobweb, frozen
				// and infected tint the icon, while sand, wax and wood tint the whole slot object.
				TweenColor tween = TweenColor.Begin(cures_pull[cure_active_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			cure_active_count++;
		} 
		
		if (i > 0 && cure_active_count < 3) {
			cures_pull[cure_active_count].ActivateCure(AppConfig.BOOST_CURE_ALL_FROZEN);
			_cures.Add(AppConfig.BOOST_CURE_ALL_FROZEN, cures_pull[cure_active_count]);
			
			if ( 
			AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_FROZEN].quantity < 1 &&
			PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_FROZEN].price
			) {
				TweenColor tween = TweenColor.Begin(cures_pull[cure_active_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			cure_active_count++;
		}
		
		if (p > 0 && cure_active_count < 3) {
			cures_pull[cure_active_count].ActivateCure(AppConfig.BOOST_CURE_ALL_INFECTED);
			_cures.Add(AppConfig.BOOST_CURE_ALL_INFECTED, cures_pull[cure_active_count]);

			if ( 
			AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_INFECTED].quantity < 1 &&
			PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_INFECTED].price
			) {
				TweenColor tween = TweenColor.Begin(cures_pull[cure_active_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			cure_active_count++;
		}
		
		if (s > 0 && cure_active_count < 3) {
			cures_pull[cure_active_count].ActivateCure(AppConfig.BOOST_CURE_ALL_SAND);
			_cures.Add(AppConfig.BOOST_CURE_ALL_SAND, cures_pull[cure_active_count]);
			
			if ( 
			AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].quantity < 1 &&
			PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].price
			) {
				TweenColor tween = TweenColor.Begin(cures_pull[cure_active_count].gameObject, 0.01f, Color.gray);
			}
			
			cure_active_count++;
		}
		
		if (w > 0 && cure_active_count < 3) {
			cures_pull[cure_active_count].ActivateCure(AppConfig.BOOST_CURE_ALL_WAX);
			_cures.Add(AppConfig.BOOST_CURE_ALL_WAX, cures_pull[cure_active_count]);

			if ( 
			AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WAX].quantity < 1 &&
			PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WAX].price
			) {
				TweenColor tween = TweenColor.Begin(cures_pull[cure_active_count].gameObject, 0.01f, Color.gray);
			}
			
			cure_active_count++;
		}
		
		if (wood > 0 && cure_active_count < 3) {
			cures_pull[cure_active_count].ActivateCure(AppConfig.BOOST_CURE_ALL_WOOD);
			_cures.Add(AppConfig.BOOST_CURE_ALL_WOOD, cures_pull[cure_active_count]);
			
			if ( 
			AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WOOD].quantity < 1 &&
			PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WOOD].price
			) {
				TweenColor tween = TweenColor.Begin(cures_pull[cure_active_count].gameObject, 0.01f, Color.gray);
			}
			
			cure_active_count++;
		}
		
		// Slots with an index below the number of cures get a click handler, the cure id and a
		// hold-to-tooltip handler; the rest are hidden. A count of 0 hides all three.
		if (cure_active_count > 0) {
			ClickSender cs = cure_1.GetComponent<ClickSender>();
				cs.MouseClick += this.CureAction;
				cs.click_sender_event.id = cures_pull[0]._cure_type;
				cs.MouseHold += this.ShowTooltipBooster;
		} else {
			NGUITools.SetActive(cure_1, false);
			NGUITools.SetActive(cure_2, false);
			NGUITools.SetActive(cure_3, false);
		}
		
		
		if (cure_active_count > 1) {
			ClickSender cs = cure_2.GetComponent<ClickSender>();
				cs.MouseClick += this.CureAction;
				cs.click_sender_event.id = cures_pull[1]._cure_type;
				cs.MouseHold += this.ShowTooltipBooster;
		} else {
			NGUITools.SetActive(cure_2, false);
			NGUITools.SetActive(cure_3, false);
		}
		
		if (cure_active_count > 2) {
			ClickSender cs = cure_3.GetComponent<ClickSender>();
				cs.MouseClick += this.CureAction;
				cs.click_sender_event.id = cures_pull[2]._cure_type;
				cs.MouseHold += this.ShowTooltipBooster;
		} else {
			NGUITools.SetActive(cure_3, false);
		}
	}
	
	// one handler for cure
	public void CureAction(ClickSenderEvent cse) {
		if (LevelModel.Instance.is_paused == false) {
			_selected_booster = AppModel.Instance.items_library[cse.id];
			_selected_booster_go = cse.clicked_game_object;
			
			BoosterAction();
		}
	}
	
	/// <summary>
	/// Passes the card chosen in the event on to the game as a used wild card.
	/// </summary>
	private void AddWildCardToSlot( GameEventArgs gea ) {
		
		game.WildCardUsed(gea.selected_card);
	}
	
	/// <summary>
	/// Returns at once when boosters are locked. In blitz mode the elf button spends the horizontal
	/// explosives item instead.
	/// </summary>
	public void BoosterElf( ClickSenderEvent cse ) {
		
		if (boostersIsAllowed == false) return;
		
		if (LevelModel.Instance.is_paused == false) {
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_ELF];

			if (LevelModel.Instance.level.mode == "blitz") {
				_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES];
			}			
			
			BoosterAction();
		}
	}
	
	
	/// <summary>
	/// In blitz mode the dwarf button spends the vertical explosives item instead; the lock is
	/// checked in BoosterAction.
	/// </summary>
	public void BoosterDwarf( ClickSenderEvent cse ) {
		if (LevelModel.Instance.is_paused == false) {
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_DWARF];

			if (LevelModel.Instance.level.mode == "blitz") {
				_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES];
			}
			
			BoosterAction();
		}
	}
	
	public void BoosterGoblin( ClickSenderEvent cse ) {
		if (LevelModel.Instance.is_paused == false) {
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN];
			BoosterAction();
		}
	}
	
	
	public void BoosterWizard( ClickSenderEvent cse ) {
		if (LevelModel.Instance.is_paused == false) {
			
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_WIZARD];
			
			BoosterAction();
		}
	}
	
	
	
	/// <summary>
	/// Locked boosters are only logged. In tutorial mode the effect runs without spending or
	/// locking. Stocked items are locked, applied, decremented and rechecked. Otherwise, if cash
	/// covers the price, the item is bought: the pay request is sent and the effect applied at
	/// once, while cash is deducted only later in OnSuccess. If cash is short, the coin shop opens.
	/// Example: quantity 0, cash 120, price 100 takes the purchase path and cash reads 20 after
	/// OnSuccess.
	/// </summary>
	private void BoosterAction() {
		
		if ( boostersIsAllowed == false ) {
			Debug.Log("[HUDGame] [BoosterAction] all boosters are locked");
			return;
		}

		if (tutorialMode) {
			BoosterActionCore(_selected_booster.name);
			return;
		}
		
		if ( _selected_booster.quantity > 0 ) {			
			boostersIsAllowed = false;
			
			BoosterActionCore( _selected_booster.name );

			_selected_booster.quantity -- ;
			
			UpdateBoostersView();
		
		} else if (PlayerModel.Instance.player.cash >= _selected_booster.price) {
			// BUY
			
			boostersIsAllowed = false;
			
			if ( _remote_manager == null ) {
				_remote_manager = this.gameObject.GetComponent<RemoteManager>();
				_remote_manager.AddHeader("Content-Type", "application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			}
			
			// The payload is a dense array holding a map of item name to count (one unit here)
			// followed by a false flag.
			Amf3Array data_map = new Amf3Array();

			Amf3Array items = new Amf3Array();
			items.AssociativeArray.Add( _selected_booster.name, 1 );
			
			data_map.DenseArray.Add( items ); // m_items
			data_map.DenseArray.Add( false ); // special
			
			AMFRequest amf_request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PAY_FOR_ITEMS_METHOD, data_map);
			amf_request.successHandler += OnSuccess;
			amf_request.failHandler += OnFail;
			_remote_manager.Call(amf_request);
			
			BoosterActionCore( _selected_booster.name );

			AppModel.Instance.SendStats_helper_use(_selected_booster.name);
            
			LevelModel.Instance.isBuyer = true;
		} else {
			_pop_ups_controller_cs.ShowAdditionalPanel("coins");
		}
			 
	}


	/// <summary>
	/// Picks the effect by item name. Every path, including tutorial and unknown names, ends by
	/// clearing _selected_booster_go and starting AllowBoosters, which sets boostersIsAllowed to
	/// true after three seconds.
	/// </summary>
	public void BoosterActionCore(string booster_name) {
		int uncoved_cards_count = 1;

		TableWithCards tableCS = table_with_cards.GetComponent<TableWithCards>();
		if ( booster_name == AppConfig.BOOST_WIZARD ) {		// CHANGE OPENED CARD
		
			// Wizard: tutorial overlays are removed before the visible cards are shuffled.
			game.RemoveAllTutorialViews();

			OnDemandBooster _booster_wizard = wizard.GetComponent<OnDemandBooster>();
			_booster_wizard.ShowAction();
			
			ExecuteWizardBoost( new GameEventArgs() );
			
		} else if ( booster_name == AppConfig.BOOST_SHOW_ALL_CARDS || booster_name == AppConfig.BOOST_GOBLIN ) {		// ONE SECOND
			
			OnDemandBooster _booster_goblin = goblin.GetComponent<OnDemandBooster>();
			_booster_goblin.ShowAction();

			// The goblin animation is placed at a fixed offset scaled for dialogs, and the cards
			// are revealed only when it completes, through ExecuteGoblinBoost.
			GameObject _goblin_anim = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, goblin_anim_pf);
			_goblin_anim.transform.localPosition = new Vector3(-470.0f, 350.0f, -12.0f) * AppConfig.Instance.dialogsMulty;
			
			GAFAnimContainer gaf_anim = _goblin_anim.GetComponent<GAFAnimContainer>();
			gaf_anim.AnimCompleted += ExecuteGoblinBoost;
				_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("goblin") );


		} else if ( booster_name == AppConfig.BOOST_TAKE_AWAY_CARDS || booster_name == AppConfig.BOOST_DWARF ) {			// TWO OPEN CARDS
			
			OnDemandBooster _booster_dwarf = dwarf.GetComponent<OnDemandBooster>();
			_booster_dwarf.ShowAction();

			GameObject _dwarf_anim = NGUITools.AddChild(gameObject, dwarf_anim_pf);
			GAFAnimContainer gaf_anim = _dwarf_anim.GetComponent<GAFAnimContainer>();

			List<Card> striked_cards_cs = new List<Card>();
			List<Vector3> dwarf_list_pos = new List<Vector3>();

			// Asks the table to strike up to two cards and converts their positions into the
			// table's parent space, at z -2 so the animation draws in front.
			Card[] strikedCards = tableCS.StrikeCards(2);
			for (int i=0;i< strikedCards.Length;i++) {
				Vector3 temp_vec = game.table_with_cards.transform.localPosition + strikedCards[i].gameObject.transform.localPosition;
				temp_vec.z = -2.0f;
				dwarf_list_pos.Add(temp_vec);
				striked_cards_cs.Add(strikedCards[i]);
			}


			// The dwarf starts 0.6 screen heights (in pixelSize units) below the first card and
			// gets an extra waypoint the same distance above the last card, so it leaves the
			// screen. Example with one card at (10, 20): waypoints (10, 20, -2) and (10, 20 +
			// 0.6·H·ps, -2), start (10, 20 - 0.6·H·ps, -2). With no struck cards the animation is
			// destroyed.
			if (dwarf_list_pos.Count > 0) {
				_dwarf_anim.transform.localPosition = new Vector3(dwarf_list_pos[0].x, dwarf_list_pos[0].y - Screen.height*0.6f*AppConfig.Instance.pixelSize, dwarf_list_pos[0].z);

				Vector3 last_pos = dwarf_list_pos[dwarf_list_pos.Count-1];
				dwarf_list_pos.Add(new Vector3(last_pos.x, last_pos.y + Screen.height*0.6f*AppConfig.Instance.pixelSize, last_pos.z));
				_dwarf_list_pos = dwarf_list_pos;
				_dwarf_list_card = striked_cards_cs;
			
				TweenPosition tween = TweenPosition.Begin(_dwarf_anim, 0.9f, dwarf_list_pos[0]);
					tween.onFinished += this.ExecuteDwarfBoost;
					_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("frog-jump") );

			} else {
				Destroy(_dwarf_anim);
			}


		} else if ( booster_name == AppConfig.BOOST_ELF ) {	// UNCOVER FACE-DOWNED CARD
			
			// The elf effect is handled entirely by the game object.
			game.ElfBooster();
			
		} else if ( booster_name == AppConfig.BOOST_VERTICAL_EXPLOSIVES ) {	// DRAGON: A WHOLE COLUMN
			// The table marks a column and returns its cards, which ExecuteDragonBoost kills.
			GameEventArgs gea = new GameEventArgs();
			gea.list_card = tableCS.AddExplosivesVertical();
			ExecuteDragonBoost(gea);
		} else if ( booster_name == AppConfig.BOOST_HORIZONTAL_EXPLOSIVES ) {	// VIKING: EVERY FRONT CARD
			ExecuteVikingBoost(null);
		} else if ( booster_name == AppConfig.BOOST_CURE_ALL_WAX ) {
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("wax-cure") );
			
			uncoved_cards_count = 1;
			// Calls CureWax repeatedly while it returns a positive count; an exception ends the
			// loop and is reported as an error stat.
			while (uncoved_cards_count > 0) {
				try {
					uncoved_cards_count = tableCS.CureWax();
				} catch (Exception e) {
					uncoved_cards_count = 0;	
					AppModel.Instance.SendStats_error( "HUDGame", "[HUDGame] [BoosterActionCore] error [" + e.Message + "]");
				}
			}
			
			// The used cure slot is switched off and its click handler removed so it cannot fire
			// again, while the hold tooltip stays attached.
			if (_selected_booster_go != null) {
				
				CureBtn cb = _selected_booster_go.GetComponent<CureBtn>();
				cb.Deactivate();

				ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
				cs.MouseClick -= this.CureAction;
			}
			
		} else if ( booster_name == AppConfig.BOOST_CURE_ALL_COBEWEB ) {
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("cobweb") );
			
			tableCS.CureAllCobweb();
			
			if (_selected_booster_go != null) {
				CureBtn cb = _selected_booster_go.GetComponent<CureBtn>();
				cb.Deactivate();
				
				ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
				cs.MouseClick -= this.CureAction;

			}
			
		} else if ( booster_name == AppConfig.BOOST_CURE_ALL_FROZEN ) {
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("icebreak") );
			
			tableCS.CureIce(null);
			
			if (_selected_booster_go != null) {
				CureBtn cb = _selected_booster_go.GetComponent<CureBtn>();
				cb.Deactivate();
				
				ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
				cs.MouseClick -= this.CureAction;
			}
			
		} else if ( booster_name == AppConfig.BOOST_CURE_ALL_INFECTED ) {
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("infected-cure") );
			
			uncoved_cards_count = 1;
			tableCS.CureAllInfected();
			
			if (_selected_booster_go != null) {
				CureBtn cb = _selected_booster_go.GetComponent<CureBtn>();
				cb.Deactivate();
			
				ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
				cs.MouseClick -= this.CureAction;
			}
			
		} else if ( booster_name == AppConfig.BOOST_CURE_ALL_SAND ) {
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("sand-clear") );
			
			tableCS.CureSand(null);
			
			// When the sand cure did not come from a slot click, its slot is looked up in _cures
			// so it is still deactivated.
			if (_selected_booster_go == null  &&  _cures.ContainsKey(booster_name)) {
				_selected_booster_go = _cures[booster_name].gameObject;
			}
			
			
			if (_selected_booster_go != null) {
				CureBtn cb = _selected_booster_go.GetComponent<CureBtn>();
				cb.Deactivate();
			
				ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
				cs.MouseClick -= this.CureAction;
			}
			
		}   else if ( booster_name == AppConfig.BOOST_CURE_ALL_WOOD ) {
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("wood-break") );
			
			tableCS.CureAllWood();
			
			if (_selected_booster_go != null) {
				CureBtn cb = _selected_booster_go.GetComponent<CureBtn>();
				cb.Deactivate();
			
				ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
				cs.MouseClick -= this.CureAction;
			}
			
		}
		
		// Cleared so a later non-cure booster cannot deactivate a leftover cure slot.
		_selected_booster_go = null;
		
		StartCoroutine( AllowBoosters() );
	}
	
	
	/// <summary>
	/// After three seconds it refreshes the game's highlights, unlocks boosters and rechecks the
	/// cure buttons.
	/// </summary>
	private IEnumerator AllowBoosters() {
		yield return new WaitForSeconds(3);
		
		game.CheckHightLights();
		boostersIsAllowed = true;
		UpdateBoostersView();
	}
	
	
	/// <summary>
	/// Deducts the price of whatever _selected_booster holds when the reply arrives, then notifies
	/// PlayerModel, whose update refreshes the coin label.
	/// </summary>
	private void OnSuccess( object data ) {
		PlayerModel.Instance.player.cash -= _selected_booster.price;
		PlayerModel.Instance.Updated();
		
		AppModel.Instance.SendStats_helper_buy(_selected_booster.name, _selected_booster.price);
		
	}
	
	
	/// <summary>
	/// Only shows the connection panel; the effect has already been applied, and AllowBoosters
	/// still unlocks boosters.
	/// </summary>
	private void OnFail( object data ) {
		AppConfig.Instance.popupsController.ShowPanel( "connection_problem" );
	}
	
	
	///////////////////////////////////////////
	private void ExecuteWizardBoost(GameEventArgs gae) {
		TableWithCards tableCS = table_with_cards.GetComponent<TableWithCards>();
		StartCoroutine( tableCS.ShuffleVisibleCards() );
		
		game.Tut_2_6();
	}
	
	private void ExecuteGoblinBoost(GameEventArgs gae) {
		TableWithCards tableCS = table_with_cards.GetComponent<TableWithCards>();
		tableCS.UncoverAllCards();
	}

	/// <summary>
	/// Waits 0.4 s between hops, then replays the animation and tweens to the next waypoint. It
	/// stops when the list is empty or the animation object is gone.
	/// </summary>
	private IEnumerator ExecuteNextDwarfBoost (GameObject go) {
		yield return new WaitForSeconds(0.4f);
			
		if (_dwarf_list_pos.Count > 0  && go != null) {
			GAFAnimContainer gaf = go.GetComponent<GAFAnimContainer>();
			gaf.ReStart();
				_pop_ups_controller_cs.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("frog-jump") );

			TweenPosition tp = TweenPosition.Begin(go, 0.9f, _dwarf_list_pos[0]);
				tp.onFinished += ExecuteDwarfBoost;

			
		}
		
	}
	
	
	/// <summary>
	/// Runs on each arrival. The handler is detached first because the next hop attaches it again.
	/// The front card is dropped and killed, and the front waypoint removed. The exit waypoint has
	/// no card, so with two cards the hops kill card 1, kill card 2, then exit and destroy the
	/// animation.
	/// </summary>
	private void ExecuteDwarfBoost (UITweener tween) {
		
		if (tween != null) {
			tween.onFinished -= this.ExecuteDwarfBoost;
			tween.enabled = false;
			
			
			if (_dwarf_list_card != null  &&  _dwarf_list_card.Count > 0) {
				_dwarf_list_card[0].FallDown(.3f);
				game.KillCard(_dwarf_list_card[0], true, true);
				_dwarf_list_card.RemoveAt(0);
			}
			
			
			if (_dwarf_list_pos != null  &&  _dwarf_list_pos.Count > 0) {
				_dwarf_list_pos.RemoveAt(0);
				
				if (_dwarf_list_pos.Count > 0) {
					StartCoroutine( ExecuteNextDwarfBoost(tween.gameObject) );
				} else {
					_dwarf_list_pos = null;
					_dwarf_list_card = null;
					NGUITools.SetActive(tween.gameObject, false);
					Destroy(tween.gameObject);
				}
			}
		}
	}
	
	
	/// <summary>
	/// An unknown name with _cures set only logs a warning. A null _cures is reported as an error
	/// stat and nothing is deactivated.
	/// </summary>
	public void DeactivateCure(string cure_name) {
		if (_cures != null && !_cures.ContainsKey(cure_name)) {
			Debug.LogWarning("[DeactivateCure] cure_name = '" + cure_name + "' NOT FOUND in _cures");
			return;
		} else if (_cures == null) {
			AppModel.Instance.SendStats_error( "HUDGame", "[DeactivateCure] _cures IS NULL");
		}
		if (_cures != null && _cures.ContainsKey(cure_name) && _cures[cure_name] != null) {
			_cures[cure_name].Deactivate();
		}
	}
	
	/// <summary>
	/// Cards already killed are skipped, and the timeline is checked once after the loop.
	/// </summary>
	private void ExecuteDragonBoost(GameEventArgs gae) {
				
		List<Card> cards_list = gae.list_card;
		
		for (int i = 0; i < cards_list.Count; i++) {
			if (!cards_list[i].killed) game.KillCardBlitz(cards_list[i]);
			
		}
		
		game.CheckTimeLine();
	}
	
	/// <summary>
	/// The event argument is not used; the table supplies the row of cards, all of which are passed
	/// to KillCardBlitz.
	/// </summary>
	private void ExecuteVikingBoost(GameEventArgs gae) {
		
		TableWithCards tableCS = table_with_cards.GetComponent<TableWithCards>();
		
		List<Card> cards_list = tableCS.AddExplosivesHorizontal();
		
		for (int i = 0; i < cards_list.Count; i++) {
			game.KillCardBlitz(cards_list[i]);
		}
		
		game.CheckTimeLine();
	}
	
	/// <summary>
	/// _add_coins_btn is checked for null because StartInOneFrame may not have run; the other
	/// buttons are inspector references.
	/// </summary>
	private void OnDisable () {
		
		if (_add_coins_btn != null) {
			_add_coins_btn.MouseClick -= this.ShowPanel;
		}
		
		ClickSender cs = pause_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= this.PauseGame;
		
		cs = exit_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= this.ExitGame;
		
		cs = sound_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= this.SoundToggle;

		cs = music_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= this.MusicToggle;

		PlayerModel.Instance.DataUpdate -= this.PlayerDataUpdate;
		AppModel.Instance.DataUpdate -= this.AppDataUpdate;
		
		ChronoModel.Instance.Tick -= OnTickHandler;

		cs = wizard.GetComponent<ClickSender>();
			cs.MouseClick -= this.BoosterWizard;
		cs = goblin.GetComponent<ClickSender>();
			cs.MouseClick -= this.BoosterGoblin;
		cs = dwarf.GetComponent<ClickSender>();
			cs.MouseClick -= this.BoosterDwarf;
		cs = elf.GetComponent<ClickSender>();
			cs.MouseClick -= this.BoosterElf;
		
	}
	
	/// <summary>
	/// The LevelModel handler is removed only here, so cure deactivation events still arrive while
	/// the HUD is disabled.
	/// </summary>
	private void OnDestroy () {
		LevelModel.Instance.DataUpdate -= this.LevelDataUpdated;
	}
	
	
	/// <summary>
	/// Destroys the tooltips opened before and starts a fresh list, which also creates the list on
	/// first use.
	/// </summary>
	private void RemoveAllTooltips() {
		if (openedTooltips != null  &&  openedTooltips.Count > 0) {
			for (int i = 0; i < openedTooltips.Count; i ++) {
				Destroy(openedTooltips[i]);
			}
		}
		
		openedTooltips = new List<GameObject>();
	}
	
	/// <summary>
	/// Called on hold over a cure slot. It replaces any open tooltip, looks up the item and chooses
	/// localized title, description and extra height by id.
	/// </summary>
	public void ShowTooltipBooster( ClickSenderEvent cse ) {
		
		RemoveAllTooltips();

		string title = string.Empty;
		string curency = "coins"; // coins || cash
		string price = string.Empty;
		string description = string.Empty;
		float height = 0;

		float width = 110.0f * AppConfig.Instance.dialogsMulty  / AppConfig.Instance.pixelSize;	// регулируем ширину тултипа с учетом скейлинга планшетов
		
		// In blitz mode the dwarf and elf ids are swapped for the explosives items; cse.id is
		// overwritten in place, so the event object keeps the substituted id.
		if ( LevelModel.Instance.level.mode == "blitz"  &&  cse.id == AppConfig.BOOST_DWARF ) {
			cse.id = AppConfig.BOOST_VERTICAL_EXPLOSIVES;
		}
		if ( LevelModel.Instance.level.mode == "blitz" && cse.id == AppConfig.BOOST_ELF ) {
			cse.id = AppConfig.BOOST_HORIZONTAL_EXPLOSIVES;
		}

		ItemVO boost = AppModel.Instance.items_library[cse.id];
		title = boost.name;
		description = boost.description;
		
		price = boost.price.ToString();
		
		// The wizard tooltip gets 10 extra units of height, and each cure gets 100, both scaled by
		// dialogsMulty.
		if (cse.id == AppConfig.BOOST_WIZARD) {
			height += 10.0f * AppConfig.Instance.dialogsMulty;
		}
		
		if (cse.id == AppConfig.BOOST_WIZARD) {
			title = TextUtil.Instance.GetText("booster_change_open_card");
			description = TextUtil.Instance.GetText("info_change_open_card");
		} else if (cse.id == AppConfig.BOOST_GOBLIN) {
			title = TextUtil.Instance.GetText("booster_show_x_cards");
			description = TextUtil.Instance.GetText("info_show_x_cards");
		} else if (cse.id == AppConfig.BOOST_DWARF) {
			title = TextUtil.Instance.GetText("booster_strike_cards");
			description = TextUtil.Instance.GetText("info_strike_cards");
		} else if (cse.id == AppConfig.BOOST_ELF) {
			title = TextUtil.Instance.GetText("booster_remove_selected_card");
			description = TextUtil.Instance.GetText("info_remove_selected_card");
		} else if (cse.id == AppConfig.BOOST_CURE_ALL_WAX) {
			height += 100.0f * AppConfig.Instance.dialogsMulty;
			title = TextUtil.Instance.GetText("booster_unlock_cards");
			description = TextUtil.Instance.GetText("info_unlock_cards");
		} else if (cse.id == AppConfig.BOOST_CURE_ALL_COBEWEB) {
			height += 100.0f * AppConfig.Instance.dialogsMulty;
			title = TextUtil.Instance.GetText("booster_unravel_double_play_cards");
			description = TextUtil.Instance.GetText("info_unravel_double_play_cards");
		} else if (cse.id == AppConfig.BOOST_CURE_ALL_SAND) {
			height += 100.0f * AppConfig.Instance.dialogsMulty;
			title = TextUtil.Instance.GetText("booster_cure_all_sand");
			description = TextUtil.Instance.GetText("info_cure_all_sand");
		} else if (cse.id == AppConfig.BOOST_CURE_ALL_FROZEN) {
			height += 100.0f * AppConfig.Instance.dialogsMulty;
			title = TextUtil.Instance.GetText("booster_cure_all_frozen");
			description = TextUtil.Instance.GetText("info_cure_all_frozen");
		} else if (cse.id == AppConfig.BOOST_CURE_ALL_INFECTED) {
			height += 100.0f * AppConfig.Instance.dialogsMulty;
			title = TextUtil.Instance.GetText("booster_cure_all_infected");
			description = TextUtil.Instance.GetText("info_cure_all_infected");
		} else if (cse.id == AppConfig.BOOST_CURE_ALL_WOOD) {
			height += 100.0f * AppConfig.Instance.dialogsMulty;
			title = TextUtil.Instance.GetText("booster_cure_all_wood");
			description = TextUtil.Instance.GetText("info_cure_all_wood");
		}
		
		
		
		// Boosters above the player's highest level show the unlock text with the required level
		// instead of a description.
		if (boost.level > PlayerModel.Instance.player.max_level) {
			description = TextUtil.Instance.GetText("text_unlock", boost.level.ToString());
		}
		
		
		
		
		GameObject tooltip_obj = tooltip_pf;
		if ( !AppConfig.Instance.isTablet() ) {
			tooltip_obj = tooltip_phones_pf;
		}
		
		// The tooltip is added to the clicked object's parent, anchored to the clicked transform,
		// and tracked so the next call removes it.
		GameObject tooltip_go = NGUITools.AddChild( cse.clicked_game_object.transform.parent.gameObject, tooltip_obj );
		TooltipManager tooltip_cs = tooltip_go.GetComponent<TooltipManager>();
		tooltip_cs.Init(cse.clicked_game_object.transform, title, curency, price, description, height, width);
		
		openedTooltips.Add(tooltip_go);
		
	}
	
	
}
