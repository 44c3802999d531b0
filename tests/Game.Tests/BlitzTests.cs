using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// Blitz (level 11 of the server stand-in): 7 columns whose front card alone plays, key cards opening the deck's slots 2
// and 3, the time line adding time, the level clock ending the level, the dragon and the viking.
public class BlitzTests
{
	static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	static Card[] StartBlitz(out User user)
	{
		user = MapTests.ToMap(11);
		TestGame.Click("Level 11");
		GameHost.Wait(1);
		TestGame.Click("Play");
		TestGame.WaitFor(() => Application.loadedLevelName == "LevelScene");
		GameHost.Wait(5);
		return Find<TableCardsContainer>().Cards();
	}

	static Card[] Fronts(Card[] cards) { return cards.Where(c => c.activated && !c.killed).ToArray(); }

	[Fact]
	public void BlitzLevelPlaysFromTheColumnsToTheBlitzResult()
	{
		User user;
		Card[] cards = StartBlitz(out user);
		Deck deck = Find<Deck>();
		LevelTime clock = Find<LevelTime>();
		Assert.Equal(35, cards.Length);
		// Seven distinct iks values among the front cards means one playable card per column.
		Assert.Equal(7, Fronts(cards).Select(c => c.iks).Distinct().Count());
		Assert.Equal(2, cards.Count(c => c.Key));
		Assert.InRange(clock.totalTimeLeft, 80f, 90f);

		Card covered = cards.First(c => !c.activated);
		TestGame.Click(covered.name);
		Assert.False(covered.killed);

		// a front card that matches an open slot, else a deck card, while there is one
		for (int moves = 0; moves < 100 && Application.loadedLevelName == "LevelScene" && !LevelModel.Instance.is_paused; moves++) {
			// A nonzero CheckComparedCards result is taken to mean the card fits an open slot.
			Card c = Fronts(cards).FirstOrDefault(x => deck.CheckComparedCards(x) != 0);
			int score = LevelModel.Instance.score;
			if (c != null) {
				TestGame.Click(c.name);
				Assert.True(c.killed);
				// Each played card must add at least 15 to the score.
				Assert.True(LevelModel.Instance.score >= score + 15);
			} else if (deck._selected_card_id > -1) {
				TestGame.Click("deck card(Clone)");
			} else break;
		}
		// If cards are left, the level ends on the clock: the test waits out the time left plus
		// one second, then ends the level.
		if (cards.Any(c => !c.killed)) {
			GameHost.Wait(clock.totalTimeLeft + 1);
			TestGame.Click("End level");
		}
		TestGame.WaitFor(() => GameHost.Find("Continue") != null);
		// The result text shows the time left rounded to whole seconds, for example 41.7 as 42.
		int left = Mathf.RoundToInt(LevelModel.Instance.totalLevelTimeLeft);
		Assert.Contains("Score " + LevelModel.Instance.score + " with " + left + " seconds left", TestGame.Show());
		Assert.Equal(LevelModel.Instance.score >= 300, LevelModel.Instance.won);
		// A win opens level 12 on the server; a loss keeps the max level at 11.
		Assert.Equal(LevelModel.Instance.won ? 12 : 11, user.MaxLevel);
	}

	static readonly string[] Ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

	[Fact]
	public void KeyCardsOpenSlotsAndPassingTheTimeLineAddsTheTimeBonus()
	{
		User user;
		Card[] cards = StartBlitz(out user);
		Deck deck = Find<Deck>();
		LevelTime clock = Find<LevelTime>();
		Transform line = Find<TimeLine>().transform;
		float lineY = line.localPosition.y;
		int keys = 0;
		// every column eaten from the top to below the time line, each card made to match the open card
		Card c;
		// Loops while some front card's igrek plus half the card height lies above the line's
		// starting y.
		while ((c = Fronts(cards).FirstOrDefault(x => x.igrek + AppConfig.Instance.card_height / 2 > lineY)) != null) {
			// Sets the face one rank above slot 1's open card, with K wrapping to A. For example,
			// open "10" is index 9, so the card becomes "J".
			c.AddCardFace(Ranks[(System.Array.IndexOf(Ranks, deck.slot_1.OpenCardFace()) + 1) % 13]);
			int deckLeft = deck._selected_card_id, slots = deck.OpenCardsValues().Count;
			float time = clock.totalTimeLeft;
			bool key = c.Key;
			TestGame.Click(c.name);
			Assert.True(c.killed);
			// A key card is expected to use up one deck card and add one open slot.
			if (key) {
				keys++;
				Assert.Equal(deckLeft - 1, deck._selected_card_id);
				Assert.Equal(slots + 1, deck.OpenCardsValues().Count);
			}
			// Once the line stands below its starting y, the click is expected to have added 14 to
			// 15.1 seconds.
			if (line.localPosition.y < lineY) Assert.InRange(clock.totalTimeLeft - time, 14f, 15.1f); // the time bonus
		}
		Assert.True(keys > 0);
		Assert.NotEqual("", deck.slot_2.OpenCardFace());
		Assert.True(line.localPosition.y < lineY);
	}

	[Fact]
	public void VikingClearsTheFrontCardsAndDragonAColumnForCoins()
	{
		User user;
		Card[] cards = StartBlitz(out user);
		Card[] fronts = Fronts(cards);
		TestGame.Click("elf");
		// The elf kills every front card, seven new fronts take their place, and the cash must be
		// 460 afterwards.
		GameHost.Wait(1);
		Assert.All(fronts, c => Assert.True(c.killed));
		Assert.Equal(7, Fronts(cards).Length);
		Assert.Equal(460, user.Cash);

		GameHost.Wait(3);
		TestGame.Click("dwarf");
		GameHost.Wait(1);
		// The dwarf leaves six fronts, one column fewer, and the game and the server must both
		// show 420 coins.
		Assert.Equal(6, Fronts(cards).Length);
		Assert.Equal(420, PlayerModel.Instance.player.cash);
		Assert.Equal(420, user.Cash);
	}
}
