/*
 * Covers the coins, cash and lives shops and the daily bonus. OnMap logs in a guest whose bonus
 * day is not set, so the daily bonus appears. Purchases are refused unless a test approves them
 * through GoogleIAB.testApprovePurchases. Each test compares the client's cash or lives with the
 * server's user record, which Me looks up by the client's mobi id.
 */
using System.Collections.Generic;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The shops on the map, priced by the billing stand-in (every purchase unpaid unless a test approves it), and the daily bonus.
public class ShopTests
{
	// A returning guest (max level 3) on the map, the daily bonus of the first day open; collected unless asked not to.
	static GameServer OnMap(bool collect = true)
	{
		GameServer server = TestGame.Fresh(3);
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		// Waits for both the level 3 placeholder and the bonus popup, since the popup may arrive
		// after the map.
		TestGame.WaitFor(() => TestGame.Show().Contains("Level 3]") && TestGame.Show().Contains("Daily bonus"));
		if (collect) {
			TestGame.Click("Collect");
			TestGame.WaitFor(() => !TestGame.Show().Contains("Daily bonus"));
		}
		return server;
	}

	static GameServerStandIn.User Me(GameServer server)
	{
		return server.State.Find("mobi", PlayerModel.Instance.mobi_id);
	}

	[Theory]
	[InlineData("Collect")]
	[InlineData("Close")]
	public void DailyBonusTellsTheServerThenCoinsFlyAndAreAdded(string button)
	{
		// The server has already credited the bonus (500 + 20 = 520) while the client still shows
		// 500. Either button adds the 20 on the client only after the popup closes and the coins
		// fly.
		GameServer server = OnMap(false);
		string screen = TestGame.Show();
		Assert.Contains("Collect] Collect | 20", screen);
		Assert.Contains("day 1\n  20\n  day 2\n  40\n  gray", screen.Replace("\r", ""));
		Assert.Equal(520, Me(server).Cash);
		Assert.Equal(0, Me(server).BonusCoins);
		Assert.Equal(500, PlayerModel.Instance.player.cash);

		TestGame.Click(button);
		Assert.Equal(500, PlayerModel.Instance.player.cash);
		Assert.Contains("Daily bonus", TestGame.Show());
		// Waits up to two seconds for the coins to arrive and the popup to close.
		TestGame.WaitFor(() => !TestGame.Show().Contains("Daily bonus"), 2);
		Assert.Equal(520, PlayerModel.Instance.player.cash);
		Assert.Contains("texts:\n  520\n", TestGame.Show().Replace("\r", ""));
	}

	[Fact]
	public void PricesComeFromTheBillingStandIn()
	{
		OnMap();
		// All 14 product entries must be loaded before the shops are opened.
		Assert.Equal(14, AppModel.Instance.google_sku_info.Count);
		TestGame.Click("Add coins");
		string screen = TestGame.Show();
		Assert.Contains("slot 1] 100 | $0.99 | selected", screen);
		Assert.Contains("slot 3] 600 | $4.99", screen);
		Assert.Contains("slot 5] 4000 | $19.99", screen);
		TestGame.Click("Close");
		TestGame.Click("Add lives");
		Assert.Contains("slot 2] Unlimited lives for a day | $2.99", TestGame.Show());
		Assert.Contains("slot 4] Refill your lives | $0.99 | disabled", TestGame.Show());
	}

	[Fact]
	public void CoinsShopOpenedByABoosterThatLacksCoinsClosesOnTheRefusedPurchase()
	{
		GameServer server = OnMap();
		// Lowers only the client's cash so the booster cannot be afforded; the server keeps 520.
		PlayerModel.Instance.player.cash = 20;
		TestGame.Click("Level 3");
		TestGame.Click("booster_1");
		Assert.Contains("Get coins", TestGame.Show());
		TestGame.Click("slot 3");
		Assert.Contains("slot 3] 600 | $4.99 | selected", TestGame.Show());
		TestGame.Click("Buy");
		GameHost.Wait(1);
		Assert.DoesNotContain("Get coins", TestGame.Show());
		Assert.Contains("Tip: use boosters", TestGame.Show());
		Assert.Equal(20, PlayerModel.Instance.player.cash);
		Assert.Equal(520, Me(server).Cash);
	}

	[Fact]
	public void CashShopShowsTheConnectionProblemOnTheRefusedPurchase()
	{
		GameServer server = OnMap();
		TestGame.Click("Add cash");
		GameHost.Wait(1);
		Assert.Contains("slot 2] 250 | $1.99", TestGame.Show());
		TestGame.Click("Buy");
		// A refused cash purchase shows the connection problem popup on top of the shop, and
		// neither side's cash changes.
		Assert.Contains("connection problem(Clone)/Reload] Reload", TestGame.Show());
		Assert.Contains("Buy now", TestGame.Show());
		Assert.Equal(520, PlayerModel.Instance.player.cash);
		Assert.Equal(520, Me(server).Cash);
	}

	[Fact]
	public void LivesShopOpenedByALevelTapWithNoLivesClosesOnTheRefusedPurchase()
	{
		OnMap();
		// Lowers only the client's lives, so tapping a level opens the lives shop instead of the
		// pre-level panel.
		PlayerModel.Instance.player.lives = 0;
		TestGame.Click("Level 3");
		Assert.Contains("Get lives", TestGame.Show());
		Assert.DoesNotContain("Tip: use boosters", TestGame.Show());
		Assert.Contains("slot 4] Refill your lives | $0.99", TestGame.Show());
		TestGame.Click("slot 4");
		TestGame.Click("Buy");
		GameHost.Wait(1);
		Assert.DoesNotContain("Get lives", TestGame.Show());
		Assert.Equal(0, PlayerModel.Instance.player.lives);
	}

	[Fact]
	public void ApprovedPurchaseIsVerifiedConsumedAndCredited()
	{
		GameServer server = OnMap();
		List<string> consumed = new List<string>();
		System.Action<GooglePurchase> onConsumed = p => consumed.Add(p.productId);
		GoogleIABManager.consumePurchaseSucceededEvent += onConsumed;
		// The approval switch and the event subscription are undone in finally, so a failing wait
		// does not leak into other tests.
		GoogleIAB.testApprovePurchases(true);
		try {
			TestGame.Click("Add coins");
			TestGame.Click("slot 2");
			TestGame.Click("Buy");
			TestGame.WaitFor(() => !TestGame.Show().Contains("Get coins"), 5);
		} finally {
			GoogleIAB.testApprovePurchases(false);
			GoogleIABManager.consumePurchaseSucceededEvent -= onConsumed;
		}
		// Exactly one consume is expected, for the product id ending in 2.
		Assert.Equal(new[] { AppConfig.Instance.PRODUCT_ID + "2" }, consumed);
		// 520 + 250 gives 770 on both client and server, with a single order recorded on the
		// server.
		Assert.Equal(770, PlayerModel.Instance.player.cash);
		Assert.Equal(770, Me(server).Cash);
		Assert.Single(server.State.Orders);
	}
}
