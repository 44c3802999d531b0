using GameServerStandIn;
using UnityEngine;
using Xunit;

// The Start scene: the login choice, the probe of the server, the guest's first run.
public class StartTests
{
	[Fact]
	public void StartOffersPlayAndGuest()
	{
		TestGame.Fresh();
		GameHost.Start();
		string screen = TestGame.Show();
		Assert.Contains("[Login/registerUser/Play] Play", screen);
		Assert.Contains("[Login/registerUser/Guest] Guest", screen);
	}

	[Fact]
	public void ServerDownShowsConnectionProblemWhoseReloadRestarts()
	{
		// The port is kept because Fresh pointed GAME_SERVER_URL at this server, so the
		// replacement must listen on the same port for the reload to reach it.
		GameServer server = TestGame.Fresh();
		int port = server.Port;
		server.Stop();
		GameHost.Start();
		Assert.Contains("Connection Problem", TestGame.Show());
		Assert.DoesNotContain("Guest", TestGame.Show());

		// Storing the new server in TestGame.Server lets the next Fresh stop it.
		TestGame.Server = new GameServer().Start(port);
		TestGame.Click("Reload");
		GameHost.Wait(1);
		Assert.Contains("Guest", TestGame.Show());
	}

	[Fact]
	public void FirstRunGuestChoosesLanguageThenLoadsStraightIntoLevelOne()
	{
		GameServer server = TestGame.Fresh();
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		Assert.Contains("Select Language", TestGame.Show());
		// Clicking this entry and then Select is expected to switch the text language to "es".
		TestGame.Click("language 4");
		TestGame.Click("Select");
		Assert.Equal("es", TextUtil.Instance.current_language);
		TestGame.WaitFor(() => Application.loadedLevelName == "LevelScene");
		Assert.Equal(1, LevelModel.Instance.current_level);
		// The server record is looked up by the device's mobi_id, and a new guest is expected to
		// start with 4 lives.
		Assert.Equal(4, (int)server.State.Find("mobi", PlayerModel.Instance.mobi_id).Lives);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "levels.bin")));
	}

	/// <summary>
	/// Select is clicked without choosing a language, so the default choice is kept. The wait ends
	/// once levels_library holds ten or more entries.
	/// </summary>
	static void GuestFirstRun()
	{
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		TestGame.WaitFor(() => AppModel.Instance.levels_library.Count >= 10);
	}

	[Fact]
	public void LevelsAreResyncedInTheBackgroundWhenTheirVersionChanged()
	{
		TestGame.Fresh();
		GuestFirstRun();
		// The key is still absent right after the first run, so the version is stored later, in
		// the background, and not before the levels are usable.
		Assert.False(PlayerPrefs.HasKey("levels_version"));
		TestGame.WaitFor(() => PlayerPrefs.HasKey("levels_version"));
		Assert.Equal("1", PlayerPrefs.GetString("levels_version"));
	}

	[Fact]
	public void FacebookLoginOfAFormerGuestMergesItsProgress()
	{
		GameServer server = TestGame.Fresh();
		GuestFirstRun();
		// The guest's progress is raised on the server directly, so the merge can be seen in the
		// Facebook record afterwards.
		server.State.Find("mobi", PlayerModel.Instance.mobi_id).MaxLevel = 5;

		// Only the engine is reset, not Fresh, so the same server and data folder remain and the
		// second start looks like the same device.
		Engine.Reset();
		GameHost.Start();
		TestGame.Click("Play");
		TestGame.WaitFor(() => AppModel.Instance.levels_library.Count >= 10);
		Assert.Equal("fb", AppModel.Instance.user_type);
		Assert.Equal("100001", PlayerModel.Instance.player.user_id);
		Assert.Equal(5, server.State.Find("fb", "100001").MaxLevel);
	}

	[Fact]
	public void ReloadOnTheMapKeepsAReturningGuestAGuest()
	{
		// With a maximum level of 3 the first run is expected to end on the map, not in level one.
		GameServer server = TestGame.Fresh(3);
		GuestFirstRun();
		TestGame.WaitFor(() => Application.loadedLevelName == "MapScene");
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		GameHost.Wait(1);
		TestGame.Click("Reload");
		GameHost.Wait(1);
		TestGame.WaitFor(() => Application.loadedLevelName == "MapScene");
		Assert.Equal("guest", AppModel.Instance.user_type);
		// Reloading must not have created the Facebook player.
		Assert.Null(server.State.Find("fb", "100001"));
	}

	[Fact]
	public void FacebookPlayerListedAmongItsFriendsReachesTheMap()
	{
		GameServer server = TestGame.Fresh(3);
		// The server lists the player among its own friends, and the player object must be reused,
		// not duplicated, in the friends dictionary.
		server.State.PlayerAmongFriends = true;
		GameHost.Start();
		TestGame.Click("Play");
		TestGame.WaitFor(() => Application.loadedLevelName == "MapScene");
		Assert.Same(PlayerModel.Instance.player, PlayerModel.Instance.friends["100001"]);
	}

	[Fact]
	public void TheWaitingScreenShownAgainWhileItFadesOutStaysShown()
	{
		TestGame.Fresh();
		GameHost.Start();
		WaitingManager waiting = AppConfig.Instance.loginManager.wManager;
		waiting.FadeIn();
		GameHost.Wait(1);
		// Fading out, advancing a single frame and fading in again catches the screen in the
		// middle of its fade-out; three seconds later it must still be active.
		waiting.FadeOut();
		Engine.Frame();
		waiting.FadeIn();
		GameHost.Wait(3);
		Assert.True(waiting.gameObject.activeSelf);
	}
}
