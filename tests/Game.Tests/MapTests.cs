using System;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class MapTests
{
	static void Dump(string f) { System.IO.File.WriteAllText("/tmp/htest/" + f, TestGame.Show()); }

	static User ToMap(int maxLevel, Action<User> seed = null)
	{
		GameServer server = TestGame.Fresh(maxLevel);
		User u = server.State.Guest(SystemInfo.deviceUniqueIdentifier);
		u.BonusDay = (int)(server.Now / 86400);
		if (seed != null) seed(u);
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		TestGame.WaitFor(() => GameObject.Find("Map panel") != null);
		GameHost.Wait(1);
		return u;
	}

	[Fact]
	public void E1()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		User u = ToMap(3, x => { x.SetLives(0, TestGame.Server.Now); x.Cash = 30; });
		Dump("m_nolives0.txt");
		TestGame.Click("Level 3");
		GameHost.Wait(1);
		Dump("m_nolives.txt");
	}

	[Fact]
	public void E2()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log4.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		User u = ToMap(3, x => { x.Cash = 30; });
		TestGame.Click("Level 3");
		GameHost.Wait(1);
		TestGame.Click("booster_1");
		GameHost.Wait(1);
		Dump("m_coins.txt");
	}

	[Fact]
	public void E3()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log5.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		User u = ToMap(10, x => { x.Scores.Add(100); x.Stars.Add(1); });
		Dump("m_area0.txt");
		GameHost.Wait(5);
		Dump("m_area1.txt");
		System.IO.File.AppendAllText("/tmp/htest/m_area1.txt", "server " + u.OwnedAreas + " " + u.MaxLevel + " client " + PlayerModel.Instance.player.max_level);
	}

	[Fact]
	public void E4()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log6.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		User u = ToMap(100, x => { x.Scores.Add(100); x.Stars.Add(1); });
		Dump("m_last0.txt");
		GameHost.Wait(5);
		Dump("m_last1.txt");
	}

	[Fact]
	public void E5()
	{
		var w = new System.IO.StreamWriter("/tmp/htest/log7.txt"); w.AutoFlush = true; System.Console.SetError(w); System.Console.SetOut(w);
		GameServer server = TestGame.Fresh(3);
		server.State.Guest(SystemInfo.deviceUniqueIdentifier).BonusDay = (int)(server.Now / 86400);
		LevelModel.Instance.has_advanced_level = true;
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		TestGame.WaitFor(() => GameObject.Find("Map panel") != null);
		for (int i = 0; i < 12; i++) {
			GameHost.Wait(0.5f);
			var jeep = GameObject.Find("jeep(Clone)");
			var l3 = GameObject.Find("Level 3");
			System.IO.File.AppendAllText("/tmp/htest/m_jeep.txt", i + " jeep=" + (jeep != null) + " l3=" + (l3 != null) + " adv=" + LevelModel.Instance.has_advanced_level + "\n");
		}
	}
}
