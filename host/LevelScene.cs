// Scene "LevelScene": the puzzle level (Game, the deck with its slots and jokers, the table, the task icons, the HUD) and
// the pop-ups controller with the panels a level opens.
using UnityEngine;

public static partial class Scenes
{
	// The renderer's part of what the level draws as pictures (the open card, task states...): a text kept up to date.
	class Look : MonoBehaviour
	{
		/// <summary>
		/// Called on every Update, so the text always reflects the current state; the delegate must
		/// be set before the first frame or the call throws.
		/// </summary>
		public System.Func<string> text;

		void Update() { GetComponent<UILabel>().text = text(); }
	}

	// The same for panel prefabs (a clone keeps these references): a label's text, and a task row's sign.
	class Caption : MonoBehaviour
	{
		/// <summary>
		/// Put in front of the source text, for example "score " with a source of "1200" shows
		/// "score 1200".
		/// </summary>
		public string prefix;
		[HideInInspector] public UILabel source;
		[HideInInspector] public TaskResult task;

		void Update()
		{
			// Success is checked before failure, so a row whose two signs are both enabled reads "
			// done"; a row with neither sign enabled adds nothing.
			GetComponent<UILabel>().text = prefix + source.text + (task == null ? "" : task.succesSign.enabled ? " done" : task.failSign.enabled ? " failed" : "");
		}
	}

	/// <summary>
	/// Creates two labels side by side: a visible "name look" label that carries the Caption, and
	/// an inactive "name" label that is returned for the game to write to; Show lists only the
	/// look, because the source is inactive.
	/// </summary>
	static UILabel Captioned(string name, GameObject parent, string prefix, TaskResult task = null)
	{
		Caption c = Add<UILabel>(name + " look", parent).gameObject.AddComponent<Caption>();
		c.prefix = prefix;
		c.task = task;
		return c.source = Add<UILabel>(name, parent, false);
	}

	static void Looks(string name, GameObject parent, System.Func<string> text)
	{
		// The text is recomputed every frame from the delegate, unlike Caption, which copies
		// another label.
		Add<UILabel>(name, parent).gameObject.AddComponent<Look>().text = text;
	}

	static GameObject TaskIconObj(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent, false);
		go.AddComponent<ClickSender>();
		TaskIcon ti = go.AddComponent<TaskIcon>();
		ti.value_lbl = Add<UILabel>("value", go, false);
		// A positive state reads "done", a negative one "failed" and zero nothing, for example
		// "time 30 done"; the value label stays inactive so that only this combined text shows.
		Looks("look", go, () => name + " " + ti.value_lbl.text + (ti.state > 0 ? " done" : ti.state < 0 ? " failed" : ""));
		return go;
	}

	// A card: its value label shows the face (when face up) and its marks.
	static GameObject CardPrefab(string name)
	{
		GameObject go = Engine.Prefab(name);
		go.AddComponent<BoxCollider>();
		// The value label is created active, so a card's face is read directly from it rather than
		// through a Caption.
		go.AddComponent<Card>().value_lbl = Add<UILabel>("value", go);
		return go;
	}

	/// <summary>
	/// Unlike Button, whose label text defaults to null, this gives the button's label the same
	/// text as its name, so Show prints it.
	/// </summary>
	static GameObject Btn(string name, GameObject parent) { return Button(name, parent, name); }

	static GameObject ResultPrefab(string name, bool tablet)
	{
		// Built twice by BuildLevel, once with tablet set and once without, as "result" and
		// "result mobile".
		GameObject go = Panel<Result>(name);
		Result r = go.GetComponent<Result>();
		r.tablet_mode = tablet;
		r.label_go = Add<UILabel>("title", go);
		r.play_btn = Btn("Continue", go);
		r.close_btn = Btn("Close", go);
		r.invite_all_btn = Btn("Invite", go);
		r.score_value = Captioned("score", go, "score ");
		r.coins_value = Captioned("coins", go, "coins ");
		r.star_1_go = Add<UILabel>("star 1", go).gameObject;
		r.star_2_go = Add<UILabel>("star 2", go).gameObject;
		r.star_3_go = Add<UILabel>("star 3", go).gameObject;
		// All three stars read "star"; only the stars that are active appear in Show's texts, so
		// the count of "star" lines gives the star count.
		r.star_1_go.GetComponent<UILabel>().text = r.star_2_go.GetComponent<UILabel>().text = r.star_3_go.GetComponent<UILabel>().text = "star";
		r.tasks = new TaskResult[4];
		for (int i = 0; i < 4; i++) {
			r.tasks[i] = Add<TaskResult>("task " + (i + 1), go);
			// Each task row passes itself as the task, so its description caption gains " done" or
			// " failed" from the row's own signs.
			r.tasks[i].description = Captioned("description", r.tasks[i].gameObject, "", r.tasks[i]);
		}
		r.friends_list_go = Obj("friends", go);
		// The UIPanel is added before FriendsListOn fills the list with its seven slots.
		r.friends_list_go.AddComponent<UIPanel>();
		FriendsListOn(r.friends_list_go);
		return go;
	}

	static GameObject GameOverPrefab(string name, string text)
	{
		GameObject go = Engine.Prefab(name);
		go.AddComponent<GameOver>();
		// The label sits on the root object itself, so the panel's text shows with no child label.
		go.AddComponent<UILabel>().text = text;
		return go;
	}

	static void BuildLevel()
	{
		// The pop-ups controller and its panels are built before Game, the deck and the HUD,
		// because those take references to pc and popups as they are wired.
		GameObject popups = Obj("Pop ups panel");
		popups.AddComponent<AudioSource>();
		PopUpsControllerGame pc = popups.AddComponent<PopUpsControllerGame>();
		pc.waiting = Waiting(popups);
		pc.tutorialPanel = LevelTutorialPanel(popups);
		pc.result = ResultPrefab("result", true);
		pc.result_mobile = ResultPrefab("result mobile", false);
		pc.game_over_go = GameOverPrefab("game over", "Game over");
		pc.completed_go = GameOverPrefab("completed", "Completed");
		pc.connectionProblemPanel = ConnectionProblemPrefab();
		pc.buy_coins = Panel<BuyCoins>("buy coins");
		pc.facebook_login_go = FacebookLoginPrefab();
		pc.invite_go = SelectFriendsPrefab();
		pc.friendpassed = FriendPassedPrefab();
		pc.task_panel_go = Panel<TaskPanel>("task panel");
		pc.task_panel_go.AddComponent<PanelPositionInit>();
		pc.task_panel_go.GetComponent<TaskPanel>().play_btn_go = Btn("Play", pc.task_panel_go);
		pc.tutorial_go = Panel<Tutorial>("tutorial");
		Tutorial tutorial = pc.tutorial_go.GetComponent<Tutorial>();
		tutorial.play_btn = Btn("Play", pc.tutorial_go);
		tutorial.close_btn = Btn("Close", pc.tutorial_go);
		tutorial.cardPrefab = CardPrefab("card");
		pc.end_booster = Panel<EndBoosterPopUp>("end booster");
		EndBoosterPopUp ebp = pc.end_booster.GetComponent<EndBoosterPopUp>();
		ebp.label_txt_go = Add<UILabel>("title", pc.end_booster).gameObject;
		ebp.buy_btn_go = Btn("Buy", pc.end_booster);
		ebp.exit_btn_go = Btn("End level", pc.end_booster);
		ebp.close_btn_go = Btn("Close", pc.end_booster);
		pc.game_paused = Panel<PauseGame>("pause");
		pc.game_paused.GetComponent<PauseGame>().resume_btn = Btn("Resume", pc.game_paused);
		pc.game_paused.GetComponent<PauseGame>().close_btn = Btn("Close", pc.game_paused);
		pc.end_game = Panel<ExitGame>("exit");
		pc.end_game.GetComponent<ExitGame>().exit_btn = Btn("Exit now", pc.end_game);
		pc.end_game.GetComponent<ExitGame>().close_btn = Btn("Close", pc.end_game);

		GameObject game_go = Obj("Game");
		// The exit panel gets the game object only here, after Game exists, although the panel was
		// built above.
		pc.end_game.GetComponent<ExitGame>().game_go = game_go;
		game_go.AddComponent<RemoteManager>();
		Game game = game_go.AddComponent<Game>();
		// One tutorial view prefab serves as both the tablet view and the mobile view.
		game.tutorial_view_pf = game.tutorial_view_mobile_pf = TutorialViewPrefab("tutorial view");
		pc.tutorialPanel.game = game;
		game.pop_ups_controller = popups;
		game.undo_btn_go = Btn("Undo", game_go);
		// The undo and reshuffle components reuse the ClickSender that Btn already put on the
		// button.
		game.undo_btn_go.AddComponent<UndoBtn>().click_sender = game.undo_btn_go.GetComponent<ClickSender>();
		game.reshuffle_btn_go = Btn("Reshuffle", game_go);
		game.reshuffle_btn_go.AddComponent<ReshuffleBtn>().click_sender = game.reshuffle_btn_go.GetComponent<ClickSender>();
		game.buy_cards_btn_go = Btn("Buy cards", game_go);
		game.points = Add<PointsIngame>("points", game_go);
		game.points.number = Captioned("score", game.points.gameObject, "score ");
		game.series_counter = Obj("streak", game_go);
		game.series_counter.AddComponent<SeriesCounter>().streak_lbl = Captioned("count", game.series_counter, "streak ");
		game.level_time = Obj("time", game_go);
		game.level_time.AddComponent<LevelTime>().time_lbl = Captioned("clock", game.level_time, "time ");

		// Six task icons are hung on the task info; each one starts inactive and shows its name,
		// value and state through its look label.
		TaskInfo ti = Add<TaskInfo>("Task_info", game_go);
		game.task_info = ti.gameObject;
		ti.task_goal = TaskIconObj("goal cards", ti.gameObject);
		ti.task_deck = TaskIconObj("cards in deck", ti.gameObject);
		ti.task_time = TaskIconObj("time", ti.gameObject);
		ti.task_cards_table = TaskIconObj("cards on table", ti.gameObject);
		ti.task_streak = TaskIconObj("streak", ti.gameObject);
		ti.task_no_joker = TaskIconObj("no joker", ti.gameObject);

		// This single card prefab is shared by the jokers and the table, while the deck gets its
		// own "deck card" prefab.
		GameObject card = CardPrefab("card");
		Deck deck = Add<Deck>("Deck", game_go);
		deck.task_info = ti;
		game.deck = deck.gameObject;
		deck.game = game;
		deck.pop_ups_controller_game = pc;
		deck.card_cont_pf = CardPrefab("deck card");
		deck.deck_cards_container = Obj("cards", deck.gameObject);
		deck.deck_cards_container.AddComponent<DeckCardsContainer>();
		deck.deck_counter_go = Obj("counter", deck.gameObject);
		// Captioned returns the inactive source label; its object becomes the counter text, and
		// the visible caption reads for example "deck 12".
		deck.deck_counter_txt_go = Captioned("cards left", deck.deck_counter_go, "deck ").gameObject;
		deck.slot_1 = Add<Slot>("open card", deck.gameObject);
		// The lambdas capture the deck and read its slots on every frame, so the open card's look
		// follows each move.
		Looks("open card look", deck.gameObject, () => "open card " + deck.slot_1.OpenCardFace());
		deck.slot_2 = Add<Slot>("slot 2", deck.gameObject);
		deck.slot_3 = Add<Slot>("slot 3", deck.gameObject);
		Looks("slots look", deck.gameObject, () => "slot 2 " + deck.slot_2.OpenCardFace() + ", slot 3 " + deck.slot_3.OpenCardFace());
		JokerContainer jokers = Add<JokerContainer>("jokers", deck.gameObject);
		jokers.card_cont_pf = card;
		deck.joker_container = jokers.gameObject;
		pc.tutorialPanel.joker = jokers;

		TableWithCards table = Add<TableWithCards>("Table_with_cards", game_go);
		game.table_with_cards = table.gameObject;
		table.card_cont_pf = card;
		// The cards container is created active, while its activated card is created inactive.
		table.table_cards_container = Obj("cards", table.gameObject);
		// the blitz table's played card: none in a puzzle
		table.table_cards_container.AddComponent<TableCardsContainer>().activated_card = Add<Card>("activated_card", table.table_cards_container, false);

		GameObject hud_go = Obj("HUD");
		hud_go.AddComponent<AudioSource>();
		hud_go.AddComponent<RemoteManager>();
		HUDGame hud = hud_go.AddComponent<HUDGame>();
		table.hud_game = hud_go;
		pc.tutorialPanel.hud = hud;
		hud.game = game;
		hud.pop_ups_controller = popups;
		hud.table_with_cards = table.gameObject;
		hud.coins_txt = Captioned("coins", hud_go, "coins ").gameObject;
		hud.add_coins = Btn("Add coins", hud_go);
		hud.pause_btn_go = Btn("Pause", hud_go);
		hud.exit_btn_go = Btn("Exit", hud_go);
		hud.sound_btn_go = Toggle("Sound", hud_go);
		hud.music_btn_go = Toggle("Music", hud_go);
		// Receives the game, HUD, table and controller only after all of them are wired.
		LevelBoosters(game, hud, table, pc);
	}
}
