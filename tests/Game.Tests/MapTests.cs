/*
 * Puts a returning guest on the level map and checks what the map shows and does. ToMap prepares
 * the guest on the server with the daily bonus already taken, optionally edits the record, then
 * logs in and waits for the highest level's placeholder. The tests compare the screen dump and HUD
 * labels against the player, level and app models and against the server's user record. This
 * covers booster charges, lives, area claims, the jeep, and where backgrounds are saved.
 */
using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The map of a returning guest: level placeholders, HUD, pre-level panel and boosters, lives refresh, area claim, jeep.
public class MapTests
{
	// A returning guest (seeded on the server before login, today's daily bonus already taken) who lands on the map.
	public static User ToMap(int maxLevel, Action<User> seed = null)
	{
		GameServer server = TestGame.Fresh(maxLevel);
		User u = server.State.Guest(SystemInfo.deviceUniqueIdentifier);
		// Sets the bonus day to today's day number (seconds since the epoch divided by 86400), so
		// the daily bonus popup does not block the map.
		u.BonusDay = (int)(server.Now / 86400);
		// The seed runs before GameHost.Start, so the client reads the edited record at login.
		if (seed != null)
			seed(u);
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		TestGame.WaitFor(() => GameHost.Find("Level " + maxLevel) != null);
		return u;
	}

	/// <summary>
	/// Reads the identifier that the booster's click sender carries, which is compared with the
	/// booster names sent with Play.
	/// </summary>
	static string Item(GameObject go) { return go.GetComponent<ClickSender>().click_sender_event.id; }

	[Fact]
	public void MapShowsLevelsUpToTheMaxWithStarsAndTheHud()
	{
		ToMap(3);
		string screen = TestGame.Show();
		Assert.Contains("[Map panel/levelsContainer/Level 1] ** | 1", screen);
		Assert.Contains("[Map panel/levelsContainer/Level 2] ** | 2", screen);
		Assert.Contains("[Map panel/levelsContainer/Level 3] current | 3", screen);
		Assert.DoesNotContain("Level 4", screen);
		Assert.Equal("500", GameObject.Find("HUD/coins").GetComponent<UILabel>().text);
		Assert.Equal("5", GameObject.Find("HUD/lives").GetComponent<UILabel>().text);
		Assert.Contains("Full", screen);
	}

	[Fact]
	public void SoundToggleIsKeptInPreferences()
	{
		ToMap(3);
		Assert.Null(GameObject.Find("HUD/Sound/cross"));
		TestGame.Click("Sound");
		Assert.False(AppModel.Instance.Sound);
		Assert.NotNull(GameObject.Find("HUD/Sound/cross"));
		// The preference key carries the app version, so a different version reads a separate
		// setting.
		Assert.Equal("off", PlayerPrefs.GetString("s_t_sound" + AppConfig.Instance.app_version));

		// Restarting the engine shows that the sound setting is read back from preferences, while
		// music stays on.
		Engine.Reset();
		GameHost.Start();
		Assert.False(AppModel.Instance.Sound);
		Assert.True(AppModel.Instance.Music);
	}

	[Fact]
	public void TappingALevelOpensItsPreLevelPanel()
	{
		ToMap(3);
		TestGame.Click("Level 2");
		GameHost.Wait(1);
		string screen = TestGame.Show();
		// Searches only after "texts:", so "Level 2" must appear among the panel's texts, not
		// merely as the map placeholder.
		Assert.Contains("Level 2", screen.Substring(screen.IndexOf("texts:")));
		Assert.Contains("[Pop ups panel/pre-level(Clone)/Play] Play", screen);
		Assert.Equal(2, LevelModel.Instance.current_level);
	}

	[Fact]
	public void WithNoLivesTappingALevelOffersLives()
	{
		// Zero lives are set on the server before login, using the server's clock.
		ToMap(3, u => u.SetLives(0, TestGame.Server.Now));
		Assert.Equal("0", GameObject.Find("HUD/lives").GetComponent<UILabel>().text);
		TestGame.Click("Level 3");
		GameHost.Wait(1);
		string screen = TestGame.Show();
		Assert.Contains("Get lives", screen);
		Assert.Contains("Refill your lives", screen);
		Assert.DoesNotContain("pre-level(Clone)/Play", screen);
	}

	/// <summary>
	/// Selecting boosters charges only the client-side cash, and deselecting refunds it. From 500,
	/// two selections leave 420. Deselecting booster_2 returns to 460, so each costs 40 here. The
	/// server is charged and a life is taken only when Play is sent.
	/// </summary>
	[Fact]
	public void BoostersAreChargedOnSelectRefundedOnDeselectAndSentWithPlay()
	{
		User u = ToMap(3);
		TestGame.Click("Level 3");
		GameHost.Wait(1);
		TestGame.Click("booster_1");
		TestGame.Click("booster_2");
		Assert.Equal(420, PlayerModel.Instance.player.cash);
		Assert.Equal("420", GameObject.Find("HUD/coins").GetComponent<UILabel>().text);
		Assert.NotNull(GameObject.Find("booster_1/selected"));
		TestGame.Click("booster_2");
		Assert.Equal(460, PlayerModel.Instance.player.cash);
		Assert.Null(GameObject.Find("booster_2/selected"));
		// The server's cash is still untouched before Play.
		Assert.Equal(500, u.Cash);

		string chosen = Item(GameHost.Find("booster_1"));
		TestGame.Click("Play");
		// Play is confirmed by the server taking a life.
		TestGame.WaitFor(() => u.Lives < 5);
		GameHost.Wait(1);
		Assert.Equal(460, u.Cash);
		Assert.Equal(4, u.Lives);
		Assert.Equal(4, PlayerModel.Instance.player.lives);
		Assert.Equal(460, PlayerModel.Instance.player.cash);
		Assert.Equal(new[] { chosen }, LevelModel.Instance.prelevel_boosters.Select(b => b.name));
	}

	[Fact]
	public void TheExtraTimeBoosterHiddenOnUntimedLevelsIsChargedOnceOnATimedOne()
	{
		// Level 41 is timed. Opening and closing Level 40 twice must not affect the timed level's
		// booster, which then charges once: 500 → 450.
		ToMap(41);
		TestGame.WaitFor(() => GameHost.Find("Level 40") != null);
		for (int i = 0; i < 2; i++) {
			TestGame.Click("Level 40");
			GameHost.Wait(1);
			TestGame.Click("pre-level(Clone)/Close");
			GameHost.Wait(1);
		}
		TestGame.Click("Level 41");
		GameHost.Wait(1);
		TestGame.Click("booster_6");
		Assert.Equal(450, PlayerModel.Instance.player.cash);
	}

	[Fact]
	public void TooFewCoinsForABoosterOpensTheCoinsShop()
	{
		ToMap(3, u => u.Cash = 30);
		TestGame.Click("Level 3");
		GameHost.Wait(1);
		TestGame.Click("booster_1");
		GameHost.Wait(1);
		Assert.Contains("Get coins", TestGame.Show());
		Assert.Null(GameObject.Find("booster_1/selected"));
		Assert.Equal(30, PlayerModel.Instance.player.cash);
	}

	[Fact]
	public void LivesAreRefreshedFromTheServerWhenTheRefillTimeRunsOut()
	{
		// The server starts with 3 lives, so the map shows the countdown.
		User u = ToMap(3, x => x.SetLives(3, TestGame.Server.Now));
		Assert.Equal("3", GameObject.Find("HUD/lives").GetComponent<UILabel>().text);
		Assert.Contains("Next life in", TestGame.Show());
		u.SetLives(5, TestGame.Server.Now);
		// Moves the refill moment one second ahead, so the client refreshes lives from the server,
		// which now holds 5.
		ChronoModel.Instance.life_refill_time = ChronoModel.Instance.current_time + 1;
		TestGame.WaitFor(() => PlayerModel.Instance.player.lives == 5, 5);
		GameHost.Wait(0.5f);
		Assert.Equal("5", GameObject.Find("HUD/lives").GetComponent<UILabel>().text);
		Assert.Contains("Full", TestGame.Show());
	}

	[Fact]
	public void TheNextAreaIsClaimedWhenTheLastOwnedLevelIsWon()
	{
		// Seeds a score and star for level 10, the last owned level, so the login claims the next
		// area. This raises OwnedAreas to 2 and MaxLevel to 11.
		User u = ToMap(10, x => { x.Scores.Add(100); x.Stars.Add(1); });
		TestGame.WaitFor(() => GameHost.Find("Level 11") != null);
		Assert.Equal(2, u.OwnedAreas);
		Assert.Equal(11, u.MaxLevel);
		Assert.Equal(11, PlayerModel.Instance.player.max_level);
		Assert.True(AppModel.Instance.areas_library[1].owned);
		Assert.Contains("[Map panel/levelsContainer/Level 10] * | 10", TestGame.Show());
	}

	[Fact]
	public void AfterTheLastLevelNewLevelsAreComingSoon()
	{
		// With level 100 also won, the map offers no further level, and MaxLevel stays 100.
		User u = ToMap(100, x => { x.Scores.Add(100); x.Stars.Add(3); });
		TestGame.WaitFor(() => TestGame.Show().Contains("New levels coming soon"));
		Assert.Contains("You have played every level.", TestGame.Show());
		Assert.Equal(10, u.OwnedAreas);
		Assert.Equal(100, PlayerModel.Instance.player.max_level);
	}

	[Fact]
	public void ANewlyReachedLevelIsRevealedByTheJeep()
	{
		GameServer server = TestGame.Fresh(3);
		server.State.Guest(SystemInfo.deviceUniqueIdentifier).BonusDay = (int)(server.Now / 86400);
		// Set before the start, so the map plays the jeep animation and then clears the flag.
		LevelModel.Instance.has_advanced_level = true;
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		// Polls every tenth of a second for up to about ten seconds until the jeep appears.
		for (float t = 0; t < 10 && GameObject.Find("jeep(Clone)") == null; t += 0.1f)
			GameHost.Wait(0.1f);
		Assert.NotNull(GameObject.Find("jeep(Clone)"));
		Assert.False(LevelModel.Instance.has_advanced_level);
		TestGame.WaitFor(() => GameObject.Find("jeep(Clone)") == null, 10);
		Assert.Contains("[Map panel/levelsContainer/Level 3] current | 3", TestGame.Show());
	}

	[Fact]
	public void ALevelBackgroundAskedWhileAMapBackgroundDownloadsIsSavedUnderItsOwnName()
	{
		ToMap(3);
		// Both downloads start back to back, so the level background is requested while the map
		// background is still downloading.
		AppModel.Instance.GetBackgroundIfNeeded();
		AppModel.Instance.GetLevelBackgroundIfNeeded(41);
		GameHost.Wait(2);
		string device = retinaProAtlasController.realDeviceName;
		// Each image must land in its own folder under its own name.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "MapBackgrounds_07_2015", device, "map_3.jpg")));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "LevelsBackgrounds", device, "zone-3.jpg")));
	}
}
