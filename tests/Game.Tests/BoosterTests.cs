using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using Prime31;
using UnityEngine;
using Xunit;

// The level's boosters: undo, reshuffle, obstacle cures, on-demand and start boosters, incidental boosters, the friend
// helper, the end-booster offer, pause and exit. Paid buys are checked in the game and on the server.
public class BoosterTests
{
	static User _user;

	// A returning guest on the map at level n plays it with these pre-level boosters; the cards are dealt.
	static User Play(int n, Action<User> seed = null, params string[] boosters) { return Deal(MapTests.ToMap(n, seed), n, boosters); }

	static User Deal(User u, int n, params string[] boosters)
	{
		_user = u;
		// Seeding with the level number repeats the random sequence for that level, which fixed
		// counts such as two sand cards rely on.
		UnityEngine.Random.InitState(n);
		TestGame.Click("Level " + n);
		GameHost.Wait(1);
		foreach (string b in boosters)
			TestGame.Click(b);
		TestGame.Click("Play");
		// Whether a tutorial shows first varies, so either panel's Play is awaited and the
		// tutorial's is clicked only when it is present.
		TestGame.WaitFor(() => GameHost.Find("task panel(Clone)/Play") != null || GameHost.Find("tutorial(Clone)/Play") != null);
		if (GameHost.Find("tutorial(Clone)/Play") != null)
			TestGame.Click("tutorial(Clone)/Play");
		TestGame.WaitFor(() => GameHost.Find("task panel(Clone)/Play") != null);
		TestGame.Click("task panel(Clone)/Play");
		GameHost.Wait(6);
		return _user;
	}

	static Deck Deck() { return (Deck)UnityEngine.Object.FindObjectOfType(typeof(Deck)); }
	static Card[] Table() { return ((TableCardsContainer)UnityEngine.Object.FindObjectOfType(typeof(TableCardsContainer))).Cards(); }
	/// <summary>
	/// Marks are whole space-separated words of the value label, so "sand_cure" does not count as
	/// "sand".
	/// </summary>
	static Card[] Marked(string mark) { return Table().Where(c => !c.killed && c.value_lbl.text.Split(' ').Contains(mark)).ToArray(); }
	static string Look(string name) { return GameObject.Find(name + "/look").GetComponent<UILabel>().text; }
	/// <summary>
	/// The game and the server must agree, so a buy that reaches one and not the other fails here.
	/// </summary>
	static void Coins(int cash) { Assert.Equal(cash, PlayerModel.Instance.player.cash); Assert.Equal(cash, _user.Cash); }

	// A move as a player: a table card one rank from the open card, else the deck.
	static void Move()
	{
		string open = Deck().slot_1.OpenCardFace();
		// Only live, activated, shown cards one rank from the open card qualify; with none, the
		// deck card is clicked.
		Card c = Table().FirstOrDefault(t => !t.killed && t.activated && t.gameObject.activeInHierarchy && new CardOperations().CompareCards(open, t.getFace()));
		TestGame.Click(c != null ? GameHost.PathOf(c.gameObject) : "deck card(Clone)");
		GameHost.Wait(0.5f);
	}

	[Fact]
	public void UndoIsFreeOnceThenPaidAndTooFewCoinsOpenTheShop()
	{
		Play(23, u => u.Cash = 15);
		int top = Deck()._selected_card_id;
		Assert.Equal("undo off grey", Look("Undo"));
		TestGame.Click("deck card(Clone)");
		TestGame.Click("Undo");
		// The first undo is free: the deck is back at its top and the 15 coins remain.
		Assert.Equal(top, Deck()._selected_card_id);
		Coins(15);
		TestGame.Click("deck card(Clone)");
		Assert.Equal("undo buy", Look("Undo"));
		TestGame.Click("Undo");
		Assert.Equal(top, Deck()._selected_card_id);
		// The second undo costs 10 coins, taking 15 to 5.
		Coins(5);
		TestGame.Click("deck card(Clone)");
		TestGame.Click("Undo");
		// With 5 coins the undo is not made and the deck stays one card down; the shop opens
		// instead.
		Assert.Equal(top - 1, Deck()._selected_card_id);
		Assert.Contains("Get coins", TestGame.Show());
		Coins(5);
	}

	[Fact]
	public void ReshuffleIsBoughtAndShufflesTheOpenCards()
	{
		Play(23);
		string before = string.Join(",", Table().Where(c => c.face_visible).Select(c => c.getFace()).OrderBy(f => f));
		TestGame.Click("Reshuffle");
		GameHost.Wait(1);
		// A Play user without a seed has 500 coins, as the failed-buy test shows, so the reshuffle
		// cost 20.
		Coins(480);
		// Sorting the faces compares which faces are open, not where they lie.
		Assert.Equal(before, string.Join(",", Table().Where(c => c.face_visible).Select(c => c.getFace()).OrderBy(f => f)));
	}

	[Fact]
	public void PlayingTheSandCureCardClearsTheSandAndSwitchesItsButtonOff()
	{
		Play(23);
		Assert.Equal("sand", Look("cure_1"));
		Assert.Equal(2, Marked("sand").Length);
		// Makes at most 30 moves, stopping once no card marked sand_cure is left.
		for (int i = 0; i < 30 && Marked("sand_cure").Length > 0; i++)
			Move();
		GameHost.Wait(3);
		Assert.Empty(Marked("sand"));
		Assert.Equal("sand off grey", Look("cure_1"));
	}

	[Fact]
	public void CureButtonsAreFreeWithStockElseBought()
	{
		// With one owned cobweb cure and 10 coins, the button must use the stock and not the
		// coins.
		Play(35, u => { u.Items["boost_cure_all_cobeweb"] = 1; u.Cash = 10; });
		Assert.Equal(3, Marked("cobweb").Length);
		Assert.Equal("cobeweb", Look("cure_1"));
		TestGame.Click("cure_1");
		Assert.Empty(Marked("cobweb"));
		Assert.Equal("cobeweb off grey", Look("cure_1"));
		Coins(10);

		// A second Play replaces _user; with no stock, this cure costs 30 of the 500 coins.
		Play(53);
		Assert.Equal(2, Marked("wax").Length);
		TestGame.Click("cure_1");
		GameHost.Wait(1);
		Assert.Empty(Marked("wax"));
		Coins(470);
	}

	[Theory]
	[InlineData(67, "frozen", "ice")]
	[InlineData(74, "infected", "infected")]
	[InlineData(95, "wood", "wood")]
	public void EachObstacleIsCuredAtOnceByItsButton(int level, string cure, string mark)
	{
		Play(level);
		Assert.Equal(cure, Look("cure_1"));
		Assert.Equal(2, Marked(mark).Length);
		TestGame.Click("cure_1");
		GameHost.Wait(4);
		Assert.Empty(Marked(mark));
		Assert.Equal(cure + " off grey", Look("cure_1"));
		// Each cure bought here costs 30 coins, taking 500 to 470.
		Coins(470);
	}

	[Theory]
	[InlineData(74, "infected")]
	[InlineData(95, "wood")]
	public void TheCureButtonsOwnCureClearsItsObstacle(int level, string mark)
	{
		Play(level);
		GameObject go = GameObject.Find("cure_1");
		// nothing in the game calls it: the button is asked as its click would
		go.GetComponent<CureBtn>().Cure(go.GetComponent<ClickSender>().click_sender_event);
		GameHost.Wait(4);
		Assert.Empty(Marked(mark));
	}

	[Fact]
	public void PermanentBoostersOnTheMapAreLockedOrBoughtAndHelpInTheNextLevel()
	{
		// Starts on the map at level 10 with 210 coins; _user is set here because no Deal has run
		// yet.
		User u = _user = MapTests.ToMap(10, x => x.Cash = 210);
		TestGame.Click("deck_hint_permanent");
		// The deck hint unlocks at level 30, so clicking it opens no booster panel.
		Assert.Contains("[HUD/deck_hint_permanent] locked | Unlocks at level 30", TestGame.Show());
		Assert.Null(GameObject.Find("permanent booster(Clone)"));
		TestGame.Click("wizard_permanent");
		Assert.Contains("Permanent wizard", TestGame.Show());
		TestGame.Click("play_btn");
		GameHost.Wait(1);
		// The permanent wizard took 200 coins, 210 to 10, and its stock on the server is 1.
		Coins(10);
		Assert.Equal(1, u.Items["boost_permanent_wizard"]);
		// After the buy, the button's text is expected to be empty.
		Assert.Contains("[HUD/wizard_permanent] \n", TestGame.Show().Replace("\r", ""));
		TestGame.Click("undo_permanent");
		TestGame.Click("play_btn");
		// With 10 coins left, the undo buy opens the shop and takes nothing.
		Assert.Contains("Get coins", TestGame.Show());
		Coins(10);
		TestGame.Click("buy coins(Clone)/Close");
		Deal(u, 10);
		// The bought permanent wizard gives a free wizard in the next level.
		Assert.Equal("free 1", Look("UI Root/HUD/wizard"));
	}

	[Fact]
	public void OnDemandBoostersAreBoughtOrFreeWithTheirPermanentOne()
	{
		Play(23, u => u.Items["boost_permanent_wizard"] = 1);
		Assert.Equal("free 1", Look("UI Root/HUD/wizard"));
		Assert.Equal("30 coins", Look("UI Root/HUD/goblin"));
		TestGame.Click("UI Root/HUD/wizard");
		GameHost.Wait(3.5f);
		// The free wizard leaves 500 coins; the goblin, dwarf and elf then take 30, 30 and 40.
		Coins(500);
		TestGame.Click("UI Root/HUD/goblin");
		GameHost.Wait(4);
		Coins(470);
		// After the goblin, every live table card shows its face.
		Assert.All(Table().Where(c => !c.killed), c => Assert.True(c.face_visible));
		int left = Table().Count(c => !c.killed);
		TestGame.Click("UI Root/HUD/dwarf");
		GameHost.Wait(4);
		Coins(440);
		// The dwarf bought here removes two live cards.
		Assert.Equal(left - 2, Table().Count(c => !c.killed));
		TestGame.Click("UI Root/HUD/elf");
		// The elf marks cards as viewfinder, and clicking a marked card kills it.
		Card target = Marked("viewfinder").First();
		TestGame.Click(GameHost.PathOf(target.gameObject));
		GameHost.Wait(4);
		Assert.True(target.killed);
		Coins(400);
	}

	[Fact]
	public void StartBoostersLandOnCardsAndOwnedOnesHelp()
	{
		Play(23, u => { u.Items["boost_undo"] = 1; u.Items["boost_highlight_matched"] = 1; }, "booster_1", "booster_2", "booster_3", "booster_4", "booster_5");
		// The deck size is _selected_card_id + 1, so there are 28 cards with these start boosters.
		Assert.Equal(28, Deck()._selected_card_id + 1);
		Card dwarf = Table().Single(c => c.booster == AppConfig.BOOST_TAKE_AWAY_CARDS);
		string open = Deck().slot_1.OpenCardFace();
		// A live activated card is highlighted exactly when it matches the open card.
		Assert.All(Table().Where(c => !c.killed && c.activated), c => Assert.Equal(new CardOperations().CompareCards(open, c.getFace()), c.value_lbl.text.Contains("highlight")));
		int left = Table().Count(c => !c.killed);
		TestGame.Click(GameHost.PathOf(dwarf.gameObject));
		GameHost.Wait(4);
		// This start-booster dwarf removes three live cards, one more than the bought one.
		Assert.Equal(left - 3, Table().Count(c => !c.killed));
		TestGame.Click("deck card(Clone)");
		TestGame.Click("Undo");
		TestGame.Click("deck card(Clone)");
		TestGame.Click("Undo");
		// Two undos with one undo in stock leave the deck at 28 again, and the game and server
		// coins must still agree.
		Assert.Equal(28, Deck()._selected_card_id + 1);
		Assert.Equal(PlayerModel.Instance.player.cash, _user.Cash);
	}

	[Fact]
	public void AnIncidentalBoosterLeftTooLongTakesDeckCards()
	{
		Play(36);
		// Makes up to 40 moves until an incidental bonus appears.
		for (int i = 0; i < 40 && GameObject.Find("bonus(Clone)") == null; i++)
			Move();
		Assert.NotNull(GameObject.Find("bonus(Clone)"));
		int deck = Deck()._selected_card_id;
		GameHost.Wait(12);
		// Left alone for 12 seconds, the bonus goes and takes two deck cards with it.
		Assert.Equal(deck - 2, Deck()._selected_card_id);
		Assert.Null(GameObject.Find("bonus(Clone)"));
	}

	[Fact]
	public void TheEndBoosterOfferSellsExtraCardsOrEndsTheLevel()
	{
		Play(23);
		while (Deck()._selected_card_id >= 0)
			TestGame.Click("deck card(Clone)");
		TestGame.Click("Buy cards");
		// The offer shows 60, the price the Buy below takes: 500 to 440.
		Assert.Contains("60", TestGame.Show());
		TestGame.Click("end booster(Clone)/Buy");
		GameHost.Wait(3);
		Coins(440);
		// Index 4 means five extra cards in the deck.
		Assert.Equal(4, Deck()._selected_card_id);
		while (Deck()._selected_card_id >= 0)
			TestGame.Click("deck card(Clone)");
		TestGame.Click("Buy cards");
		TestGame.Click("end booster(Clone)/End level");
		TestGame.WaitFor(() => GameObject.Find("result(Clone)") != null || GameObject.Find("result mobile(Clone)") != null);
		// Ending the level from the offer counts as a loss.
		Assert.False(LevelModel.Instance.won);
		// nothing in the game hides it: the level's controller is asked as a panel would
		AppConfig.Instance.popupsController.HidePanel("result");
		Assert.True(GameObject.Find("result(Clone)") == null && GameObject.Find("result mobile(Clone)") == null);
	}

	[Fact]
	public void AFailedEndBoosterBuyTakesTheWaitingAwayAndLeavesTheOfferOpen()
	{
		Play(23);
		while (Deck()._selected_card_id >= 0)
			TestGame.Click("deck card(Clone)");
		TestGame.Click("Buy cards");
		// With the server stopped, the Buy fails and the connection message is awaited.
		TestGame.Server.Stop();
		TestGame.Click("end booster(Clone)/Buy");
		TestGame.WaitFor(() => TestGame.Show().Contains("Connection problem"), 5);
		// The waiting overlay is hidden again, the offer stays open and no coins are taken.
		Assert.False(AppConfig.Instance.popupsController.waiting.gameObject.activeSelf);
		Assert.NotNull(GameHost.Find("end booster(Clone)/End level"));
		Assert.Equal(500, PlayerModel.Instance.player.cash);
	}

	[Fact]
	public void PauseResumesTogglesSoundAndExitGoesBackToTheMapAsAFail()
	{
		Play(23);
		TestGame.Click("UI Root/HUD/Pause");
		Assert.True(LevelModel.Instance.is_paused);
		TestGame.Click("pause(Clone)/Resume");
		Assert.False(LevelModel.Instance.is_paused);
		TestGame.Click("UI Root/HUD/Sound");
		Assert.False(AppModel.Instance.Sound);
		TestGame.Click("UI Root/HUD/Music");
		Assert.False(AppModel.Instance.Music);
		TestGame.Click("UI Root/HUD/Add coins");
		Assert.Contains("Get coins", TestGame.Show());
		TestGame.Click("UI Root/HUD/Exit");
		TestGame.Click("exit(Clone)/Exit now");
		TestGame.WaitFor(() => Application.loadedLevelName == "MapScene");
		// The exit is expected to reach the server as a stat containing "exit".
		TestGame.WaitFor(() => TestGame.Server.State.Stats.Any(s => s.Contains("exit")));
		// Reads LevelModel's private DataUpdate delegate: after the exit, no handler may still
		// belong to a HUDGame. A null delegate counts as no handlers.
		Delegate handlers = (Delegate)typeof(LevelModel).GetField("DataUpdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LevelModel.Instance);
		Assert.DoesNotContain(handlers == null ? new Delegate[0] : handlers.GetInvocationList(), d => d.Target is HUDGame);
	}

	[Fact]
	public void AFriendOffersTwoDeckCards()
	{
		GameServer server = TestGame.Fresh(6);
		Facebook.testReset();
		// Sets the friend bonus day to the server's current day count; for example, Now 172800
		// gives day 2 at 86400 seconds a day.
		server.State.Facebook(ServerState.PlayerFbId).BonusDay = (int)(server.Now / 86400);
		GameHost.Start();
		TestGame.Click("Play");
		TestGame.WaitFor(() => GameObject.Find("Level 6") != null && AppModel.Instance.user_type == "fb");
		// Deals level 6 for the Facebook user, who becomes _user.
		Deal(server.State.Facebook(ServerState.PlayerFbId), 6);
		// level 6's helper comes for sure when three cards are left in the deck
		for (int i = 0; i < 40 && GameObject.Find("friend helper(Clone)") == null; i++)
			TestGame.Click("deck card(Clone)");
		Assert.Equal(3, Deck().NumberOfRemainingCards());
		int top = Deck()._selected_card_id;
		TestGame.Click("friend helper(Clone)/Receive");
		GameHost.Wait(2);
		// Receive puts two cards on the deck, moving the top index up by 2.
		Assert.Equal(top + 2, Deck()._selected_card_id);
		Assert.True(LevelModel.Instance.has_friend_helped);
	}

	[Fact]
	public void ThePermanentBoosterPanelSellsWithCoins()
	{
		User u = _user = MapTests.ToMap(12);
		// nothing in the game opens it: the map's controller is asked as a permanent booster button would
		((PopUpsController)UnityEngine.Object.FindObjectOfType(typeof(PopUpsController))).ShowPanel(new ClickSenderEvent { panel_id = "permanent_booster", id = AppConfig.BOOST_PERMANENT_WIZARD });
		GameHost.Wait(1);
		TestGame.Click("permanent booster(Clone)/play_btn");
		GameHost.Wait(1);
		// The cash must be 300 afterwards, both in the game and on the server.
		Coins(300);
		Assert.Equal(1, u.Items[AppConfig.BOOST_PERMANENT_WIZARD]);
	}
}
