/*
 * Plays the puzzle level end to end through clicks, reading state back from the text screen dump
 * and from the game's models. The screen readers (Open, Faces, DeckLeft) parse that dump with
 * regular expressions. Move and Until drive play the way a player would: Move picks one legal
 * click from the current screen, and Until repeats a step until a condition holds. LevelOne resets
 * the server, seeds the random generator and logs in as a new guest, and Deal clicks through the
 * two popups. Every test runs LevelOne or MapTests.ToMap first, then Deal when it needs the cards
 * on the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The puzzle level: the deal, table cards, the deck, the joker, tasks, winning and losing.
public class LevelTests
{
	/// <summary>
	/// Path prefix shared by every clickable table card; a card's index in the level's card list is
	/// appended to it.
	/// </summary>
	const string Table = "Game/Table_with_cards/cards/card_";
	/// <summary>
	/// Ranks in order, so each rank's index is its distance from A; "JO" is deliberately absent and
	/// handled apart.
	/// </summary>
	static readonly string[] Ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

	// One rank up or down, K next to A; the joker matches all.
	static bool Adjacent(string face, string open)
	{
		// IndexOf gives -1 for anything not in Ranks, such as "" for a face-down card or "JO".
		int i = Array.IndexOf(Ranks, face), j = Array.IndexOf(Ranks, open);
		// With a joker involved, any real rank or a joker face matches, but "" does not. For
		// example, face "5" on open "JO" gives i=4, so true; face "" on open "JO" gives i=-1, so
		// false.
		if (face == "JO" || open == "JO") return i >= 0 || face == "JO";
		// A difference of 12 is the K/A wrap: "K" is index 12 and "A" is index 0. "2" against "4"
		// gives 2 and does not match.
		int d = Math.Abs(i - j);
		return i >= 0 && j >= 0 && (d == 1 || d == 12);
	}

	/// <summary>
	/// Captures the token after "open card" on its own line; yields "" when the screen has no such
	/// line.
	/// </summary>
	static string Open() { return Regex.Match(TestGame.Show(), @"^\s*open card (\S*)$", RegexOptions.Multiline).Groups[1].Value; }

	// The clickable table cards as the player sees them: path, face ("" when face down).
	static Dictionary<string, string> Faces()
	{
		// Keys are card paths and values are faces. Any token that is neither a rank nor "JO"
		// becomes "", marking the card as face down. ToDictionary throws if the same path shows
		// twice.
		return Regex.Matches(TestGame.Show(), @"\[(" + Table + @"\d+)\] ?(\S*)").Cast<Match>().ToDictionary(m => m.Groups[1].Value,
			m => Ranks.Contains(m.Groups[2].Value) || m.Groups[2].Value == "JO" ? m.Groups[2].Value : "");
	}

	/// <summary>
	/// Prefixing "0" turns a missing deck line into 0 and leaves a real count unchanged ("05"
	/// parses as 5).
	/// </summary>
	static int DeckLeft() { return int.Parse("0" + Regex.Match(TestGame.Show(), @"^\s*deck (\d+)$", RegexOptions.Multiline).Groups[1].Value); }
	/// <summary>
	/// GameHost.Find is tried first, and GameObject.Find is used only when it returns null.
	/// </summary>
	static Card CardAt(string path) { return (GameHost.Find(path) ?? GameObject.Find(path)).GetComponent<Card>(); }
	static int Streak() { return GameObject.Find("Game/streak").GetComponent<SeriesCounter>().streak; }
	static bool Has(string name) { return GameHost.Find(name) != null; }

	// Steps until the condition holds (at most max steps).
	static void Until(Func<bool> done, Action step, int max = 150)
	{
		// The condition is checked before each step, so a condition that already holds costs no
		// step.
		for (int i = 0; !done(); i++) {
			// The assertion fails on the step after max steps, printing the screen so the stuck
			// state can be seen.
			Assert.True(i < max, "stuck in\n" + TestGame.Show());
			step();
		}
	}

	// A new guest goes straight to level 1 (a seeded deal).
	static GameServer LevelOne(int seed = 1)
	{
		GameServer server = TestGame.Fresh();
		// The seed is set before GameHost.Start, so the same seed yields the same deal. The tests
		// that assert counts or a chest rely on this.
		UnityEngine.Random.InitState(seed);
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		// Waits until the level scene has loaded; the tutorial popup is then on screen with the
		// game paused.
		TestGame.WaitFor(() => Application.loadedLevelName == "LevelScene");
		GameHost.Wait(1);
		return server;
	}

	// The tutorial popup's and the task panel's Play; the cards are dealt.
	static void Deal()
	{
		// Both Plays are needed: the tutorial's Play opens the task panel, and the task panel's
		// Play starts the level.
		TestGame.Click("tutorial(Clone)/Play");
		TestGame.WaitFor(() => Has("task panel(Clone)/Play"));
		TestGame.Click("task panel(Clone)/Play");
		// Five seconds lets the cards finish moving to their layout positions.
		GameHost.Wait(5);
	}

	// One move as a player would: a face-up table card one rank away, else the deck, the joker, extra cards; returns what was clicked.
	static string Move()
	{
		// Read once, so every table card is compared against the same open card.
		string open = Open();
		// Face-down cards carry "", which Adjacent never matches, so only face-up cards one rank
		// away are chosen. The first such key in dictionary order wins.
		string card = Faces().Where(f => Adjacent(f.Value, open)).Select(f => f.Key).FirstOrDefault();
		// Without a table match, falls back in this fixed order to whichever control is present:
		// deck card, joker, the end booster's Buy, then Buy cards.
		string click = card ?? new[] { "deck card(Clone)", "Game/Deck/jokers/joker", "end booster(Clone)/Buy", "Buy cards" }.FirstOrDefault(Has);
		Assert.True(click != null, "no move in\n" + TestGame.Show());
		TestGame.Click(click);
		// Buy cards opens a popup, so it gets a longer wait than a card move.
		GameHost.Wait(click == "Buy cards" ? 1 : 0.5f);
		return click;
	}

	/// <summary>
	/// Before Play, the level is paused and the cards exist with the level's faces and goals but
	/// sit away from their layout positions. After both Plays, they are in place.
	/// </summary>
	[Fact]
	public void LevelOneDealsItsLayoutAfterTheTutorialAndTheTaskPanel()
	{
		LevelOne();
		LevelVO level = LevelModel.Instance.level;
		Assert.Contains("Clear all the goal cards to finish the level.", TestGame.Show());
		Assert.True(LevelModel.Instance.is_paused);
		Assert.Equal(10, level.cards.Count);
		Assert.Equal(level.cards.Count, Faces().Count);
		// The shown deck count is one less than the level's deck size, since one card is already
		// open.
		Assert.Contains("deck " + (level.cards_deck - 1), TestGame.Show());
		Assert.Contains(Open(), Ranks);
		for (int i = 0; i < level.cards.Count; i++) {
			Card c = CardAt(Table + i);
			Assert.Equal(level.cards[i].face_up, c.face_visible);
			Assert.Equal(level.cards[i].goal, c.Goal());
			// Positions must still differ here; this is what shows that the cards have yet to move
			// into their layout.
			Assert.NotEqual(new Vector3(level.cards[i].iks, level.cards[i].igrek, 0f), c.transform.localPosition);
		}

		TestGame.Click("tutorial(Clone)/Play");
		TestGame.WaitFor(() => Has("task panel(Clone)/Play"));
		Assert.Contains("Collect all goal cards", TestGame.Show());
		Assert.DoesNotContain("tutorial(Clone)", TestGame.Show());
		TestGame.Click("task panel(Clone)/Play");
		GameHost.Wait(5);
		Assert.False(LevelModel.Instance.is_paused);
		Assert.Contains("goal cards 1", TestGame.Show());
		for (int i = 0; i < level.cards.Count; i++)
			Assert.Equal(new Vector3(level.cards[i].iks, level.cards[i].igrek, 0f), CardAt(Table + i).transform.localPosition);
	}

	/// <summary>
	/// A card that is not adjacent only shakes, leaving the open card, score and table unchanged.
	/// Playing adjacent cards moves them to the open slot and uncovers the cards beneath.
	/// </summary>
	[Fact]
	public void ACardOneRankAwayFliesToTheSlotUncoveringCardsAndAWrongOneShakes()
	{
		LevelOne();
		Deal();
		// Draws from the deck at most 19 times, until some face-up table card does not match the
		// open card, so a wrong click is possible.
		for (int n = 0; n < 19 && !Faces().Values.Any(f => f != "" && !Adjacent(f, Open())); n++)
			TestGame.Click("deck card(Clone)");
		string open = Open(), wrong = Faces().First(f => f.Value != "" && !Adjacent(f.Value, open)).Key;
		TestGame.Click(wrong);
		// The shake shows as an iTween component on the clicked card.
		Assert.NotNull(GameObject.Find(wrong).GetComponent<iTween>());
		Assert.Equal(open, Open());
		Assert.Equal(0, LevelModel.Instance.score);
		Assert.True(Faces().ContainsKey(wrong));

		// plays until a face-down card is uncovered; each table card played becomes the open card with points and streak
		Card[] cards = Enumerable.Range(0, 10).Select(i => CardAt(Table + i)).ToArray();
		// Stops at the first card whose visibility differs from how it was dealt, that is, once a
		// face-down card has been turned.
		Until(() => cards.Any(c => c.face_visible != c.initially_face_visible), () => {
			int score = LevelModel.Instance.score, streak = Streak();
			Dictionary<string, string> before = Faces();
			string played = Move();
			// Deck, joker and booster clicks are not checked here; only table plays must raise
			// score and streak.
			if (!played.StartsWith(Table)) return;
			Assert.Equal(before[played], Open());
			Assert.False(Faces().ContainsKey(played));
			Assert.True(LevelModel.Instance.score > score, "score " + LevelModel.Instance.score);
			Assert.Equal(streak + 1, Streak());
		});
		// Among cards still on the table, a card is face up and active exactly when no other
		// remaining card lists it in childs_ids.
		foreach (Card c in cards.Where(c => !c.killed))
			Assert.Equal(!cards.Any(o => !o.killed && o.childs_ids.Contains(c.id)), c.face_visible && c.activated);
	}

	/// <summary>
	/// A deck draw replaces the open card and zeroes the streak. Emptying the deck offers Buy
	/// cards, whose end booster charges coins and adds five cards.
	/// </summary>
	[Fact]
	public void TheDeckOpensItsTopCardResettingTheStreakAndItsLastCardOffersExtraCards()
	{
		LevelOne();
		Deal();
		// A streak must be running first, so the reset to zero can be observed.
		Until(() => Streak() > 0, () => Move());
		string top = CardAt("deck card(Clone)").getFace();
		int left = DeckLeft();
		TestGame.Click("deck card(Clone)");
		Assert.Equal(top, Open());
		Assert.Equal(0, Streak());
		Assert.Equal(left - 1, DeckLeft());

		// Clicks the deck until its top card object is gone, meaning the deck has run out.
		Until(() => !Has("deck card(Clone)"), () => TestGame.Click("deck card(Clone)"));
		Assert.DoesNotContain("deck 0", TestGame.Show());
		TestGame.Click("Buy cards");
		GameHost.Wait(1);
		Assert.Contains("[Pop ups panel/end booster(Clone)/End level] End level", TestGame.Show());
		Assert.Contains("5 more cards", TestGame.Show());
		TestGame.Click("end booster(Clone)/Buy");
		GameHost.Wait(2);
		// The cash after the booster purchase matches in both the player model and the HUD text.
		Assert.Equal(440, PlayerModel.Instance.player.cash);
		Assert.Contains("coins 440", TestGame.Show());
		Assert.False(LevelModel.Instance.is_paused);
		Assert.Equal(5, DeckLeft());
		top = CardAt("deck card(Clone)").getFace();
		TestGame.Click("deck card(Clone)");
		Assert.Equal(top, Open());
	}

	/// <summary>
	/// Clicking the joker makes "JO" the open card and uses up the joker. Any face-up table card
	/// then plays onto it and starts a streak of 1.
	/// </summary>
	[Fact]
	public void TheJokerOpensACardThatAnyTableCardMatches()
	{
		LevelOne();
		Deal();
		TestGame.Click("Game/Deck/jokers/joker");
		Assert.Equal("JO", Open());
		Assert.True(GameObject.Find("Game/Deck").GetComponent<Deck>().joker_used);
		Assert.False(Has("Game/Deck/jokers/joker"));
		// Any face-up card is enough here, since Adjacent accepts every rank against "JO".
		KeyValuePair<string, string> card = Faces().First(f => f.Value != "");
		TestGame.Click(card.Key);
		Assert.Equal(card.Value, Open());
		Assert.Equal(1, Streak());
	}

	/// <summary>
	/// Level 3 carries a deck task with value 3. Drawing until fewer than 3 cards remain marks that
	/// task failed on screen.
	/// </summary>
	[Fact]
	public void TheDeckTaskOfLevelThreeFailsWhenTheDeckGoesBelowItsValue()
	{
		MapTests.ToMap(3);
		TestGame.Click("Level 3");
		GameHost.Wait(1);
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => Has("task panel(Clone)/Play"));
		Assert.Contains("Keep at least 3 cards in the deck", TestGame.Show());
		TestGame.Click("task panel(Clone)/Play");
		GameHost.Wait(5);
		Assert.Contains("cards in deck 3", TestGame.Show());
		// Stops as soon as the count drops under 3.
		Until(() => DeckLeft() < 3, () => TestGame.Click("deck card(Clone)"));
		GameHost.Wait(1);
		Assert.Contains("cards in deck 3 failed", TestGame.Show());
	}

	/// <summary>
	/// Playing Move until the result panel appears clears every goal card. The result panel's
	/// stars, score and coins must match the level model, and the server must store the score and
	/// stars and raise MaxLevel to 2.
	/// </summary>
	[Fact]
	public void WinningShowsTheResultSavesOnTheServerAndOpensLevelTwo()
	{
		GameServer server = LevelOne();
		Deal();
		Until(() => Has("result mobile(Clone)/Continue"), () => {
			// While goal cards remain, the task counter keeps showing 1.
			if (LevelModel.Instance.active_goal_cards > 0)
				Assert.Contains("goal cards 1", TestGame.Show());
			Move();
		});
		Assert.Equal(0, LevelModel.Instance.active_goal_cards);
		GameHost.Wait(2);
		string screen = TestGame.Show();
		int stars = LevelModel.Instance.stars, score = LevelModel.Instance.score;
		Assert.InRange(stars, 1, 3);
		Assert.Equal(stars, Regex.Matches(screen, @"^\s*star$", RegexOptions.Multiline).Count);
		// Commas are stripped because the score is shown with digit grouping.
		Assert.Contains("score " + score, screen.Replace(",", ""));
		Assert.Contains("coins " + LevelModel.Instance.gold_won, screen);
		Assert.Matches("Collect all goal cards +done", screen);
		// Index 0 of Scores and Stars is level 1.
		User u = server.State.Find("mobi", PlayerModel.Instance.mobi_id);
		Assert.Equal(score, u.Scores[0]);
		Assert.Equal(stars, u.Stars[0]);
		Assert.Equal(2, u.MaxLevel);

		TestGame.Click("result mobile(Clone)/Continue");
		TestGame.WaitFor(() => GameHost.Find("Level 2") != null);
		Assert.Contains("[Map panel/levelsContainer/Level 2] current | 2", TestGame.Show());
	}

	// The score label's values, each change once, as the player saw them frame by frame.
	class Shown : MonoBehaviour
	{
		public List<int> scores = new List<int>();

		void Update()
		{
			// Assumes the label text is always a plain integer; int.Parse throws otherwise.
			int s = int.Parse(GetComponent<PointsIngame>().number.text);
			// Appends only on a change, so the list holds each distinct shown value in order, even
			// across repeated frames.
			if (scores.Count == 0 || scores[scores.Count - 1] != s) scores.Add(s);
		}
	}

	[Fact]
	public void TheResultAndTheSavedScoreAddTheJokerLeftAndTheLongestStreakToTheShownScore()
	{
		// Seed 8 gives a deal that the Move order clears with the deck empty and the joker unused.
		// The test asserts both.
		GameServer server = LevelOne(8); // the table is cleared after the deck ran out, the joker kept
		Deal();
		Deck deck = GameObject.Find("Game/Deck").GetComponent<Deck>();
		Shown shown = GameObject.Find("Game/points").AddComponent<Shown>();
		int left = 0, jokers = 0;
		// The values are captured before each move, so after the loop they describe the state just
		// before the final move that paused the level.
		Until(() => LevelModel.Instance.is_paused, () => {
			left = DeckLeft();
			jokers = deck.AvailableJokers();
			Move();
		});
		// The deck and table were both empty when play ended.
		Assert.Equal(0, left + LevelModel.Instance.table_remaining_cards);
		Assert.Equal(1, jokers);
		TestGame.WaitFor(() => Has("result mobile(Clone)/Continue"));
		GameHost.Wait(2);
		// the last score shown before the end, the joker's 50 and 20 a card of the longest streak
		int expected = shown.scores[shown.scores.Count - 2] + 50 + LevelModel.Instance.max_streak * 20;
		Assert.Contains("score " + expected, TestGame.Show().Replace(",", ""));
		Assert.Equal(expected, server.State.Find("mobi", PlayerModel.Instance.mobi_id).Scores[0]);
	}

	[Fact]
	public void AWonLevelThatOpensAChestLeavesTheHudWithTheServersCoins()
	{
		// Level 1 is won with random seed 1, as in the LevelOne tests, and the level model must
		// report a chest won. After Continue and the coin animation, the HUD must show the
		// server's cash for the user.
		User user = MapTests.ToMap(8); // 14 stars: level 1 won again with 3 stars opens the first chest (15)
		UnityEngine.Random.InitState(1);
		TestGame.Click("Level 1");
		GameHost.Wait(1);
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => Has("tutorial(Clone)/Play"));
		Deal();
		Until(() => Has("result mobile(Clone)/Continue"), () => Move());
		// Checked on the level model before leaving the result panel.
		Assert.True(LevelModel.Instance.is_treasure_won);
		TestGame.Click("result mobile(Clone)/Continue");
		TestGame.WaitFor(() => GameHost.Find("Level 8") != null);
		// Ten seconds lets the coin animation finish before the HUD label is read.
		GameHost.Wait(10); // the chest's coins fly to the HUD
		Assert.Equal(user.Cash.ToString(), GameObject.Find("HUD/coins").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// Ending the level from the extra-cards popup shows Game over and then a lost result, and the
	/// server records no score. Continue leads back to the same level's pre-level panel.
	/// </summary>
	[Fact]
	public void DeckOutThenEndLevelIsGameOverThenTheResultWhoseRetryRestartsTheLevel()
	{
		GameServer server = LevelOne();
		Deal();
		Until(() => !Has("deck card(Clone)"), () => TestGame.Click("deck card(Clone)"));
		TestGame.Click("Buy cards");
		GameHost.Wait(1);
		TestGame.Click("end booster(Clone)/End level");
		GameHost.Wait(0.5f);
		Assert.Contains("Game over", TestGame.Show());
		TestGame.WaitFor(() => Has("result mobile(Clone)/Continue"));
		GameHost.Wait(2);
		Assert.False(LevelModel.Instance.won);
		Assert.Matches("Collect all goal cards +failed", TestGame.Show());
		// The score list is empty because the level was lost.
		Assert.Empty(server.State.Find("mobi", PlayerModel.Instance.mobi_id).Scores);

		TestGame.Click("result mobile(Clone)/Continue");
		TestGame.WaitFor(() => Has("pre-level(Clone)/Play"));
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => Application.loadedLevelName == "LevelScene");
		Assert.Equal(1, LevelModel.Instance.current_level);
		// The server's lives for the user are read as 3 after the replay starts.
		Assert.Equal(3, (int)server.State.Find("mobi", PlayerModel.Instance.mobi_id).Lives);
	}

	[Fact]
	public void TimeOutOnATimedLevelOffersTimeThenEndLevelIsGameOver()
	{
		MapTests.ToMap(41);
		TestGame.Click("Level 41");
		GameHost.Wait(1);
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => Has("task panel(Clone)/Play"));
		TestGame.Click("task panel(Clone)/Play");
		// Finds the value paired with task type 2 in the level's task list. The test treats that
		// value as the time limit in seconds.
		int seconds = LevelModel.Instance.level.tasks_values[LevelModel.Instance.level.tasks.IndexOf(2)];
		// Five extra seconds makes sure the time has run out before the booster offer is checked.
		GameHost.Wait(seconds + 5);
		Assert.Matches("Buy 30 more seconds", TestGame.Show());
		TestGame.Click("end booster(Clone)/End level");
		TestGame.WaitFor(() => Has("result mobile(Clone)/Continue"));
		GameHost.Wait(2);
		Assert.Matches("Finish within " + seconds + " seconds +failed", TestGame.Show());
	}
}
