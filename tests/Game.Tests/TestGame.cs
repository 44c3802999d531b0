using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh game for each test: the server stand-in in-process on a free port, an empty data folder, the engine reset.
public static class TestGame
{
	public static GameServer Server;

	public static GameServer Fresh(int maxLevel = 1)
	{
		// The previous test's server is stopped first so none of its state answers this test.
		if (Server != null)
			Server.Stop();
		Engine.Reset();
		// A new GUID folder per test means no saved data carries over between tests.
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		// Port 0 takes a free port. The server clock is a fixed base plus game time, so it moves
		// only as game time moves.
		Server = new GameServer(new GameServerOptions { MaxLevel = maxLevel, Clock = () => 1500000000.0 + Time.time }).Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		return Server;
	}

	public static string Show()
	{
		return GameHost.Show();
	}

	public static void Click(string name)
	{
		Assert.True(GameHost.Click(name), "no object " + name + " in\n" + GameHost.Show());
	}

	// Waits (in game time) until the condition holds.
	public static void WaitFor(Func<bool> condition, float seconds = 30f)
	{
		// The condition is checked every 0.5 s of game time, which is up to 60 checks at the 30 s
		// default.
		for (float t = 0; t < seconds && !condition(); t += 0.5f)
			GameHost.Wait(0.5f);
		Assert.True(condition(), "timed out; the screen shows\n" + GameHost.Show());
	}
}
