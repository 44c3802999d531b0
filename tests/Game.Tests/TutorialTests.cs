/*
 * Tests the tutorials. Most tests reach a level's map entry through MapTests.ToMap, which returns
 * the server's User for cash and item checks. They then click through the pre-level, tutorial and
 * task panels. The checks cover screen text, scene objects, the local models and the server's
 * stored state. TableCardsWith and Hint read the live scene: one counts table cards carrying a
 * mark, the other finds the visible tutorial view.
 */
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The tutorials: the card-type popup, the arrow hints, the in-level and the pre-level booster tutorials, the map arrow.
public class TutorialTests
{
	// From the map, level n through its pre-level panel (a pre-level tutorial, if any, left alone) into the level scene.
	static User PlayLevel(int n)
	{
		User u = MapTests.ToMap(n);
		TestGame.Click("Level " + n);
		// The pre-level panel appears asynchronously after the map click, so the Play button is
		// awaited before it is clicked.
		TestGame.WaitFor(() => GameHost.Find("pre-level(Clone)/Play") != null);
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => Application.loadedLevelName == "LevelScene");
		return u;
	}

	static int TableCardsWith(string mark)
	{
		// Only active cards whose parent is named "cards" count, and the mark must be a whole
		// space-separated word of the label. A label "sand 3" splits into "sand" and "3" and
		// counts for "sand", while "sandy" would not.
		return Object.FindObjectsOfType(typeof(Card)).Cast<Card>().Count(c => c.gameObject.activeInHierarchy && c.transform.parent.name == "cards"
			&& c.value_lbl.text != null && c.value_lbl.text.Split(' ').Contains(mark));
	}

	static TutorialView Hint()
	{
		// Returns null when no tutorial view is active.
		return Object.FindObjectsOfType(typeof(TutorialView)).Cast<TutorialView>().FirstOrDefault(t => t.gameObject.activeInHierarchy);
	}

	[Fact]
	public void CardTypePopupShowsOnTheConfiguredLevelThenTheTaskPanel()
	{
		PlayLevel(22);
		TestGame.WaitFor(() => GameHost.Find("tutorial(Clone)/Play") != null);
		string screen = TestGame.Show();
		Assert.Contains("Sand hides cards.", screen);
		Assert.Contains("[Pop ups panel/tutorial(Clone)/cardContainer/card(Clone)] sand", screen);
		// The sand card must leave the screen text within 3 seconds and come back within 5, so the
		// popup cycles its example card instead of showing it still.
		TestGame.WaitFor(() => !TestGame.Show().Contains("cardContainer/card(Clone)] sand"), 3);
		TestGame.WaitFor(() => TestGame.Show().Contains("cardContainer/card(Clone)] sand"), 5);
		TestGame.Click("tutorial(Clone)/Play");
		GameHost.Wait(1);
		Assert.Null(GameHost.Find("tutorial(Clone)/Play"));
		Assert.NotNull(GameHost.Find("task panel(Clone)/Play"));
	}

	[Fact]
	public void ArrowHintOnLevelOneGoesAwayOnTheNextMove()
	{
		TestGame.Fresh();
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		// Fresh with the default maximum level sends the guest straight into level one, where the
		// goal-cards tutorial opens first.
		TestGame.WaitFor(() => GameHost.Find("tutorial(Clone)/Play") != null);
		Assert.Contains("Goal cards", TestGame.Show());
		TestGame.Click("tutorial(Clone)/Play");
		GameHost.Wait(1);
		TestGame.Click("task panel(Clone)/Play");
		// The hint view can exist before its label is filled, so the wait also requires non-empty
		// text.
		TestGame.WaitFor(() => Hint() != null && !string.IsNullOrEmpty(Hint().label_go.GetComponent<UILabel>().text));
		TutorialView hint = Hint();
		string text = hint.label_go.GetComponent<UILabel>().text;
		// Either of two arrow texts is accepted.
		Assert.True(text == TextUtil.Instance.GetText("arrow_tut_1") || text == TextUtil.Instance.GetText("arrow_tut_2"), text);
		TestGame.Click("Game/Deck/cards/deck card(Clone)");
		GameHost.Wait(1);
		// This relies on Unity's object equality, where a destroyed object compares equal to null,
		// so the next move must have destroyed the hint.
		Assert.True(hint == null);
	}

	[Fact]
	public void InLevelBoosterTutorialCircleCuresTheSandForFree()
	{
		User u = PlayLevel(22);
		TestGame.WaitFor(() => GameHost.Find("tutorial(Clone)/Play") != null);
		TestGame.Click("tutorial(Clone)/Play");
		GameHost.Wait(1);
		TestGame.Click("task panel(Clone)/Play");
		TestGame.WaitFor(() => GameObject.Find("tutorialPanel/tutorialCircle") != null);
		TestGame.WaitFor(() => TestGame.Show().Contains("Clear the sand"), 1);
		Assert.True(TableCardsWith("sand") > 0);
		// The booster stock is recorded before the tutorial circle is used, so the later check can
		// prove that the free use consumed nothing.
		int quantity = AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].quantity;

		TestGame.Click("tutorialPanel/tutorialCircle");
		TestGame.WaitFor(() => TableCardsWith("sand") == 0, 5);
		Assert.Null(GameObject.Find("tutorialPanel"));
		Assert.False(LevelModel.Instance.is_paused);
		Assert.Equal(quantity, AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].quantity);
		// Cash must stay at 500 both in the local player model and on the server.
		Assert.Equal(500, PlayerModel.Instance.player.cash);
		Assert.Equal(500, u.Cash);
		TestGame.Click("Game/Deck/cards/deck card(Clone)");
		// After the tutorial closes, a deck click must still work, showing the level is playable
		// again.
		Assert.Contains("deck 22", TestGame.Show());
	}

	[Theory]
	[InlineData(52, "wax")]
	[InlineData(62, "frozen")]
	public void InLevelCureTutorialPointsAtAndUsesItsOwnCureButton(int n, string cure)
	{
		MapTests.ToMap(n);
		TestGame.Click("Level " + n);
		// a cobweb as well: its cure takes the first cure button, the level's own cure the second
		LevelModel.Instance.level.cards.First(c => !c.goal && !c.wax_mode && !c.ice_mode && !c.wax_cure && !c.ice_cure).cobweb_mode = true;
		TestGame.WaitFor(() => GameHost.Find("pre-level(Clone)/Play") != null);
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => GameHost.Find("tutorial(Clone)/Play") != null);
		TestGame.Click("tutorial(Clone)/Play");
		GameHost.Wait(1);
		HUDGame hud = (HUDGame)Object.FindObjectOfType(typeof(HUDGame));
		// Moving cure_2 to x = 120 gives the circle a known target. With dialogsMulty at 1, the
		// circle is expected at 120 - 302 = -182, to three decimal places.
		hud.cure_2.transform.localPosition = new Vector3(120f, 0f, 0f);
		TestGame.Click("task panel(Clone)/Play");
		TestGame.WaitFor(() => GameObject.Find("tutorialPanel/tutorialCircle") != null);
		Assert.Equal(120f - 302f * AppConfig.Instance.dialogsMulty, GameObject.Find("tutorialPanel/tutorialCircle").transform.localPosition.x, 3);
		GameHost.Wait(0.5f);
		TestGame.Click("tutorialPanel/tutorialCircle");
		GameHost.Wait(2);
		// The cobweb cure on the first button must be untouched, while the level's own cure on the
		// second button is switched off.
		Assert.Equal("cobeweb", GameObject.Find("HUD/cure_1/look").GetComponent<UILabel>().text);
		Assert.StartsWith(cure + " off", GameObject.Find("HUD/cure_2/look").GetComponent<UILabel>().text);
	}

	[Fact]
	public void PreLevelBoosterTutorialSelectsTheBoosterFreeAndItsBoxStartsTheLevel()
	{
		User u = MapTests.ToMap(7);
		TestGame.Click("Level 7");
		// On level 7 the booster tutorial opens over the pre-level panel before Play is pressed.
		TestGame.WaitFor(() => GameObject.Find("tutorialPanel/tutorialCircle") != null);
		Assert.Contains("Strike cards", TestGame.Show());
		TestGame.Click("tutorialPanel/tutorialCircle");
		TestGame.WaitFor(() => GameObject.Find("tutorialPanel/tutorial1Boxes") != null);
		// The booster's box shows 40 and is selected, yet the cash check that follows shows
		// nothing was paid.
		Assert.Contains("[Pop ups panel/pre-level(Clone)/booster_1] 40 | selected", TestGame.Show());
		Assert.Equal(500, PlayerModel.Instance.player.cash);

		TestGame.Click("tutorialPanel/tutorial1Boxes");
		TestGame.WaitFor(() => Application.loadedLevelName == "LevelScene");
		Assert.Equal(7, LevelModel.Instance.current_level);
		// Single also fails if more than one pre-level booster was applied.
		Assert.Equal(AppConfig.BOOST_TAKE_AWAY_CARDS, LevelModel.Instance.prelevel_boosters.Single().name);
		Assert.Equal(500, u.Cash);
		// The server must hold none of this booster, whether the entry is missing or zero.
		Assert.Equal(0, u.Items.TryGetValue(AppConfig.BOOST_TAKE_AWAY_CARDS, out int owned) ? owned : 0);
	}

	[Fact]
	public void MapArrowPointsAtLevelTwoUntilItIsTapped()
	{
		MapTests.ToMap(2);
		// The map arrow's text is part of level 2's entry until that entry is tapped.
		Assert.Contains("[Map panel/levelsContainer/Level 2] current | 2 | Touch here", TestGame.Show());
		TestGame.Click("Level 2");
		GameHost.Wait(1);
		Assert.DoesNotContain("Touch here", TestGame.Show());
	}
}
