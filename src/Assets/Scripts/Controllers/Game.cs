/*
 * Runs one level of a card-matching solitaire game. It deals random faces to a deck and a table
 * layout, subscribes to their events, and turns table picks, deck draws, booster effects and timer
 * expiry into score, streak, undo and end-of-level results. Start pauses the level and launches
 * StartIE, which resets the LevelModel fields for the session and builds the deck before the
 * table, because the table's depth range begins at the deck's maximum depth. During play,
 * CheckMatch or CheckMatchBlitz, NextCard and OpenCardReplaced push paired entries onto the move
 * and streak histories, and UndoCore pops them. A level ends through TableFinished, DeckFinished,
 * TimeFinished or GameOver, which score it with LevelSummary and CheckRealization and lead to
 * FinPanel, in puzzle mode sometimes after FinTableAnimation.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Amf;

/// <summary>
/// StartIE reads components from the Inspector references below without null checks, so every one
/// of them must be assigned in the scene before the level starts.
/// </summary>
public class Game : MonoBehaviour {

	public GameObject            elf_anim_pf;
	/// <summary>
	/// On non-tablet devices StartIE replaces tutorial_view_pf with tutorial_view_mobile_pf, so
	/// every later AddChild that uses tutorial_view_pf creates the view for the current device.
	/// </summary>
	public GameObject            tutorial_view_pf, tutorial_view_mobile_pf, ferry_friend_helper_pf;
   	public GameObject            bottom_left_anchor;

	public GameObject pop_ups_controller;
	public GameObject deck, table_with_cards;
	public GameObject series_counter, level_time, task_info;
	public UISprite bottom_deck_ui, bottom_boosters_ui, bottom_wild_ui;
	public GameObject undo_btn_go, reshuffle_btn_go, buy_cards_btn_go, end_level_btn_go;
	public UISprite deck_puzzle_right_decor, wild_puzzle_right_decor, boosters_left_decor, boosters_top_decor;
	public UIPanel sand_decor_puzzle, parentPanel;
	public PointsIngame points;
	public BoxCollider colliderBlocker;
	/// <summary>
	/// Raised with the wild card both when the deck reports a collected wild card and when
	/// CheckMatch takes a wild card from the table.
	/// </summary>
	public event SendEvent WildCollected;

	/// <summary>
	/// Set by ElfBooster. The next table pick in CheckMatch goes to the eagle animation instead of
	/// a normal match, and that branch clears the flag again.
	/// </summary>
	[HideInInspector]public bool elf_booster = false;
	
	public delegate void SendEvent(Card this_card);
	
	[HideInInspector] public PopUpsControllerGame _pop_ups_controller_cs;
	TableWithCards _table_with_cards_cs;
	Deck _deck_cs;
	List<string> _selected_boosters;
   	SeriesCounter _series_counter_cs;
   	[HideInInspector]public TaskInfo _task_info_cs;
	[HideInInspector]public LevelTime _level_time_cs;
	UndoBtn _undo_btn;
	int _prev_depth = 0;

	/// <summary>
	/// Undo stack of move tags: "deck", "deck wood", "wild_card", "table double", "table killed"
	/// and "table wood". UndoCore pops the last tag and chooses how to reverse the move from it.
	/// </summary>
	List<String> _moves_history;
   	/// <summary>
   	/// Streak values pushed alongside the move tags. UndoCore restores the series counter from the
   	/// last entry, so the list must hold an entry whenever an undo runs.
   	/// </summary>
   	List<int> _streak_history;
	/// <summary>
	/// Current run of correct table matches. A deck draw that resets the series sets it back to 0,
	/// and UndoCore sets it back from the restored streak.
	/// </summary>
	int _cards_in_a_row = 0;
	/// <summary>
	/// Booster flags and undo state. _first_round stays true while there is no undoable move, and
	/// while it is true the undo button is locked and grayed.
	/// </summary>
	bool _highlight_matched = false, 
   	_undo_booster = false,
   	_first_round = false;
	bool _highlight_deck = false;
	/// <summary>
	/// Free undos left. It starts at 1 and the undo booster sets it to 2. At 0 or below, the button
	/// is in buy mode and UndoMove charges the UNDO_MOVE item price.
	/// </summary>
	int _undo_moves = 1;
	/// <summary>
	/// Factor applied to table points in AddPoints. StartIE resets it to 1 and this class does not
	/// change it anywhere else.
	/// </summary>
	float _points_multiplier = 1;
	List<string> _collected_wild_cards;
	/// <summary>
	/// Table cards matched in CheckMatch, in order. UndoCore takes the last one back for "table
	/// killed", "table wood" and "table double" entries.
	/// </summary>
	List<Card> _cards_killed;
	List<GameObject> _tutorials_views;
	/// <summary>
	/// Counters that make each per-level tutorial show only once. StartIE adds every key in
	/// advance, because the indexer reads in PauseGame, Tut_2_6 and CheckMatch would throw on a
	/// missing key.
	/// </summary>
	Dictionary<int, int> _tut_counter;
	/// <summary>
	/// _ib_card is the incidental booster card whose tutorial Tut_13_14 has already shown, so its
	/// hints appear once per booster card. _elf_card holds the eagle target until onEagleSnatch
	/// kills it.
	/// </summary>
	Card _ib_card = null, _elf_card;          
	IncidentalBoosterController ib_controller;
   	/// <summary>
   	/// Set again after each kill from CheckGameOver, and set to true by GameOver. While it is true,
   	/// CheckMatch skips the highlights and clears the tutorials.
   	/// </summary>
   	bool _game_over = false;
   	/// <summary>
   	/// At most one friend helper exists at a time, because ShowFriendHelper creates one only while
   	/// this field is null.
   	/// </summary>
   	GameObject ferry_friend_go;
	[HideInInspector]public GameObject taskClickTutorial;
   	/// <summary>
   	/// Stays null until the first RemoveAllTooltips call. Both hold handlers call it before Add,
   	/// which is why the list exists by then.
   	/// </summary>
   	List<GameObject> openedTooltips;

	public GameObject tooltip_pf, tooltip_phones_pf;
	[HideInInspector]public CardOperations cardOperations;
	HUDGame hudGame;

	RemoteManager _remote_manager;

   	/// <summary>
   	/// A key is present once that blitz hint has been shown, so Tut_Blitz shows each hint only
   	/// once.
   	/// </summary>
   	private Dictionary<string, bool> blitzTutorialCounter;

	/// <summary>
	/// Gives back the controller that StartIE caches. It is null until StartIE has run that far.
	/// </summary>
	public IncidentalBoosterController IB_Controller {
		get {
			return ib_controller;
		}
	}

	// Use this for initialization
	void Start () {
		// The level is paused at once. In blitz mode StartIE unpauses it through UnpauseIn2Secs;
		// in puzzle mode it stays paused while Panels shows the tutorial or task panel.
		LevelModel.Instance.isBuyer = false;
		LevelModel.Instance.iceCures = 0;
		LevelModel.Instance.PauseLevel(true);
		// Created here, before the coroutine starts, so the public field is already set during the
		// frame that StartIE waits.
		cardOperations = new CardOperations();
		StartCoroutine(StartIE());
	}
	
    IEnumerator StartIE() {
        // Waits for the end of the first frame, so the setup below runs after the Start calls made
        // in that frame.
        yield return new WaitForEndOfFrame();

        if (!AppConfig.Instance.isTablet()){ tutorial_view_pf = tutorial_view_mobile_pf; }

        LevelModel.Instance.has_friend_helped = false;

        _pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();
        // Shows the pop-up controller's waiting overlay for the duration of setup.
        NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);

        // Resets the LevelModel session results. LevelModel is a shared singleton, so values left
        // over from the previous level would otherwise carry into this one.
        LevelModel.Instance.gold_won = 0;
        LevelModel.Instance.is_treasure_won = false;
        LevelModel.Instance.has_advanced_level = false;
        LevelModel.Instance.score = 0;
        LevelModel.Instance.has_friend_helped = false;
        LevelModel.Instance.totalLevelTimeLeft = 0f;
        LevelModel.Instance.wood_cured = false;
        LevelModel.Instance.cardsLeftInDeck = 0;
        _points_multiplier = 1;
        _moves_history = new List<string>();
        _streak_history = new List<int>();
        _collected_wild_cards = new List<string>();
        _cards_killed = new List<Card>();
        _tutorials_views = new List<GameObject>();
        // Keys for the once-only tutorials. Every key that the code reads later must be added here
        // first.
        _tut_counter = new Dictionary<int, int>();
        _tut_counter.Add(3, 0);
        _tut_counter.Add(4, 0);
        _tut_counter.Add(6, 0);
        _tut_counter.Add(10, 0);
        _tut_counter.Add(11, 0);
        _tut_counter.Add(13, 0);
        _tut_counter.Add(14, 0);
        _tut_counter.Add(15, 0);
        _tut_counter.Add(16, 0);
        _tut_counter.Add(17, 0);
        _tut_counter.Add(41, 0);
        _tut_counter.Add(57, 0);
        _cards_in_a_row = 0;
        _highlight_matched = false;
        _undo_booster = false;
        _first_round = true;
        _highlight_deck = false;
        _ib_card = null;
        blitzTutorialCounter = new Dictionary<string, bool>();

        _undo_moves = 1;
        elf_booster = false;
        _level_time_cs = level_time.GetComponent<LevelTime>();
       	_task_info_cs = task_info.GetComponent<TaskInfo>();
       	

       	//bonus
       	_series_counter_cs = series_counter.GetComponent<SeriesCounter>();
		// Streak completion events mark task 4 as done through StreakTaskCompleted.
		_series_counter_cs.StreakCompleted += StreakTaskCompleted;
		_series_counter_cs.turnBonus();

      int number_of_deck_cards = LevelModel.Instance.level.cards_deck;
      // Blitz levels take their table size from cards_table. Puzzle levels use the number of cards
      // in the fixed layout.
      int number_of_table_cards = LevelModel.Instance.level.mode == "blitz" ? LevelModel.Instance.level.cards_table : LevelModel.Instance.level.cards.Count;

      int cards_in_game = number_of_deck_cards + number_of_table_cards;
      //random faces
      string[] cards_faces = cardOperations.generateRandomFaces(cards_in_game, false);

      string[] deck_faces = new string[number_of_deck_cards];
      string[] table_faces = new string[number_of_table_cards];

      // Splits the pool in order. For example, 24 deck cards and 28 table cards give 52 faces:
      // indices 0–23 go to the deck and 24–51 to the table.
      Array.Copy(cards_faces, 0, deck_faces, 0, number_of_deck_cards);
      Array.Copy(cards_faces, number_of_deck_cards, table_faces, 0, number_of_table_cards);

		//deck
		_deck_cs = deck.gameObject.GetComponent<Deck>();
		_deck_cs.pop_ups_controller_game = _pop_ups_controller_cs;
   		_deck_cs.min_depth = 0;
   		// The deck is built with "puzzle" in both modes, and it must be built before the table
   		// because the table reads its max_depth next.
   		_deck_cs.buildMe(deck_faces, "puzzle");
   		_deck_cs.task_info = _task_info_cs;
   		_deck_cs.NextCardEv += NextCard;
   		_deck_cs.OpenCardReplaced += OpenCardReplaced;
   		_deck_cs.DeckFinished += DeckFinished;
   		_deck_cs.WildCardCollected += Handle_deck_csWildCardCollected;

   		//table
		_table_with_cards_cs = table_with_cards.gameObject.GetComponent<TableWithCards>();
      	// The table's widgets start at the deck's maximum depth, so table cards draw above the
      	// deck.
      	_table_with_cards_cs.min_depth = _deck_cs.max_depth;
      	_table_with_cards_cs.BuildMePuzzle(table_faces, _task_info_cs, false);
		// Each mode gets its own handler for table picks: CheckMatch for puzzle levels and
		// CheckMatchBlitz for blitz levels.
		if (LevelModel.Instance.level.mode == "puzzle") {
	   		_table_with_cards_cs.CardSelected += CheckMatch;	
		}else{
			_table_with_cards_cs.CardSelected += CheckMatchBlitz;
		}

   		// A single ClickSender variable is reused for each button wired below.
   		ClickSender cs = null;
   		if (LevelModel.Instance.level.mode == "puzzle") {
   			_task_info_cs.Init();
   			_task_info_cs.TasksCompletedEv += AllTasksCompleted;

   			// The undo button starts enlarged and locked. The first undoable move unlocks it, in
   			// NextCard or in CheckMatch while _first_round is true.
   			undo_btn_go.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
   			cs = undo_btn_go.GetComponent<ClickSender>();
   			cs.MouseClick += UndoMove;
   			cs.MouseHold += UndoMoveHold;
   			cs.is_locked = true;
   			_undo_btn = undo_btn_go.GetComponent<UndoBtn>();
			_undo_booster = true;

   			_level_time_cs.Hide();
			// Task id 2 starts the level timer with tasks_values[i] as its limit, paused until the
			// level unpauses. Task id 4 passes its target to the series counter. The other tasks
			// are only checked at the end, in CheckRealization.
			for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
	   			if (LevelModel.Instance.level.tasks[i] == 2) {
	   				_level_time_cs.Show();
	   				_level_time_cs.Begin(LevelModel.Instance.level.tasks_values[i]);
	   				_level_time_cs.Pause();
	   				_level_time_cs.TimeFinishedEv += TimeFinished;
	   				_level_time_cs.TaskTimeCompletedEv += TaskTimeCompleted;
	   			}
	   			if (LevelModel.Instance.level.tasks[i] == 4) {
					_series_counter_cs.task_value = LevelModel.Instance.level.tasks_values[i];
	   			}
			}
		}else{
			// Blitz levels are always timed, using level_time.
			_level_time_cs.Begin(LevelModel.Instance.level.level_time);
			_level_time_cs.TimeFinishedEv += TimeFinished;
		}

   		reshuffle_btn_go.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
   		cs = reshuffle_btn_go.GetComponent<ClickSender>();
   		cs.MouseClick += ReshuffleClick;
   		cs.MouseHold += ReshuffleHold;

   		//boosters
		_selected_boosters = new List<string>();

		// Any pre-level booster marks the player as a buyer. Duplicates are not filtered, so a
		// name in both lists is applied twice by AddBoosters.
		for (int i = 0; i < LevelModel.Instance.prelevel_boosters.Count; i++) {
			ItemVO item = LevelModel.Instance.prelevel_boosters[i];
			_selected_boosters.Add(item.name);
			LevelModel.Instance.isBuyer = true;
		}

		for (int i = 0; i < AppConfig.PUZZLE_PERMANENT_BOOSTERS.Count; i++) {
			ItemVO item = AppModel.Instance.items_library[AppConfig.PUZZLE_PERMANENT_BOOSTERS[i]];

			if (item.quantity > 0) {
				_selected_boosters.Add(item.name);
			}
		}

		// The starting boosters take effect after the 1.5-second delay in AddBoostersIE.
		AddBoosters(_selected_boosters); // стартовые бустеры
		
  		cs = buy_cards_btn_go.GetComponent<ClickSender>();
  		cs.is_locked = true;
		// Clicking the buy-cards button calls GameOver with a non-null event. In puzzle mode that
		// opens the end_booster panel offering extra cards.
		cs.MouseClick += this.GameOver;
   		NGUITools.SetActive(buy_cards_btn_go, false);

   		// Puzzle levels open a tutorial or task panel first. Blitz levels unpause on their own
   		// after 1.5 seconds.
   		if (LevelModel.Instance.level.mode == "puzzle") {
   			Panels();
		}else{
			StartCoroutine(UnpauseIn2Secs());
		}

   		AppModel.Instance.DataUpdate += AppModelUpdated;
   		LevelModel.Instance.DataUpdate += LevelModelUpdated;
   		// Saved-card moves from the deck slot go into the same undo history as draws.
   		_deck_cs.Slot_cs.SaveCardMove += SaveCardMove;
		ib_controller = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>();
		ib_controller.IBAction += IBAdd;

		cs = buy_cards_btn_go.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_buy_cards"), string.Empty);

		hudGame = table_with_cards.GetComponent<TableWithCards>().hud_game.GetComponent<HUDGame>();

		// The level attempt stats are sent one second after setup has finished.
		yield return new WaitForSeconds(1f);
		AppModel.Instance.SendStats_level_attempts(LevelModel.Instance.level.number);
	}

	public void Panels() {
		StartCoroutine(PanelsIE());
	}
	IEnumerator PanelsIE() {
		// Waits 0.2 seconds, then shows the tutorial panel if the current level has an entry in
		// TUTORIALS, and the task panel otherwise.
		yield return new WaitForSeconds(0.2f);
		if (AppConfig.Instance.TUTORIALS.ContainsKey(LevelModel.Instance.current_level)) {
   			_pop_ups_controller_cs.ShowPanel("tutorial");
		}else{
   			_pop_ups_controller_cs.ShowPanel("task_panel");
   		}
	}

	public void ElfBooster() {
		// Puts the table into viewfinder mode. The next CheckMatch call then takes the eagle
		// branch.
		elf_booster = true;
		_table_with_cards_cs.ViewfindersMode(true);
	}

	/// <summary>
	/// Runs an incidental booster effect chosen by gea.type. Each effect is placed at the booster
	/// card that the controller currently holds.
	/// </summary>
	void IBAdd(GameEventArgs gea) {
		if (gea.type == AppConfig.BOOST_EXTRA_CARDS) {
			Card c = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			// The deck is given the booster card's position shifted up by half the screen height,
			// scaled by pixelSize.
			Vector3 localPos = c.transform.localPosition + new Vector3(0, Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0f);
			_deck_cs.IBAddRemoveCards(localPos, true);

			if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_add_cards_positive"));
			}

		}else if (gea.type == AppConfig.BOOST_GOBLIN) {
			Card c = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			// Uncovers as many cards as i_b_strength[0], so the level data must contain at least
			// one strength entry.
			_table_with_cards_cs.UncoverXCards(LevelModel.Instance.level.i_b_strength[0], c.transform.localPosition);

			if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_flip_cards_positive_02"));
			}

		}else if (gea.type == AppConfig.BOOST_TAKE_AWAY_CARDS) {
			Card c = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			Vector3 localPos = c.transform.localPosition + new Vector3(0, Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0f);
			_deck_cs.IBAddRemoveCards(localPos, false);

			if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_remove_cards_negative"));
			}

		}else if (gea.type == AppConfig.BOOST_ANTI_GOBLIN) {
			Card c = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			// Hides 2 cards unless the level data gives a second strength value, which then
			// replaces the default.
			int steps = 2;
			if (LevelModel.Instance.level.i_b_strength != null && LevelModel.Instance.level.i_b_strength.Length > 1) {
				steps = LevelModel.Instance.level.i_b_strength[1];
			}
			_table_with_cards_cs.HideXCards(steps, c.transform.localPosition);

			if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_flip_cards_negative_02"));
			}
		}
	}
	void ShowFriendHelper() {
		// Only levels listed in FRIEND_HELPER can show the helper. It is checked after every draw
		// and every match.
		if (AppConfig.Instance.FRIEND_HELPER.ContainsKey(LevelModel.Instance.current_level)) {
			FriendHelperVO f = AppConfig.Instance.FRIEND_HELPER[LevelModel.Instance.current_level];
			// Random.Range with int arguments excludes the upper bound, so ran is 0–99 and `ran <=
			// chance` holds for chance+1 values. A chance of 30 gives 31%.
			int ran = UnityEngine.Random.Range(0, 100);
			bool need_to_show = false;
			// Level 5 always shows the helper when exactly 24 cards remain in the deck, whatever
			// the random roll.
			if (LevelModel.Instance.current_level == 5 && _deck_cs.NumberOfRemainingCards() == 24) {
				need_to_show = true;
			}
			// The helper appears when the remaining count plus 5 equals card_threshold. For
			// example, a threshold of 15 triggers it when 10 cards remain.
			if (ferry_friend_go == null && ((_deck_cs.NumberOfRemainingCards() + 5 == f.card_threshold && ran <= f.chance) || need_to_show)) {
				ferry_friend_go = NGUITools.AddChild(this.gameObject, ferry_friend_helper_pf);
				Vector3 localPos = new Vector3(-280f, -600f, -15);
				ferry_friend_go.transform.localPosition = localPos;

				FerryFriendHelper ffh = ferry_friend_go.GetComponent<FerryFriendHelper>();
				ffh.deck = _deck_cs;
			}
		}
	}

	/// <summary>
	/// A "use" event records a deck move together with the current streak and asks the deck to
	/// record its own history. Any other type pops the last pair, or, if the history is empty,
	/// makes the deck draw the next card.
	/// </summary>
	void SaveCardMove(GameEventArgs gea) {
		if (gea.type == "use") {
			_moves_history.Add("deck");
			_streak_history.Add(_series_counter_cs.streak);
			_deck_cs.AddHistoryDeck();
		}else{
			if (_moves_history.Count > 0) {
				_moves_history.RemoveAt(_moves_history.Count - 1);
				_streak_history.RemoveAt(_streak_history.Count - 1);

			}else{
				_deck_cs.ForceNextCard();
			}
		}
		// With no free undos left, the button stays in buy mode after the history changes.
		if (_undo_moves < 1) {
			_undo_btn.BuyMode(true);
		}

		// An empty history means there is nothing to undo, so the button is locked and grayed and
		// _first_round starts again.
		if (_moves_history.Count < 1) {
			_first_round = true;
			_undo_btn.click_sender.is_locked = true;
			_undo_btn.GrayMe(true);
		}
		if (_highlight_matched) {
			// Highlights are recomputed against the deck's first open card value after every
			// saved-card change.
			_table_with_cards_cs.HighlightMatchingCards(_deck_cs.OpenCardsValues()[0]);
		}

		if (_highlight_deck) {
			bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());

			_deck_cs.TurnHighlight(!possible);			
		}

	}

   void AppModelUpdated(GameEventArgs gea) {
   		// An empty type carries the final result, which goes straight to FinPanel. Any other type
   		// is a booster bought mid-level: it is applied, with int_data as its amount when positive,
   		// and the level unpauses 1.5 seconds later.
   		if (gea.type == string.Empty) {
   			FinPanel(gea.game_succes);
   		}else{
   			List<string> selected_booster = new List<string>();
   			selected_booster.Add(gea.type);
   			if (gea.int_data > 0) {
   				AddBoosters(selected_booster, gea.int_data);
   			}else{
				AddBoosters(selected_booster);
   			}

   			StartCoroutine(UnpauseIn2Secs());
   		}
   }
   IEnumerator UnpauseIn2Secs() {
   		yield return new WaitForSeconds(1.5f);
		// Unpauses the level 1.5 seconds after being started.
		LevelModel.Instance.PauseLevel(false);
   }
   void LevelModelUpdated(GameEventArgs gea) {
   	// Pauses only when no pop-up is open, so the pop-ups handle their own pausing.
   	if ((gea.action == "game_paused") && (_pop_ups_controller_cs.ActivatedPopUps() < 1)) {
   		this.PauseGame();
   	}
   }

	void Handle_deck_csWildCardCollected(GameEventArgs event_data) {
		
		if (WildCollected != null) { 
			WildCollected(event_data.selected_card); 
		}
	}

	public void AddCardBoosters() {
		// Hands the selected boosters to the table so it can attach them to cards.
		_table_with_cards_cs.AddBoostersToCard(_selected_boosters);
	}
   	void AddBoosters(List<String> boosters, int param = 0) {
		StartCoroutine(AddBoostersIE(boosters, param));
   	}
	/// <summary>
	/// Waits 1.5 seconds, then sends a usage stat for each booster name and applies its effect.
	/// Names that match no branch only send the stat.
	/// </summary>
	IEnumerator AddBoostersIE(List<String> boosters, int param = 0) {
		yield return new WaitForSeconds(1.5f);
		for (int i = 0 ; i < boosters.Count; i++) {
			
			AppModel.Instance.SendStats_helper_use(boosters[i]);

			if (boosters[i] == AppConfig.BOOST_EXTRA_CARDS) {
				// Extra cards only send the stat here; this loop adds no cards for them.
				continue;
			}else if (boosters[i] == AppConfig.BOOST_SAVE_CARD) {
				_deck_cs.SaveCardMode();
			}else if (boosters[i] == AppConfig.BOOST_EXTRA_TIME) {
				// The extra-time booster adds 60 seconds to the level timer.
				_level_time_cs.AddTime(60, 60);
			}else if (boosters[i] == AppConfig.BOOST_HIGHLIGHT_DECK) {
				_highlight_deck = true;
			}else if (boosters[i] == AppConfig.BOOST_UNDO) {
				_undo_moves = 2;
			}else if (boosters[i] == AppConfig.BOOST_HIGHLIGHT_MATCHED) {
				_highlight_matched = true;
			}else if (boosters[i] == AppConfig.END_BOOST_EXTRA_CARDS) {
				AddCardsToDeck(AppConfig.END_EXTRA_CARDS_VALUE);
			}else if (boosters[i] == AppConfig.END_BOOST_EXTRA_TIME) {
				// The end-of-level time booster adds END_EXTRA_TIME_VALUE and resets task 2, the
				// timed task that TimeFinished marked as failed.
				_level_time_cs.AddTime(AppConfig.END_EXTRA_TIME_VALUE, 0);
				_task_info_cs.ResetTask(2);
			}else if (boosters[i] == AppConfig.Instance.FRIEND_BOOST_EXTRA_CARDS) {
				// The friend's extra cards use the amount passed in by AppModelUpdated from
				// int_data.
				AddCardsToDeck(param);
			}else if (boosters[i] == AppConfig.BOOST_UNLOCK_ALL_SLOTES) {
				// Opens two deck slots and disables the key cards on the table, since no slot is
				// left for them to unlock.
				_deck_cs.OpenSlot();
				_deck_cs.OpenSlot();
				_table_with_cards_cs.DisableKeyCards();
			}
		}
	}

	public void AddBoostersAfterTasks() {
		// Uses one extra-cards item from the local library entry, if the player has one, and adds
		// 5 cards to the deck.
		ItemVO item = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_CARDS];
		if (item.quantity > 0) {
			item.quantity--;
			AddCardsToDeck(5);
		}
	}
   	
	/// <summary>
	/// Blitz kill. Unlike KillCard it does no cobweb, streak, goal, cure, wood or
	/// incidental-booster handling. It uncovers the children, opens a slot for key cards and scores
	/// 1.5 × POINTS_UNIT.
	/// </summary>
	public void KillCardBlitz(Card c) {
		c.killed = true;

		for (int i = 0; i < c.childs_ids.Count; i++) {
			_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
		}

		if (c.Key) {		
			_deck_cs.OpenSlot();
		}

		//score up
		NGUITools.SetActive(c.gameObject, false);
		AddPointsEventArgs apea = new AddPointsEventArgs();
		apea.points_to_add = AppConfig.Instance.POINTS_UNIT;

		if (LevelModel.Instance.level.mode == "blitz") {
			apea.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
		}

		apea.selected_card = c;
		apea.points_type = "table";
		AddPoints(apea);
		// Clearing the last table card ends the level through TableFinished.
		_game_over = _table_with_cards_cs.CheckGameOver();
		if (_game_over) {
			TableFinished();
		}
	}
	
	/// <summary>
	/// Kill used by the wild, booster and eagle paths. totalKill lets a cobwebbed card die in the
	/// same call, and countForStreak raises the streak and records it in the streak history.
	/// </summary>
	public void KillCard(Card c, bool totalKill = false, bool countForStreak = false) {
		// A cobwebbed card first loses its cobweb. Without totalKill that is the whole effect, and
		// the card stays on the table.
		if (c.Cobweb()) {
			c.CureCobweb();
			_table_with_cards_cs.Active_cobweb_cards_quantity--;
			hudGame.CheckCureBoostersActual();
			if (!totalKill) {
				return;
			}
		}
		c.killed = true;
        // Only the streak history is pushed here, not a move tag. The streak is raised before
        // scoring, so these points use the new streak in AddPoints.
        if (countForStreak) {
		    _cards_in_a_row++;
		    _series_counter_cs.UpdateS(_cards_in_a_row);
            if (_streak_history != null) _streak_history.Add(_series_counter_cs.streak);
        }
        // A goal card lowers the goal count that LevelSummary and CheckRealization check at the
        // end.
        if (c.Goal()) {
			LevelModel.Instance.active_goal_cards--;
           	if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goldcard"));
			}
        }

		// Uncovers each card that this one was covering, by id.
		for (int i = 0; i < c.childs_ids.Count; i++) {
			_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
		}

		// Each cure flag on the card triggers its table-wide or local cure once, and is then
		// cleared so it cannot fire again.
		if (c.Wax_cure()) {
			_table_with_cards_cs.CureWax();
			c.TurnWaxCure(false);
		}
		if (c.Infected_cure()) {
			_table_with_cards_cs.CureInfected(c);
			c.TurnInfectedCure(false);
		}
		if (c.Sand_cure()) {
			_table_with_cards_cs.CureSand(c);
			c.TurnSandCure(false);
		}
		if (c.Ice_cure()) {
			_table_with_cards_cs.CureIce(c);
			c.TurnIceCure(false);
		}
		// While the wood is uncured, the killed card's id is removed from the wood card list. The
		// loop stops at the first match.
		if (LevelModel.Instance.wood_cured == false && _table_with_cards_cs._tcc_cs.wood_cards.Count > 0) {
			int to_be_deleted = -1;
			for (int i = 0; i < _table_with_cards_cs._tcc_cs.wood_cards.Count; i++) {
				if (c.id == _table_with_cards_cs._tcc_cs.wood_cards[i]) {
					to_be_deleted = i;
					break;
				}
			}
			if (to_be_deleted > -1) {
				_table_with_cards_cs._tcc_cs.wood_cards.RemoveAt(to_be_deleted);
			}
		}

		//score up
		AddPointsEventArgs apea = new AddPointsEventArgs();
		apea.points_to_add = AppConfig.Instance.POINTS_UNIT;
		apea.selected_card = c;
		apea.points_type = "table";
		AddPoints(apea);
		// CheckGameOver runs after scoring, so the final card's points are counted before
		// TableFinished computes the summary.
		_game_over = _table_with_cards_cs.CheckGameOver();
		if (_game_over) {
			TableFinished();
		}
		hudGame.CheckCureBoostersActual();

		//incidental booster
		if (c._ib_mode) {
			_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().ExecuteBonus();
		}
		_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().IncreaseCounter();

		//KEY CARD
		if (c.Key) {		
			_deck_cs.OpenSlot();
		}
	}

	public void WildCardUsed(Card c) {
		// Lets the deck play the wild card, then removes the entry with the same face from the
		// collected list.
		_deck_cs.NextCardWild(c);

		for (int i = 0; i < _collected_wild_cards.Count; i++) {
			if (_collected_wild_cards[i] == c.getFace()) {
				_collected_wild_cards.RemoveAt(i);
			}
		}
	}

	public void HighlightMatchedCards() {
		// Highlights the table cards that match the deck's first open value, when that booster is
		// active.
		if (_highlight_matched) {
			_table_with_cards_cs.HighlightMatchingCards(_deck_cs.OpenCardsValues()[0]);
		}
	}
	void AddCardsToDeck(int quantity) {
		// Generates random faces and colours for the new cards. The deck counter is shown again
		// and the buy button hidden, since the deck is no longer empty.
		string[] faces = cardOperations.generateRandomFaces(quantity);
		int[] colors = cardOperations.generateRandomColors(quantity);
		_deck_cs.ExtraCards(faces, colors);
		NGUITools.SetActive(_deck_cs.deck_counter_go, true);
		NGUITools.SetActive(buy_cards_btn_go, false);
	}
	void PauseGame() {
		// Reacts to the pause state that LevelModel has just changed. When paused, it stops the
		// timer and the incidental booster controller.
		if (LevelModel.Instance.is_paused) {
			_level_time_cs.Pause();
			_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().Pause = true;
		}else{
			// With a pop-up open the game stays frozen even though the model is unpaused.
			if (_pop_ups_controller_cs.ActivatedPopUps() > 0) {return;}

			if (_table_with_cards_cs.Start_animation_finished) {
				_level_time_cs.Resume();
				_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().Pause = false;
			}

			// With an empty deck, the work below (counter, highlights, deal and tutorials) is
			// skipped.
			if (_deck_cs.NumberOfRemainingCards() < 1) { return; }

			if (_table_with_cards_cs.Start_animation_finished) {
				NGUITools.SetActive(_deck_cs.deck_counter_go, true);
				NGUITools.SetActive(buy_cards_btn_go, false);
				if (_highlight_deck) {
					bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
					_deck_cs.TurnHighlight(!possible);
				}
			}else{
				// The first unpause, before the deal animation has run, starts the deal and shows
				// the task icons.
				StartCoroutine(_table_with_cards_cs.ShowCardsAnimation());
				_task_info_cs.ShowIcons();
			}

			// The opening hints appear only after the deal is done and before the first undoable
			// move.
			if (_first_round && _table_with_cards_cs.Start_animation_finished) {
				Tut_2_6();
			}

			if (_table_with_cards_cs.Start_animation_finished) {
				// One-time level hints for levels 41, 3, 11 and 57, each shown once through its
				// _tut_counter entry. Only the first matching branch runs per call.
				if (_first_round && LevelModel.Instance.current_level == 41 && _tut_counter[41] < 1) {
					_tut_counter[41]++;
					GameObject go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
					_tutorials_views.Add(go);
					TutorialView tv = go.GetComponent<TutorialView>();
					string message = TextUtil.Instance.GetText("arrow_tut_16");
					tv.DressMe(message, 15, task_info.GetComponent<TaskInfo>().task_time, level_time);
				}else if (LevelModel.Instance.current_level == 3 && !LevelModel.Instance.is_paused && _tut_counter[3] < 1) {
					_tut_counter[3]++;
					GameObject go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
					_tutorials_views.Add(go);
					TutorialView tv = go.GetComponent<TutorialView>();
					string message = TextUtil.Instance.GetText("arrow_tut_3");
					tv.DressMe(message, 3, table_with_cards, null);
				}else if (_first_round && LevelModel.Instance.current_level == 11 && _tut_counter[11] < 1) {
					_tut_counter[11]++;
					GameObject go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
					_tutorials_views.Add(go);
					TutorialView tv = go.GetComponent<TutorialView>();
					string message = TextUtil.Instance.GetText("arrow_tut_15");
					tv.DressMe(message, 11, task_info.GetComponent<TaskInfo>().task_cards_table, null);
				}else if (_first_round && LevelModel.Instance.current_level == 57 && _tut_counter[57] < 1) {
					_tut_counter[57]++;
					GameObject go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
					_tutorials_views.Add(go);
					TutorialView tv = go.GetComponent<TutorialView>();
					string message = TextUtil.Instance.GetText("arrow_tut_17");
					tv.DressMe(message, 16, task_info.GetComponent<TaskInfo>().task_streak, null);
				}
			}
		}
	}

	void Tut_17() {

	}

	public void Tut_Blitz() {
		// Runs only on level 11 and shows at most one hint per call, in a fixed order: a matching
		// table card, then the deck, then a key card, then the timer. Each hint is shown once.
		if (LevelModel.Instance.current_level != 11) return;

		GameObject go;
		TutorialView tv;
		string message;

        TableCardsContainer tableCardsContainer = null;

		//player can make matched move
		if (blitzTutorialCounter.ContainsKey("matched_card") == false) {
			// Cards that match the deck's first open value. The first one gets the hint arrow.
			List<Card> match_cards = _table_with_cards_cs.MatchingCards(_deck_cs.OpenCardsValues()[0]);
			if (match_cards.Count > 0) {
				RemoveAllTutorialViews();
				go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_10_A");
				tv.DressMe(message, 22, match_cards[0].gameObject);
				blitzTutorialCounter["matched_card"] = true;
				return;
			}
		}

		//player cant make matched or joker move by drawing a card from deck
		if (blitzTutorialCounter.ContainsKey("deck") == false) {
			// When no open deck card can be played on the table, the hint points at the deck to
			// draw.
			bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			if (move_possibility == false) {
				RemoveAllTutorialViews();
				go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_10_B");
				tv.DressMe(message, 23, deck);
				blitzTutorialCounter["deck"] = true;
				return;
			}
		}
        
  		//tutorial for key card
        if (blitzTutorialCounter.ContainsKey("key_card") == false) {
			
			// Existing hints are cleared even when no visible key card is found; the key hint then
			// waits for a later call.
			RemoveAllTutorialViews();
            tableCardsContainer = _table_with_cards_cs.table_cards_container.GetComponent<TableCardsContainer>();
			List<Card> candidates = tableCardsContainer.VisibleCards();
			Card key = null;
			for (int i = 0; i < candidates.Count; i++) {
				if (candidates[i].IsKeyMode()) {
					key = candidates[i];
					break;
				}
			}
			if (key != null) {
				go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_10_D");
				tv.DressMe(message, 21, key.gameObject);
				blitzTutorialCounter["key_card"] = true;
				return;
			}
        }

        //arrow on a time counter
        if (blitzTutorialCounter.ContainsKey("time_counter") == false) {
            RemoveAllTutorialViews();
            tableCardsContainer = _table_with_cards_cs.table_cards_container.GetComponent<TableCardsContainer>();
            go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
            _tutorials_views.Add(go);
            tv = go.GetComponent<TutorialView>();
            message = TextUtil.Instance.GetText("arrow_tut_10_E");
            tv.DressMe(message, 24, level_time);
            blitzTutorialCounter["time_counter"] = true;
            return;
        }

	}

	void Tut_13_14() {
		// Acts only when the controller's booster card has changed since the last call, so each
		// new booster card gets its two hints once. A null card only updates the cached value.
		if (_ib_card != _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card) {

			_ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			if (_ib_card != null) {
				GameObject go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(go);
				TutorialView tv = go.GetComponent<TutorialView>();
				string message = TextUtil.Instance.GetText("arrow_tut_13");
				tv.DressMe(message, 13, table_with_cards, _ib_card.gameObject);

				go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_14");
				tv.DressMe(message, 14, table_with_cards, _ib_card.gameObject);
			}
		}
	}
	public void Tut_2_6() {
   		// Does nothing until the deck has an open card, because the value lookup below needs one.
   		if (_deck_cs._selected_card_id < 0) {return;}
   		List<Card> cards = _table_with_cards_cs.MatchingCards(_deck_cs.OpenCardsValues()[0]);
		GameObject go;
		TutorialView tv;
		string message;

		// Level 1 either points at a matching table card or, when there is none, at the deck.
		if (LevelModel.Instance.current_level == 1) {
			if (cards.Count > 0) {
				go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_1");
				tv.DressMe(message, 1, table_with_cards, cards[0].gameObject);
			}else{
				go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_2");
				tv.DressMe(message, 2, deck);
			}

		}else if (LevelModel.Instance.current_level < 4) { //2nd or 3rd level
			if (cards.Count > 0) {
				go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = string.Empty;
				tv.DressMe(message, 18, table_with_cards, cards[0].gameObject);
			}else{
				go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
				_tutorials_views.Add(go);
				tv = go.GetComponent<TutorialView>();
				message = TextUtil.Instance.GetText("arrow_tut_2");
				tv.DressMe(message, 2, deck);
			}
		}else if (LevelModel.Instance.current_level < 6 && _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues()) == false) {
			go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
			_tutorials_views.Add(go);
			tv = go.GetComponent<TutorialView>();
			message = string.Empty;
			tv.DressMe(message, 19, deck);
		}
		//joker tutorial
		if (LevelModel.Instance.current_level == 5 && _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues()) == false && _tut_counter[6] < 1) {

			_tut_counter[6]++;
			go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
			_tutorials_views.Add(go);
			tv = go.GetComponent<TutorialView>();
			message = TextUtil.Instance.GetText("arrow_tut_6");
			tv.DressMe(message, 6, deck, _deck_cs.joker_container);
		}
	}

	public void RemoveAllTutorialViews() {
		// Destroy takes effect at the end of the frame. Replacing the list right away keeps later
		// calls from touching the destroyed views.
		for (int i = 0; i < _tutorials_views.Count; i++) {
			Destroy(_tutorials_views[i]);
		}
		_tutorials_views = new List<GameObject>();
	}

	void StreakTaskCompleted(){
		// Task 4 counts as done only once the series counter is in bonus mode.
		bool maxed = _series_counter_cs.bonus_mode;
		if (maxed) {
			_task_info_cs.TaskCompleted(4);
		}
	}

	void TaskTimeCompleted() {

	}

   void NextCard(NextCardEventArgs ev_data) {
   		// Handles each new open deck card. With reset_series it pushes a "deck" undo entry with
   		// the current streak and resets the run to 0.
   		RemoveAllTutorialViews();
   		if (ev_data.reset_series) {
	   		if (_moves_history != null) {_moves_history.Add("deck");}
	   		if (_undo_btn != null) _undo_btn.GrayMe(false);
	   		if (_streak_history != null) _streak_history.Add(_series_counter_cs.streak);
			_cards_in_a_row = 0;
			LevelModel.Instance.streak = _cards_in_a_row;
			_series_counter_cs.UpdateS(_cards_in_a_row);
   		}

		if (_highlight_matched) {
			_table_with_cards_cs.HighlightMatchingCards(ev_data.card_value);
		}
   		// The first undoable draw in puzzle mode unlocks the undo button, in buy mode when no free
   		// undos remain.
   		if (_undo_booster && ev_data.reset_series) {
   			if (_first_round) {
   				ClickSender cs = undo_btn_go.GetComponent<ClickSender>();
   				cs.is_locked = false;
	   			_undo_btn.BuyMode(false);
	   			if (_undo_moves < 1) {
	   				_undo_btn.BuyMode(true);
	   			}
	   			_undo_btn.GrayMe(false);
   			}

   			// Flags a missed move when the card just replaced could still have been played. The
   			// undo button blinks and a sound plays.
   			if (ev_data.check_missed_move) {
   				bool missed_move = _table_with_cards_cs.CheckMissedMove(ev_data.prev_card_value);
	   			if (missed_move) {
	   				_undo_btn.Blink();
	   				if (_pop_ups_controller_cs.Audio_Source != null) {
	   					_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("missed-move"));
	   				}
	   			}
   			}
   		}
		// Blitz checks every open deck value for possible moves. Puzzle checks only the new card's
		// value.
		if (LevelModel.Instance.level.mode == "blitz") {
			Tut_Blitz();
			if (_highlight_deck) {
				bool possible = _table_with_cards_cs.CheckMovePossibility(ev_data.cards_values);
				_deck_cs.TurnHighlight(!possible);
			}

		}else if (_highlight_deck) {
			List<string> cards_values = new List<string>();
			cards_values.Add(ev_data.card_value);
			bool possible = _table_with_cards_cs.CheckMovePossibility(cards_values);

			_deck_cs.TurnHighlight(!possible);
		}

		// Adds a wood piece while fewer than quantity_of_wood_pieces are on the table. It retags
		// the "deck" entry pushed above under the same reset_series condition as "deck wood", so
		// undoing that draw removes the piece.
		if (ev_data.reset_series) {
			if (LevelModel.Instance.wood_cured == false && LevelModel.Instance.actual_wood_pieces < LevelModel.Instance.level.quantity_of_wood_pieces) {
				_moves_history[_moves_history.Count-1] = "deck wood";
				LevelModel.Instance.actual_wood_pieces++;
				_table_with_cards_cs.AddWood();
			}
		}

		Tut_2_6();
		// Level 4 shows its slot hint whenever an ace is drawn.
		if (ev_data.card_value == "A" && LevelModel.Instance.current_level == 4) {
			GameObject go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
			_tutorials_views.Add(go);
			TutorialView tv = go.GetComponent<TutorialView>();
			string message = TextUtil.Instance.GetText("arrow_tut_5");
			tv.DressMe(message, 5, deck, _deck_cs.slot_1.gameObject);
		}
		ShowFriendHelper();
   }

   /// <summary>
   /// A deck card returned to the slot or taken back out. "remove" pops the last history pair and
   /// may relock the undo button; any other value records a deck move.
   /// </summary>
   void OpenCardReplaced(NextCardEventArgs ev_data) {
   		RemoveAllTutorialViews();
	   	if (ev_data.add_remove == "remove") {
		   	// Only this pop is guarded; the two lists are expected to grow and shrink together.
		   	if (_moves_history.Count > 0) {
			   	_moves_history.RemoveAt(_moves_history.Count - 1);
			   	_streak_history.RemoveAt(_streak_history.Count - 1);
		   	}
		   	if (_undo_moves < 1) {
			   	_undo_btn.BuyMode(true);
		   	}

		   	if (_moves_history.Count < 1) {
			   	_first_round = true;
		   		_undo_btn.click_sender.is_locked = true;
			   	_undo_btn.GrayMe(true);
		   	}
	   	}else{
		   	if (_moves_history != null) {_moves_history.Add("deck");}
		   	if (_undo_btn != null) _undo_btn.GrayMe(false);
		   	_streak_history.Add(_series_counter_cs.streak);
	   	}
		if (_highlight_matched) {
			_table_with_cards_cs.HighlightMatchingCards(ev_data.card_value);
		}

		if (_highlight_deck) {
			bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			
			_deck_cs.TurnHighlight(!possible);			
		}
		
		Tut_2_6();
   }

	// blitz: a front card matching an open slot goes onto that slot
	void CheckMatchBlitz(Card c) {
		RemoveAllTutorialViews();
		// 0 means the card matches no open slot. Otherwise it is the id of the slot that receives
		// it.
		int slot_id = _deck_cs.CheckComparedCards(c);
		if (slot_id == 0) { c.ShakeMe(); return; }
		// Every blitz match raises the streak. Wrong picks only shake the card and leave the
		// streak as it is.
		_series_counter_cs.UpdateS(++_cards_in_a_row);
		// Start point of the card's flight to the slot: 75 × dialogsMulty to the left, and up by
		// half the screen height (times pixelSize) minus 55 × dialogsMulty, where 55 is 100 − 45.
		Vector3 start = c.transform.localPosition - new Vector3(75 * AppConfig.Instance.dialogsMulty, -Screen.height * 0.5f * AppConfig.Instance.pixelSize + (100 - 45) * AppConfig.Instance.dialogsMulty, 0);
		// The moving card is drawn 100 above the table's highest depth, so it passes over the
		// other cards.
		_deck_cs.AddAndMoveCardToSlot(c, start, slot_id, _table_with_cards_cs.max_depth + 100);
		KillCardBlitz(c);
		CheckTimeLine();
	}

	public void CheckTimeLine() {
		// Adds level.time_bonus seconds whenever the table reports that a time line has been
		// reached.
		if (_table_with_cards_cs.CheckTimeLine()) {
			_level_time_cs.AddTime(LevelModel.Instance.level.time_bonus, 0);
		}
	}
	public void CheckHightLights() {
		if (_highlight_matched) {
			string card_value = _deck_cs.OpenCardsValues()[0];
			_table_with_cards_cs.HighlightMatchingCards(card_value);
		}

		// Move possibility is computed even when the deck highlight is off, but it is only used
		// when that booster is on.
		bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());

		if (_highlight_deck) {
			_deck_cs.TurnHighlight(!possible);
		}

	}

	void CheckMatch(Card c) {
		RemoveAllTutorialViews();
		// Computed before branching, but only the normal-card branch uses it.
		int checked_result = _deck_cs.CheckComparedCards(c);
        // Reset on every pick. The kill below may set it again through CheckGameOver.
        _game_over = false;
		
		// A wild card is collected whether or not it matches: it is recorded as "wild_card" with
		// the current streak, moved off-screen, hidden and killed.
		if (c.Wild()) {
			if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wildcard"));
			}
			int anim_depth = _table_with_cards_cs.max_depth + 100;
			_undo_btn.GrayMe(false);
			_moves_history.Add("wild_card");
			_streak_history.Add(_series_counter_cs.streak);
			_collected_wild_cards.Add(c.getFace());
			// Puts the card at the lower right of the screen before it is announced and hidden.
			Vector3 new_position = new Vector3(Screen.width * 0.4f, -Screen.height / 2f, 0);
			c.transform.localPosition = new_position;
			if (WildCollected != null) { 
				WildCollected(c); 
			}
            NGUITools.SetActive(c.gameObject, false);
			c.SetDepth(c.prev_min_depth);
			// A default KillCard: a cobweb would only be cured, and the streak is not raised.
			KillCard(c);

			Tut_2_6();
			ShowFriendHelper();
		}else if (elf_booster) {
			_table_with_cards_cs.ViewfindersMode(false);
			c.ViewfinderMode(true, false);
			OnDemandBooster odb = hudGame.elf.GetComponent<OnDemandBooster>();
			odb.ShowAction();
			elf_booster = false;
			_elf_card = c;
			if (_pop_ups_controller_cs.Audio_Source != null) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("eagle-landing"));
			}

			GameObject elf_anim_go = NGUITools.AddChild(c.transform.gameObject, elf_anim_pf);
			
			Vector3 new_position = new Vector3(0f, 0f, 0f);

			// Landing point relative to the card: 150 × dialogsMulty to the left and
			// (card_height/2 + 200) × dialogsMulty above it. The start point is 10 more to the
			// left and 0.75 of the screen height higher.
			new_position.x -= 150 * AppConfig.Instance.dialogsMulty;
			new_position.y += (AppConfig.Instance.card_height * 0.5f + 200) * AppConfig.Instance.dialogsMulty;
			new_position.z = -2;

			Vector3 first_pos = (new_position + new Vector3(-10 * AppConfig.Instance.dialogsMulty, Screen.height * 0.75f * AppConfig.Instance.pixelSize, -2f));
			
			elf_anim_go.transform.localPosition = first_pos;

			// The eagle flies down for 2 seconds. onEagleLanding then starts the snatch.
			TweenPosition.Begin(elf_anim_go, 2, new_position).onFinished += onEagleLanding;
		}else if (string.IsNullOrEmpty(c.booster) == false && c.booster != AppConfig.BOOST_EXTRA_JOKER) {
            NGUITools.SetActive(c.gameObject, false);
            c.SetDepth(c.prev_min_depth);
			KillCard(c, true, true);
			hudGame.BoosterActionCore(c.booster);
		}else{//normal card selected
			// Non-zero means the card matches an open deck card.
			if (checked_result != 0) {//correct select
				// The first correct puzzle match unlocks undo and ends _first_round.
				if (_first_round && LevelModel.Instance.level.mode == "puzzle") {
					_undo_btn.click_sender.is_locked = false;
					_undo_btn.BuyMode(false);
					if (_undo_moves < 1) {
						_undo_btn.BuyMode(true);
					}
					_undo_btn.GrayMe(false);
					_first_round = false;
				}
				 // The streak is pushed before the move tag and before the streak changes, so
				 // UndoCore returns to the streak from before this match.
				 _streak_history.Add(_series_counter_cs.streak);
				// Cobweb cards are listed too, so a "table double" undo can restore the cobweb on
				// this exact card.
				_cards_killed.Add(c);
				// The first match on a cobwebbed card only removes the cobweb. The deck advances
				// through NextCardDouble and the card stays on the table.
				if (c.Cobweb()) {
					c.CureCobweb();
					_table_with_cards_cs.Active_cobweb_cards_quantity--;
					_deck_cs.NextCardDouble();
					_moves_history.Add("table double");
					_undo_btn.GrayMe(false);
				}else{
					c.killed = true;
					if (_moves_history != null) {_moves_history.Add("table killed");}
					if (_deck_cs != null) {_deck_cs.Moves_history.Add("table");}
					if (_undo_btn != null) _undo_btn.GrayMe(false);
					_cards_in_a_row++;
					
					if (_pop_ups_controller_cs.Audio_Source != null) {
						// The sound index follows the streak but is capped at 8: a run of 12 plays
						// "match8".
						int idx = _cards_in_a_row > 8 ? 8 : _cards_in_a_row;
						_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match" + idx));
					}
					if (c.Goal()) {
						if (_pop_ups_controller_cs.Audio_Source != null) {
							_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goldcard"));
						}
			          	LevelModel.Instance.active_goal_cards--;
			        }

					for (int i = 0; i < c.childs_ids.Count; i++) {
						_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
					}

					if (c.Wax_cure()) {
						_table_with_cards_cs.CureWax();
						c.TurnWaxCure(false);
					}
					if (c.Infected_cure()) {
						_table_with_cards_cs.CureInfected(c);
						c.TurnInfectedCure(false);
						_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("infected-cure"));
					}
					if (c.Sand_cure()) {
						hudGame.BoosterActionCore(AppConfig.BOOST_CURE_ALL_SAND);
						c.TurnSandCure(false);
					}
					if (c.Ice_cure()) {
						_table_with_cards_cs.CureIce(c);
						c.TurnIceCure(false);
					}
					// While wood pieces are on the table, each match removes one and retags the
					// move as "table wood" so undo can put the piece back.
					if (LevelModel.Instance.actual_wood_pieces > 0) {
						_moves_history[_moves_history.Count-1] = "table wood";
						_table_with_cards_cs.CureWood();
						LevelModel.Instance.actual_wood_pieces--;
					}

					//score up
					AddPointsEventArgs apea = new AddPointsEventArgs();
					apea.points_to_add = AppConfig.Instance.POINTS_UNIT;

					apea.selected_card = c;
					apea.points_type = "table";
					AddPoints(apea);
					c.CardMatchAnim();
					// Same flight offset as in CheckMatchBlitz, from the card to the slot.
					Vector3 new_position = c.transform.localPosition - new Vector3(75 * AppConfig.Instance.dialogsMulty, -Screen.height * 0.5f * AppConfig.Instance.pixelSize + (100 - 45) * AppConfig.Instance.dialogsMulty, 0);
					
					int anim_depth = _table_with_cards_cs.max_depth + 100;
					_deck_cs.AddAndMoveCardToSlot(c, new_position, anim_depth);

					//KEY CARD
					if (c.Key) {		
						_deck_cs.OpenSlot();
					}
					// An extra-joker card gives the deck a joker after its normal match.
					if (c.booster == AppConfig.BOOST_EXTRA_JOKER) { _deck_cs.ExtraJoker(); }
					NGUITools.SetActive(c.gameObject, false);

					// Clearing the last card ends the level through TableFinished.
					if (_game_over == false) {
						_game_over = _table_with_cards_cs.CheckGameOver();
					}
					if (_game_over) {
						TableFinished();
					}

					//incidental booster
					if (c._ib_mode) {
						_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().ExecuteBonus();
					}
					_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().IncreaseCounter();
					// The booster-card tutorial runs only while the level continues. After game
					// over the tutorials are cleared instead.
					if (!_game_over) {
						Tut_13_14();
					}else{
						RemoveAllTutorialViews();
					}
				}
				ShowFriendHelper();

				// The matched card's id is removed from the wood card list while the wood is
				// uncured, the same as in KillCard.
				if (LevelModel.Instance.wood_cured == false && _table_with_cards_cs._tcc_cs.wood_cards.Count > 0) {
					int to_be_deleted = -1;
					for (int i = 0; i < _table_with_cards_cs._tcc_cs.wood_cards.Count; i++) {
						if (c.id == _table_with_cards_cs._tcc_cs.wood_cards[i]) {
							to_be_deleted = i;
							break;
						}
					}
					if (to_be_deleted > -1) {
						_table_with_cards_cs._tcc_cs.wood_cards.RemoveAt(to_be_deleted);
					}
				}

				hudGame.CheckCureBoostersActual();
			}else{ 
				//wrong select shake
				c.ShakeMe();
				// A wrong pick on the incidental booster card also shakes the booster controller.
				if (ib_controller != null && ib_controller.I_b_card == c) {
					ib_controller.ShakeMe();
				}
				if (_pop_ups_controller_cs.Audio_Source != null) {
					_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("click-wrong-card"));
				}
			}
			// Refreshes the series display for both correct and wrong picks.
			_series_counter_cs.UpdateS(_cards_in_a_row);

			Tut_2_6();
	        // The level 1 hint pointing at the task goal shows once, after the first normal pick.
	        // It is kept in taskClickTutorial.
	        if (LevelModel.Instance.current_level == 1 && _tut_counter[4] < 1) {
		        _tut_counter[4]++;
				GameObject go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
				_tutorials_views.Add(go);
				taskClickTutorial = go;
				TutorialView tv = go.GetComponent<TutorialView>();
				string message = TextUtil.Instance.GetText("arrow_tut_4");
				tv.DressMe(message, 4, task_info.GetComponent<TaskInfo>().task_goal);
	        }
		}

		if (_highlight_matched && !_game_over) {
			string card_value = _deck_cs.OpenCardsValues()[0];
			_table_with_cards_cs.HighlightMatchingCards(card_value);
		}

		// Computed once and reused by the deck highlight and by the end-of-deck check.
		bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());

		if (_highlight_deck && !_game_over) {
			_deck_cs.TurnHighlight(!possible);			
		}

		// The end-of-deck check runs at the end of the frame, after the deck has updated from this
		// pick.
		StartCoroutine(CheckDeckFinished(possible));
	}

	void onEagleLanding(UITweener tween) {
		// Unsubscribes itself, stops the landing tween and, if an eagle target exists, flies that
		// card up and to the right for 1 second.
		if (tween != null) {
			tween.onFinished -= onEagleLanding;
			tween.enabled = false;

			if (_elf_card) {
				if (_pop_ups_controller_cs.Audio_Source != null) {
					_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("eagle-snatch"));
				}

				Vector3 new_position = _elf_card.gameObject.transform.localPosition + new Vector3(350 * AppConfig.Instance.dialogsMulty, Screen.height * 0.75f * AppConfig.Instance.pixelSize, -2f);
				TweenPosition.Begin(_elf_card.gameObject, 1, new_position).onFinished += onEagleSnatch;
			}
		}
	}
	void onEagleSnatch(UITweener tween) {
		if (tween != null) {
			tween.onFinished -= onEagleSnatch;
			NGUITools.SetActive(tween.gameObject, false);
			// Destroy runs at the end of the frame, so the `_elf_card` check below still finds the
			// card and KillCard can process it.
			Destroy(tween.gameObject);
			// Boosters are allowed again once the eagle has finished.
			hudGame.boostersIsAllowed = true;

			if (_elf_card) {
				KillCard(_elf_card, true, true);
				_elf_card = null;
			}
		}
	}

	IEnumerator CheckDeckFinished(bool move_possibility) {
		yield return new WaitForEndOfFrame();

		// Ends the deck only when no move is possible, the game is not over and the player cannot
		// afford the BOOST_WIZARD item.
		if (_deck_cs.NumberOfRemainingCards() < 0 && move_possibility == false && _game_over == false && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].price){
			DeckFinished();
		}
	}

	void WildCardMoved(UITweener tween) {
		if (tween != null && WildCollected != null) {
			WildCollected(tween.gameObject.GetComponent<Card>()); 
		} 
		if (tween != null) {
			tween.onFinished -= WildCardMoved;
			NGUITools.SetActive(tween.gameObject, false);
			Card cur_card = tween.gameObject.GetComponent<Card>();
			cur_card.SetDepth(cur_card.prev_min_depth);
		}
	}

	void AllTasksCompleted() {
		//level has been beaten
		if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[0]) {
			GameOver();
		}
	}
	
	void TimeFinished() {
		int score = 0;
		// Marks timed task 2 as failed, even when the level is paused.
		_task_info_cs.TaskFailed(2);

		if (!LevelModel.Instance.is_paused) {
			// time_finished makes CheckRealization fail task 2.
			LevelModel.Instance.time_finished = true;
			score = LevelSummary();
			bool succes = CheckRealization();
			
			// On success the score shown becomes the summary total. The end_booster panel then
			// offers extra time with this result.
			if (succes) {
				LevelModel.Instance.score = score;
				points.SetPoints(LevelModel.Instance.score.ToString());
			}

			LevelModel.Instance.PauseLevel(true);
			GameEventArgs gea = new GameEventArgs();
			gea.panel_id = "end_booster";
			gea.type = AppConfig.END_BOOST_EXTRA_TIME;
			gea.resume = false;
			gea.game_succes = succes;
			_pop_ups_controller_cs.ShowPanel(gea);
			RemoveAllTutorialViews();
		}
	}
	void GameOver(ClickSenderEvent cse = null) {
		// Works only when the level is not paused. The pause set inside means a second call does
		// nothing.
		_game_over = true;
		if (!LevelModel.Instance.is_paused) {
			LevelModel.Instance.PauseLevel(true);

			LevelModel.Instance.time_finished = false;

			if (ib_controller != null) { NGUITools.SetActive(ib_controller.gameObject, false); }

			int score = LevelSummary();
			bool succes = CheckRealization();

            if (ferry_friend_go != null) { NGUITools.SetActive(ferry_friend_go, false); }

			// _selected_card_id is the index of the top deck card, so adding 1 gives the count: −1
			// means the deck is empty and stores 0.
			LevelModel.Instance.cardsLeftInDeck = _deck_cs._selected_card_id+1;

			if (LevelModel.Instance.level.mode == "puzzle") {
				// No event means all tasks are done, so the finishing animation runs. An event
				// means the buy-cards button was clicked, so the extra-cards panel is shown.
				if (cse == null) {
					colliderBlocker.enabled = true;
					colliderBlocker.size = new Vector3(Screen.width, Screen.height*2f, 2);
					StartCoroutine(FinTableAnimation());				
				}else{
					GameEventArgs gea = new GameEventArgs();
					gea.panel_id = "end_booster";
					gea.type = AppConfig.END_BOOST_EXTRA_CARDS;
					gea.resume = false;
					gea.game_succes = succes;
					_pop_ups_controller_cs.ShowPanel(gea);			
				}
				RemoveAllTutorialViews();
			}else{
				// Blitz blocks input with a collider covering the whole screen and goes straight
				// to FinPanel.
				colliderBlocker.enabled = true;
				colliderBlocker.size = new Vector3(Screen.width, Screen.height*2f, 2);

				if (LevelModel.Instance.level.mode == "puzzle" && succes) {
					StartCoroutine(FinTableAnimation());
				}else{
					FinPanel(succes);
				}
			}
		}
	}

	void TableFinished() {
	    
		if (!LevelModel.Instance.is_paused) {
			if (LevelModel.Instance.level.mode == "puzzle") {
				ClickSender cs = buy_cards_btn_go.GetComponent<ClickSender>();
				cs.is_locked = false;
				NGUITools.SetActive(buy_cards_btn_go, true);
			}
			if (ib_controller != null) {NGUITools.SetActive(ib_controller.gameObject, false);}
			LevelModel.Instance.PauseLevel(true);

			// Clears any time-out flag before scoring, so a cleared table does not fail the timed
			// task.
			LevelModel.Instance.time_finished = false;//in case of cheat
			// Unsubscribes the timer, so time running out after the table is cleared cannot also
			// trigger TimeFinished.
			_level_time_cs.TimeFinishedEv -= TimeFinished;
			_level_time_cs.TaskTimeCompletedEv -= TaskTimeCompleted;


            int summary = LevelSummary();
			// In blitz mode the stored and shown score include the perfect-game bonus from
			// LevelSummary.
			if (LevelModel.Instance.level.mode == "blitz") { LevelModel.Instance.score = summary; points.SetPoints(summary.ToString()); } // the perfect game bonus
			bool succes = CheckRealization();
            if (ferry_friend_go != null) { NGUITools.Destroy(ferry_friend_go); }

			// A successful puzzle goes through FinTableAnimation, which calls FinPanel(true)
			// itself.
			if (LevelModel.Instance.level.mode == "puzzle" && succes) {
				StartCoroutine(FinTableAnimation());
			}else{
				FinPanel(succes);
			}
		}
	}

	void DeckFinished() {
		// In puzzle mode the end_booster panel appears only when no move is possible and no joker
		// is left.
		if (LevelModel.Instance.level.mode == "puzzle") {
			bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			
			if (possible == false && _deck_cs.AvailableJokers() < 1) {

				RemoveAllTutorialViews();
				// LevelSummary and CheckRealization are run for their LevelModel updates; the
				// panel is always sent a failed result.
				int score = LevelSummary();
				bool succes = CheckRealization();

				LevelModel.Instance.PauseLevel(true);
				GameEventArgs gea = new GameEventArgs();
				gea.panel_id = "end_booster";
				gea.type = AppConfig.END_BOOST_EXTRA_CARDS;
				gea.resume = false;
				gea.game_succes = false;
				_pop_ups_controller_cs.ShowPanel(gea);
			}
				// Whether or not the panel opens, the deck counter is hidden and the buy-cards
				// button is shown at z −2.
				NGUITools.SetActive(_deck_cs.deck_counter_go, false);
				RemoveAllTutorialViews();
		   		ClickSender cs = buy_cards_btn_go.GetComponent<ClickSender>();
	   			cs.is_locked = false;
			   	NGUITools.SetActive(buy_cards_btn_go, true);
			   	Vector3 localPos = buy_cards_btn_go.transform.localPosition;
			   	localPos.z = -2f;
			   	buy_cards_btn_go.transform.localPosition = localPos;

		}else{
			RemoveAllTutorialViews();
			NGUITools.SetActive(_deck_cs.deck_counter_go, false);
		}
	}
	
	void FinPanel(bool succes) {
   		// Stores the time left for the result screens.
   		LevelModel.Instance.totalLevelTimeLeft = _level_time_cs.totalTimeLeft;
		RemoveAllTutorialViews();
		// A win saves progress on the server, and the completed panel appears only once the save
		// response arrives, in FinPanelCore.
		if (succes) {
			LevelModel.Instance.won = true;
			SaveUserProgressCommand sse = new SaveUserProgressCommand();
			sse.levelSuccess = succes;
			// The remote manager is set up once. The null check keeps the headers from being added
			// twice, and the same setup is repeated in ReshuffleClick and UndoMove.
			if (_remote_manager == null) {
			    _remote_manager = gameObject.GetComponent<RemoteManager>();
			    _remote_manager.AddHeader("Content-Type", "application/x-amf");
			    _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			}
			sse.OnResponse += FinPanelCore;
			sse.Execute(_remote_manager);
		}else{
			LevelModel.Instance.won = false;
			// A loss plays the fail sound one second later and shows the game_over panel at once.
			StartCoroutine(PlaySoundWithDelay(1, "levelfail"));
			_pop_ups_controller_cs.ShowPanel("game_over");
		}
		// Resets the series counter and moves the game view out two seconds later, in both
		// outcomes.
		_series_counter_cs.reset();
		StartCoroutine(HideMeWithDelay(2f));
	}
	IEnumerator PlaySoundWithDelay (float delay, string soundName)	{
		yield return new WaitForSeconds(delay);

		// Skips the sound when the pop-up controller has no audio source.
		if (_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName(soundName));
		}

	}

   	void FinPanelCore (GameEventArgs gae) {
		RemoveAllTutorialViews();
		StartCoroutine(PlaySoundWithDelay(0.7f, "levelcomple"));
		_pop_ups_controller_cs.ShowPanel("completed");
   	}

	IEnumerator HideMeWithDelay(float delay) {
		yield return new WaitForSeconds(delay);
		// With a PanelPositionInit component, slides the view to y = −150 × dialogsMulty over 0.5
		// seconds, keeping x and z. Without it, the view is simply hidden.
		PanelPositionInit ppi = this.gameObject.GetComponent<PanelPositionInit>();
		if (ppi != null) {
			ppi.enabled = true;
		    Vector3 targetPosition = new Vector3(0f, -150f, 0f) * AppConfig.Instance.dialogsMulty;
		    targetPosition.x = this.gameObject.transform.localPosition.x;
		    targetPosition.z = this.gameObject.transform.localPosition.z;
		    Hashtable settings = new Hashtable();
		    settings.Add("position", targetPosition);
		    settings.Add("time", 0.5f);
		    settings.Add("easetype", iTween.EaseType.easeOutCirc);
		    settings.Add("islocal", true);
		    iTween.MoveTo(this.gameObject, settings);
		}else{
			NGUITools.SetActive(this.gameObject, false);
		}
	}

	int LevelSummary() {
		// Stops the timer, records the end-of-level statistics in LevelModel and returns the final
		// score without storing it.
		_level_time_cs.Pause();

		if (LevelModel.Instance.active_goal_cards > 0) {
			LevelModel.Instance.goal_cards_collected = false;
		}else{
			LevelModel.Instance.goal_cards_collected = true;
		}
		LevelModel.Instance.deck_remaining_cards = _deck_cs._selected_card_id + 1;
		LevelModel.Instance.table_remaining_cards = _table_with_cards_cs.RemainingCards();
		LevelModel.Instance.joker_used = _deck_cs.joker_used;
		LevelModel.Instance.max_streak = _series_counter_cs.max_streak;

		int result = LevelModel.Instance.score;
		// Blitz adds PERFECT_GAME_BONUS only when the table is empty. Puzzle adds bonuses for what
		// is left.
		if (LevelModel.Instance.level.mode == "blitz" && _table_with_cards_cs.RemainingCards() == 0){
			//PERFECT GAME BONUS
			result += AppConfig.Instance.PERFECT_GAME_BONUS;
		}else if (LevelModel.Instance.level.mode == "puzzle") {
			// Example: 3 table cards left, deck index 4 (5 cards), 1 joker and a best streak of 7
			// give 8 × POINTS_UNIT + JOKER_BONUS + 7 × LONGEST_STREAK_CARD_BONUS on top of the
			// score.
			result += _table_with_cards_cs.RemainingCards() * AppConfig.Instance.POINTS_UNIT;
			result += (_deck_cs._selected_card_id + 1) * AppConfig.Instance.POINTS_UNIT;
			result += _deck_cs.AvailableJokers() * AppConfig.Instance.JOKER_BONUS;
			result += _series_counter_cs.max_streak * AppConfig.Instance.LONGEST_STREAK_CARD_BONUS;
		}
		return result;
	}

	/// <summary>
	/// Same total as LevelSummary, but it neither pauses the timer nor writes the LevelModel
	/// statistics. FinTableAnimation uses it.
	/// </summary>
	int ReturnScore() {
		int result = LevelModel.Instance.score;
		if (LevelModel.Instance.level.mode == "blitz" && _table_with_cards_cs.RemainingCards() == 0){
			//PERFECT GAME BONUS
			result += AppConfig.Instance.PERFECT_GAME_BONUS;
		}else if (LevelModel.Instance.level.mode == "puzzle") {
			result += _table_with_cards_cs.RemainingCards() * AppConfig.Instance.POINTS_UNIT;
			result += (_deck_cs._selected_card_id + 1) * AppConfig.Instance.POINTS_UNIT;
			result += _deck_cs.AvailableJokers() * AppConfig.Instance.JOKER_BONUS;
			result += _series_counter_cs.max_streak * AppConfig.Instance.LONGEST_STREAK_CARD_BONUS;
		}
		return result;
	}
	
	bool CheckRealization() {
		// Decides whether the level is won, fills tasks_results and lost_reason_id, and sets the
		// star count from the score thresholds.
		bool succes = true;
		LevelModel.Instance.tasks_results = new Dictionary<int, bool>();
		// Task 0 stands for collecting the goal cards and starts as passed.
		LevelModel.Instance.tasks_results.Add(0, true );
		LevelModel.Instance.lost_reason_id = -1;
		if (LevelModel.Instance.level.mode == "puzzle") {
			// Remaining goal cards fail the level with reason 6. A score below the first threshold
			// fails it without changing the reason.
			if (LevelModel.Instance.active_goal_cards > 0) {
				succes = false;
				LevelModel.Instance.lost_reason_id = 6;
				LevelModel.Instance.tasks_results[0] = false;
			}else if (LevelModel.Instance.score < LevelModel.Instance.level.stars[0]){
				succes = false;
			}
	        // While the level is still passing, the reason follows each task id in turn. It ends
	        // as the first failed task's id, or as the last task's id when all pass. Each id may
	        // appear only once, since Add throws on a repeated key.
	        for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
				if (succes) {
					LevelModel.Instance.lost_reason_id = LevelModel.Instance.level.tasks[i];
				}
	            if (LevelModel.Instance.level.tasks[i] == 1) {
	                // Task 1 needs at least tasks_values[i] cards left in the deck. Task 3 allows
	                // at most that many cards left on the table.
	                if (LevelModel.Instance.level.tasks_values[i] > LevelModel.Instance.deck_remaining_cards){
	                    succes = false;
						LevelModel.Instance.tasks_results.Add(1, false);
	                }else{
						LevelModel.Instance.tasks_results.Add(1, true);
	                }
	            }else if (LevelModel.Instance.level.tasks[i] == 2) {
	            	if (LevelModel.Instance.time_finished) {
	            		succes = false;
						LevelModel.Instance.tasks_results.Add(2, false);
	            	}else{
						LevelModel.Instance.tasks_results.Add(2, true);
	            	}
	            }else if (LevelModel.Instance.level.tasks[i] == 3) {
	                if (LevelModel.Instance.level.tasks_values[i] < LevelModel.Instance.table_remaining_cards){
	                    succes = false;
						LevelModel.Instance.tasks_results.Add(3, false);
	                }else{
						LevelModel.Instance.tasks_results.Add(3, true);
	                }
	            }else if (LevelModel.Instance.level.tasks[i] == 4) {
	                // Task 4 needs a best streak of at least the value. Task 5 fails if any joker
	                // was used.
	                if (LevelModel.Instance.level.tasks_values[i] > LevelModel.Instance.max_streak){
	                    succes = false;
						LevelModel.Instance.tasks_results.Add(4, false);
	                }else{
						LevelModel.Instance.tasks_results.Add(4, true);
	                }
				}else if (LevelModel.Instance.level.tasks[i] == 5) {
					if (LevelModel.Instance.joker_used) {
	                    succes = false;
						LevelModel.Instance.tasks_results.Add(5, false);
	                }else{
						LevelModel.Instance.tasks_results.Add(5, true);
					}
	            }
	        }
		}

		_deck_cs.TurnHighlight(false);

        // The stars array needs three ascending thresholds. For example, with [100, 200, 300] a
        // score of 250 earns 2 stars, and a score of 90 fails with reason 8 unless a reason was
        // already set.
        if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[2]) {
        	LevelModel.Instance.stars = 3;
        }else if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[1]) {
        	LevelModel.Instance.stars = 2;
        }else if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[0]) {
        	LevelModel.Instance.stars = 1;
        }else{
			succes = false;
			if (LevelModel.Instance.lost_reason_id < 0) {
				LevelModel.Instance.lost_reason_id = 8;
			}
        }

        // Any failure also marks timed task 2 as failed, if the level has one.
        if (!succes && LevelModel.Instance.tasks_results.ContainsKey(2)) {
        	LevelModel.Instance.tasks_results[2] = false;
        }

        return succes;
    }

	/// <summary>
	/// Table points depend on the streak. Above STREAK_MULTIPLIER_BORDER they are ×10. From streak
	/// 2 up to the border the factor is POINTS_COEFFICIENT + (streak − 2) × POINTS_STEP. Otherwise
	/// they are ×1.
	/// </summary>
	void AddPoints(AddPointsEventArgs e) {
		double score_to_add = 0;
		if (e.points_type == "table") {
			if (_series_counter_cs.streak > AppConfig.Instance.STREAK_MULTIPLIER_BORDER) {
				score_to_add = e.points_to_add * _points_multiplier * 10f;
			}else if (_series_counter_cs.streak > 1) {
				score_to_add = e.points_to_add * _points_multiplier * (AppConfig.Instance.POINTS_COEFFICIENT + (_series_counter_cs.streak-2) * AppConfig.Instance.POINTS_STEP);
			}else{
				score_to_add = e.points_to_add * _points_multiplier;
			}
			if (e.selected_card != null) {
				_table_with_cards_cs.PointsAnim(e.selected_card, score_to_add);	
			}
		}
		// The base points are added once more after the multiplied amount, each cast to int. For
		// example, base 10 at streak 1 gives 10 + 10 = 20; a fractional 15.5 would add 15 + 15.
		int score = (int)score_to_add;
		score += (int)e.points_to_add;
		LevelModel.Instance.score += score;
		// Records the last gain minus 20, so a gain of 20 stores 0.
		LevelModel.Instance.scoreLastAdded = score - 20;
		points.SetPoints(LevelModel.Instance.score.ToString());
	}
	void UndoMoveHold(ClickSenderEvent cse) {
		// Clears the existing tooltips, which also creates the list that the Add at the end needs.
		RemoveAllTooltips();
		string price = string.Empty;
		string currency = "coins";
		string title = string.Empty;
		string descr = string.Empty;
		float off_x = 0f;
		// The offset is in dialog units divided by pixelSize, so it keeps the same distance on
		// screen across resolutions.
		float off_y = 110f * AppConfig.Instance.dialogsMulty / AppConfig.Instance.pixelSize;
		ItemVO ivo = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
		title = ivo.name;
		descr = ivo.description;
		price = ivo.price.ToString();

		// The localized texts replace the item's name and description that were read just above.
		title = TextUtil.Instance.GetText("booster_undo_move");
		descr = TextUtil.Instance.GetText("info_undo_move");

		GameObject go = tooltip_pf;
		if (!AppConfig.Instance.isTablet()) {
			go = tooltip_phones_pf;
		}
		GameObject child = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, go);
		TooltipManager tm = child.GetComponent<TooltipManager>();
		tm.Init(cse.clicked_game_object.transform, title, currency, price, descr, off_x, off_y);
		openedTooltips.Add(child);
	}

	void RemoveAllTooltips() {
		if (openedTooltips != null && openedTooltips.Count > 0) {
			for (int i = 0; i < openedTooltips.Count; i++) {
				Destroy(openedTooltips[i]);
			}
		}
		// A new list replaces the old one, so the destroyed tooltips are never touched again.
		openedTooltips = new List<GameObject>();
	}

	void ReshuffleClick(ClickSenderEvent cse) {
		RemoveAllTutorialViews();
		ItemVO ivo = AppModel.Instance.items_library[AppConfig.BOOST_SHUFFLE_VISIBLE_CARDS];
		// The shuffle starts at once, but the cash is only deducted in OnBuyReshuffleSuccess when
		// the server confirms. A failure shows the connection panel.
		if (PlayerModel.Instance.player.cash >= ivo.price) { // enough money
			StartCoroutine(_table_with_cards_cs.ShuffleVisibleCards());
			AppModel.Instance.SendStats_helper_use("reshuffle");

		    if (_remote_manager == null) {
		        _remote_manager = gameObject.GetComponent<RemoteManager>();
		        _remote_manager.AddHeader("Content-Type", "application/x-amf");
		        _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
		        _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		    }

		    Amf3Array parameters = new Amf3Array();
		    Amf3Array items = new Amf3Array();
	      	
	      	// Sets the library item's quantity to 1 so that exactly one item is bought.
	      	ivo.quantity = 1;

	      	items.AssociativeArray.Add(ivo.name, ivo.quantity);
	      
	      	parameters.DenseArray.Add(items);
	      	// The request sends the items map and a false flag as its two arguments.
	      	parameters.DenseArray.Add(false);
	        
	      	AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, parameters);
	        
	      	request.successHandler += OnBuyReshuffleSuccess;
	        request.failHandler += OnFail;
	        
	      	_remote_manager.Call(request);
			LevelModel.Instance.isBuyer = true;
		}else{
			// Without enough cash, the button switches to buy mode and the coins panel opens.
			ReshuffleBtn rb = reshuffle_btn_go.GetComponent<ReshuffleBtn>();
			rb.BuyMode(true);
			_pop_ups_controller_cs.ShowAdditionalPanel("coins");
		}
	}
	void ReshuffleHold(ClickSenderEvent cse) {
		RemoveAllTooltips();
		string price = string.Empty;
		string currency = "coins";
		string title = string.Empty;
		string descr = string.Empty;
		float off_x = -60 * AppConfig.Instance.dialogsMulty / AppConfig.Instance.pixelSize;
		float off_y = 110 * AppConfig.Instance.dialogsMulty / AppConfig.Instance.pixelSize;
		ItemVO ivo = AppModel.Instance.items_library[AppConfig.BOOST_SHUFFLE_VISIBLE_CARDS];
		title = ivo.name;
		descr = ivo.description;
		price = ivo.price.ToString();

		title = TextUtil.Instance.GetText("booster_change_open_card");
		descr = TextUtil.Instance.GetText("info_change_open_card");

		GameObject go = tooltip_pf;
		if (!AppConfig.Instance.isTablet()) {
			go = tooltip_phones_pf;
		}
		GameObject child = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, go);
		TooltipManager tm = child.GetComponent<TooltipManager>();
		tm.Init(cse.clicked_game_object.transform, title, currency, price, descr, off_x, off_y);
		openedTooltips.Add(child);
	}
	
	void OnBuyReshuffleSuccess(System.Object data) {
		ItemVO ivo = AppModel.Instance.items_library[AppConfig.BOOST_SHUFFLE_VISIBLE_CARDS];
		PlayerModel.Instance.player.cash -= ivo.price;
		PlayerModel.Instance.Updated();
		AppModel.Instance.SendStats_helper_buy("reshuffle", ivo.price);
	}
	void UndoMove(ClickSenderEvent cse) {
		RemoveAllTutorialViews();
		// A free undo is used while any remain. After that each undo is charged, and OnSuccess
		// deducts the cash only when the server confirms.
		if (_undo_moves > 0) {
			UndoCore();
		}else{
			ItemVO ivo = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
			if (PlayerModel.Instance.player.cash >= ivo.price) {//enough money
				UndoCore();
				AppModel.Instance.SendStats_helper_use("reshuffle");

			    if (_remote_manager == null) {
			        _remote_manager = gameObject.GetComponent<RemoteManager>();
			        _remote_manager.AddHeader("Content-Type", "application/x-amf");
			        _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			        _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			    }

			    Amf3Array parameters = new Amf3Array();
			    Amf3Array items = new Amf3Array();
		      	
		      	ivo.quantity = 1;

		      	items.AssociativeArray.Add(ivo.name, ivo.quantity);
		      
		      	parameters.DenseArray.Add(items);
		      	parameters.DenseArray.Add(false);
		        
		      	AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, parameters);
		        
		      	request.successHandler += OnSuccess;
		        request.failHandler += OnFail;
		        
		      	_remote_manager.Call(request);
				LevelModel.Instance.isBuyer = true;
			}else{
				_undo_btn.BuyMode(true);
				_pop_ups_controller_cs.ShowAdditionalPanel("coins");
			}
		}
		// After the undo, the highlights and the opening hints are refreshed for the restored open
		// card.
		if (_highlight_matched) {
			string card_value = _deck_cs.OpenCardsValues()[0];
			_table_with_cards_cs.HighlightMatchingCards(card_value);
		}

		if (_highlight_deck) {
			bool possible = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			_deck_cs.TurnHighlight(!possible);			
		}
		Tut_2_6();
	}
	void OnSuccess(System.Object data) {
		ItemVO ivo = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
		PlayerModel.Instance.player.cash -= ivo.price;
		PlayerModel.Instance.Updated();
		AppModel.Instance.SendStats_helper_buy("reshuffle", ivo.price);
	}
	/// <summary>
	/// Any failed purchase request shows the connection_problem panel.
	/// </summary>
	void OnFail(System.Object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}

	void UndoCore() {
		if (_pop_ups_controller_cs.Audio_Source != null) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("undo"));
		}
   		// Restores the streak from the history pair and pops the move tag. Both lists must hold an
   		// entry, or the index −1 throws.
   		_undo_moves--;
   		_series_counter_cs.UpdateS(_streak_history[_streak_history.Count-1], true);
 		_streak_history.RemoveAt(_streak_history.Count-1);
 		_cards_in_a_row = _series_counter_cs.streak;
 		// LevelModel.streak receives the restored streak with its sign flipped.
 		LevelModel.Instance.streak = - _series_counter_cs.streak;

		string move = _moves_history[_moves_history.Count-1];
		_moves_history.RemoveAt(_moves_history.Count-1);
		// Deck tags rewind the deck. "deck wood" also removes the wood piece that the draw added.
		if (move == "deck") {
	   		_deck_cs.UndoMove();
	   	}else if (move == "deck wood") {
	   		_deck_cs.UndoMove();
	   		if (LevelModel.Instance.actual_wood_pieces > 0) {
		   		_table_with_cards_cs.CureWood();
		   		LevelModel.Instance.actual_wood_pieces--;
	   		}
	   	}else if (move == "table double") {
	   		_deck_cs.UndoMove();
			_cards_killed[_cards_killed.Count-1].TurnCobweb(true);
			_cards_killed.RemoveAt(_cards_killed.Count-1);
			_table_with_cards_cs.Active_cobweb_cards_quantity++;
	   	}else if (move == "table killed" || move == "table wood") {
	   		_deck_cs.UndoMove();
			Card cur_card = _cards_killed[_cards_killed.Count-1];
			cur_card.killed = false;
			if (cur_card.Goal()) {
				LevelModel.Instance.active_goal_cards++;
			}
			NGUITools.SetActive(cur_card.gameObject, true);
			for (int c = 0; c < cur_card.childs_ids.Count; c++) {
				_table_with_cards_cs.AddCoveringCard(cur_card.childs_ids[c]);
			}
			_cards_killed.RemoveAt(_cards_killed.Count-1);

			if (move == "table wood" && LevelModel.Instance.wood_cured == false && LevelModel.Instance.actual_wood_pieces < LevelModel.Instance.level.quantity_of_wood_pieces) {
				LevelModel.Instance.actual_wood_pieces++;
				_table_with_cards_cs.AddWood();
			}
		}
		// Recomputes the table state after the revive; the result is not used here.
		_table_with_cards_cs.CheckGameOver();
   		// An empty history grays the undo button. No free undos left puts it in buy mode.
   		if (_moves_history.Count < 1) {
   			_undo_btn.GrayMe(true, true);
   		}
		if (_undo_moves < 1) {
   			_undo_btn.BuyMode(true);
		}
	}

	/// <summary>
	/// Puzzle win animation. The score is set to the full ReturnScore total, while the display
	/// counts up from the old score one leftover table card, deck card and joker at a time.
	/// </summary>
	IEnumerator FinTableAnimation() {			
		_deck_cs.TurnHighlight(false);
		RemoveAllTutorialViews();
		int currentScore = LevelModel.Instance.score;
		LevelModel.Instance.score = ReturnScore();

		_deck_cs.TurnHighlight(false);
   		NGUITools.SetActive(undo_btn_go, false);
		if (_table_with_cards_cs._tcc_cs.RemainingCards() > 0) {
			// Every table card still alive disappears two frames apart and adds POINTS_UNIT to the
			// displayed count.
			for (int i = 0; i < _table_with_cards_cs._tcc_cs._cards.Length; i++) {
				if (_table_with_cards_cs._tcc_cs._cards[i].killed == false) {
					_table_with_cards_cs._tcc_cs._cards[i].CardDisap();

					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
					currentScore += AppConfig.Instance.POINTS_UNIT;
					points.SetPoints(currentScore.ToString());
				}
			}
		}
		RemoveAllTutorialViews();

		_deck_cs.TurnHighlight(false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (_deck_cs._selected_card_id > -1) {
			// Deck cards go from the top index down to 0, 0.15 seconds apart, with the counter
			// showing the cards still left. The deal sound plays on even indices, every second
			// card.
			for (int i = _deck_cs._selected_card_id; i >= 0; i--) {
				_deck_cs._cards[i].CardDisap(true);
				_deck_cs._deck_counter_txt.text = string.Empty + (i+1);
				if (i %2 == 0) {
					PlayDealSound();
				}
				yield return new WaitForSeconds(0.15f);
				currentScore += AppConfig.Instance.POINTS_UNIT;
				points.SetPoints(currentScore.ToString());
			}

			NGUITools.SetActive(_deck_cs.deck_counter_go, false);
			yield return new WaitForSeconds(0.25f);
		}

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
		// Each remaining joker is animated and removed, adding JOKER_BONUS, with 0.5 seconds
		// between jokers but none after the last.
		if (_deck_cs._joker_container_cs.available_jokers > 0) {
			while(_deck_cs._joker_container_cs.available_jokers > 0) {
				_deck_cs.JokerFinAnimation();
				_deck_cs._joker_container_cs.RemoveJoker();
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
				currentScore += AppConfig.Instance.JOKER_BONUS;
				points.SetPoints(currentScore.ToString());
				if (_deck_cs._joker_container_cs.available_jokers > 0) {
					yield return new WaitForSeconds(0.5f);
				}
			}
		}

		// The running count has no streak bonus, so the display then jumps to the full stored
		// score before FinPanel(true).
		points.SetPoints(LevelModel.Instance.score.ToString());
		FinPanel(true);
		yield break;
	}

   	void PlayDealSound() {
		// Plays the single-card deal sound if the pop-up controller has an audio source.
		if (_pop_ups_controller_cs.Audio_Source != null) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("deal-cards-one"));
		}
	}

	/// <summary>
	/// Removes the handlers that StartIE added, so the deck, table, models and buttons do not call
	/// back into this disabled object.
	/// </summary>
	void OnDisable() {
    _series_counter_cs.StreakCompleted -= StreakTaskCompleted;
   		_deck_cs.NextCardEv -= NextCard;
    _deck_cs.OpenCardReplaced -= OpenCardReplaced;
    _deck_cs.DeckFinished -= DeckFinished;
    _deck_cs.WildCardCollected -= Handle_deck_csWildCardCollected;
    _task_info_cs.TasksCompletedEv -= AllTasksCompleted;
		// CheckMatch is removed only when a level is loaded and it is in puzzle mode.
		if (LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "puzzle") {
   			_table_with_cards_cs.CardSelected -= CheckMatch;
		}
   		ClickSender cs = undo_btn_go.GetComponent<ClickSender>();
   		cs.MouseClick -= UndoMove;

  		cs = buy_cards_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= this.GameOver;
   		AppModel.Instance.DataUpdate -= AppModelUpdated;
   		LevelModel.Instance.DataUpdate -= LevelModelUpdated;
	}

}
