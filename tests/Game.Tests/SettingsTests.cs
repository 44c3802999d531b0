using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	static void Dump(string f) { System.IO.File.WriteAllText("/tmp/htest/" + f, TestGame.Show()); }

	static GameServer ToMap()
	{
		GameServer server = TestGame.Fresh(3);
		server.State.Guest(SystemInfo.deviceUniqueIdentifier).BonusDay = (int)(server.Now / 86400);
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		TestGame.WaitFor(() => GameObject.Find("Level 3") != null);
		return server;
	}

	[Fact]
	public void ExploreS()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log2.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		ToMap();
		TestGame.Click("Settings");
		GameHost.Wait(1);
		Dump("settings.txt");
		TestGame.Click("flag de");
		GameHost.Wait(1);
		Dump("de1.txt");
		TestGame.Click("Guest");
		GameHost.Wait(1);
		Dump("de2.txt");
		GameHost.Wait(10);
		Dump("de3.txt");
	}

	[Fact]
	public void ExploreStory()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log3.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		ToMap();
		TestGame.Click("Story");
		GameHost.Wait(0.1f);
		Dump("story0.txt");
		GameHost.Wait(3);
		Dump("story1.txt");
		TestGame.Click("Right");
		GameHost.Wait(1);
		Dump("story2.txt");
		File.WriteAllText("/tmp/htest/files.txt", string.Join("\n", Directory.GetFiles(Application.persistentDataPath)));
		TestGame.Click("Close");
		GameHost.Wait(3);
		Dump("story3.txt");
	}
}
