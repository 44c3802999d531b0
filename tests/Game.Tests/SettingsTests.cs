/*
 * Checks the settings popup, the rate-us prompt, the map's connection problem popup and the story
 * panel. Logged captures what the app writes to the console during one action, so the e-mail
 * composer, review prompt and quit calls can be checked as text. Each test starts from
 * MapTests.ToMap(3), and some stop the server to force failures.
 */
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The settings dialog (language, contact, quit, more games), rate us, the connection problem on the map, the story.
public class SettingsTests
{
	// What the phone stand-ins (e-mail composer, review prompt, Quit) log while the action runs.
	static string Logged(Action action)
	{
		// The original writer is kept so that the finally block can restore it, even when the
		// action throws.
		TextWriter was = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try { action(); } finally { System.Console.SetOut(was); }
		return log.ToString();
	}

	static void OpenSettings()
	{
		TestGame.Click("Settings");
		GameHost.Wait(0.5f);
	}

	[Fact]
	public void AFlagRestartsTheGameInItsLanguage()
	{
		MapTests.ToMap(3);
		// Waits for the levels_version preference, so the language switch does not race the levels
		// still loading.
		TestGame.WaitFor(() => PlayerPrefs.HasKey("levels_version"));
		OpenSettings();
		// Choosing a flag stores the language under a versioned key and returns to the login
		// screen. The map then shows its texts in that language.
		TestGame.Click("flag de");
		GameHost.Wait(1);
		Assert.Equal("de", PlayerPrefs.GetString("s_t_lang" + AppConfig.Instance.app_version));
		Assert.Contains("[Login/registerUser/Guest] Guest", TestGame.Show());

		TestGame.Click("Guest");
		TestGame.WaitFor(() => GameHost.Find("Level 3") != null);
		Assert.Equal("de", TextUtil.Instance.current_language);
		Assert.Contains("[de] Full", TestGame.Show());
		Assert.Contains("flag de", TestGame.Show());
	}

	[Fact]
	public void ContactUsWritesToSupportAndQuitQuits()
	{
		MapTests.ToMap(3);
		OpenSettings();
		string log = Logged(() => TestGame.Click("Contact us"));
		Assert.Contains("e-mail composer to support@cardgame.example: Mobile App feedback from Guest (" + PlayerModel.Instance.player.user_id + ")", log);
		// Quit is checked only through the log line, with Logged capturing it.
		Assert.Contains("[Application] Quit", Logged(() => TestGame.Click("Quit")));
	}

	[Fact]
	public void MoreGamesShowsTheCrossPromoUntilClosed()
	{
		MapTests.ToMap(3);
		OpenSettings();
		TestGame.Click("More games");
		GameHost.Wait(1);
		// The settings popup is closed when the cross promo opens.
		Assert.Null(GameObject.Find("settings(Clone)"));
		Assert.Contains("[Pop ups panel/cross promo(Clone)/Play]", TestGame.Show());
		Assert.Contains("Try Another Game!", TestGame.Show());
		TestGame.Click("cross promo(Clone)/Close");
		GameHost.Wait(1);
		Assert.DoesNotContain("cross promo", TestGame.Show());
	}

	[Fact]
	public void RateUsIsOfferedAfterEveryTenthLevelUntilRated()
	{
		MapTests.ToMap(11);
		Assert.DoesNotContain("rate us", TestGame.Show());
		// Reloading the map with current level 10 makes the map treat this as a return from a
		// tenth level, which offers rate us.
		LevelModel.Instance.current_level = 10; // back from level 10, as the Result panel leaves it
		Application.LoadLevel("MapScene");
		TestGame.WaitFor(() => GameHost.Find("rate us(Clone)/Rate") != null, 5);
		Assert.Contains("review prompt", Logged(() => TestGame.Click("Rate")));
		// After Rate stores ratedUs as 1, the next map load shows no rate us prompt.
		Assert.Equal(1, PlayerPrefs.GetInt("ratedUs"));

		Application.LoadLevel("MapScene");
		TestGame.WaitFor(() => GameHost.Find("Level 11") != null);
		Assert.DoesNotContain("rate us", TestGame.Show());
	}

	[Fact]
	public void ConnectionProblemOnTheMapCloses()
	{
		MapTests.ToMap(3);
		TestGame.Server.Stop();
		// With the server stopped, moving the refill time half a second ahead forces a refresh
		// that fails and brings up the popup.
		ChronoModel.Instance.life_refill_time = ChronoModel.Instance.current_time + 0.5; // a lives refresh that fails
		TestGame.WaitFor(() => GameObject.Find("connection problem(Clone)") != null, 5);
		Assert.Contains("Please check your internet connection", TestGame.Show());
		TestGame.Click("connection problem(Clone)/Close");
		Assert.DoesNotContain("Please check your internet connection", TestGame.Show());
		Assert.NotNull(GameHost.Find("Level 3"));
	}

	[Fact]
	public void StoryShowsItsDownloadedPicturesAndReturnsToTheMap()
	{
		MapTests.ToMap(3);
		TestGame.Click("Story");
		// Waits until the first picture is shown at its downloaded size.
		TestGame.WaitFor(() => TestGame.Show().Contains("picture 1 of 4: 320x200"), 5);
		Assert.Contains("Long ago, the animals of the savanna played cards every night.", TestGame.Show());
		for (int n = 1; n <= 4; n++)
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "story_" + n + ".png")));
		// On the first picture there is no Left button.
		Assert.Null(GameHost.Find("StoryPanel/Left"));

		TestGame.Click("Right");
		GameHost.Wait(1);
		Assert.Contains("picture 2 of 4: 320x200", TestGame.Show());
		TestGame.Click("Left");
		GameHost.Wait(1);
		Assert.Contains("picture 1 of 4", TestGame.Show());

		TestGame.Click("Close");
		TestGame.WaitFor(() => GameHost.Find("Level 3") != null);
		Assert.Null(GameObject.Find("StoryPanel"));
	}

	[Fact]
	public void AStoryPictureAskedForWhileAnotherDownloadsKeepsItsOwnImage()
	{
		MapTests.ToMap(3);
		TestGame.Click("Story");
		TestGame.WaitFor(() => TestGame.Show().Contains("picture 1 of 4: 320x200"), 5);
		string second = Path.Combine(Application.persistentDataPath, "story_2.png");
		byte[] two = File.ReadAllBytes(second);
		// Deleting picture 1 forces it to download again, while picture 2 stays cached.
		File.Delete(Path.Combine(Application.persistentDataPath, "story_1.png"));
		StoryImg img = GameObject.Find("StoryPanel").GetComponent<StoryPanel>()._imgs[0];
		img.DownloadImg(1); // downloads again
		img.DownloadImg(2); // cached: shown at once
		GameHost.Wait(2);
		// Picture 2's file must be byte-for-byte unchanged after picture 1's download completes.
		Assert.Equal(two, File.ReadAllBytes(second));
	}

	[Fact]
	public void TheStoryOpensAndClosesWhenItsPicturesCannotBeDownloaded()
	{
		MapTests.ToMap(3);
		// With the server stopped, the story must not stay on Loading... and must still close.
		TestGame.Server.Stop();
		TestGame.Click("Story");
		GameHost.Wait(2);
		Assert.DoesNotContain("Loading...", TestGame.Show());
		TestGame.Click("Close");
		TestGame.WaitFor(() => GameObject.Find("StoryPanel") == null, 5);
	}
}
