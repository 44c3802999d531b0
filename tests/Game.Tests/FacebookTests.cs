using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using Prime31;
using UnityEngine;
using Xunit;

// Facebook: the login offer to a guest, friends' scores and avatars, gifts, invites, friend passed, like page, logout.
public class FacebookTests
{
	// A Facebook player ("Play" at the start) on the map, the sign-in stand-in as new.
	static GameServer FacebookPlayer(int maxLevel = 3)
	{
		GameServer server = TestGame.Fresh(maxLevel);
		Facebook.testReset();
		GameHost.Start();
		TestGame.Click("Play");
		TestGame.WaitFor(() => GameObject.Find("Level " + maxLevel) != null && AppModel.Instance.user_type == "fb");
		GameHost.Wait(2);
		return server;
	}

	// A guest's first run up to the map.
	static void Guest(int maxLevel)
	{
		TestGame.Fresh(maxLevel);
		Facebook.testReset();
		GameHost.Start();
		TestGame.Click("Guest");
		GameHost.Wait(1);
		TestGame.Click("Select");
		TestGame.WaitFor(() => GameObject.Find("Level " + maxLevel) != null);
	}

	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	// The app requests the game sent through Facebook's dialog while acting (their urls).
	static string Requests(Action act)
	{
		string urls = "";
		Action<string> sent = url => urls += url + " ";
		FacebookManager.dialogCompletedWithUrlEvent += sent;
		// The handler is removed in finally, so urls from later dialogs are not collected even if
		// the action throws.
		try { act(); }
		finally { FacebookManager.dialogCompletedWithUrlEvent -= sent; }
		return urls;
	}

	[Fact]
	public void GuestLogsInFromTheMapAndTheGameRestartsAsTheFacebookUser()
	{
		Guest(3);
		TestGame.Click("HUD/Facebook");
		Assert.Contains("Log in with Facebook", TestGame.Show());
		TestGame.Click("facebook login(Clone)/Log in");
		// The restart as the Facebook user is awaited through a friend's avatar appearing at level
		// 6.
		TestGame.WaitFor(() => GameObject.Find("Level 6/avatar(Clone)") != null);
		Assert.Equal("fb", AppModel.Instance.user_type);
		Assert.Equal("100001", PlayerModel.Instance.player.user_id);
		// Once logged in, the map no longer offers the Facebook button.
		Assert.DoesNotContain("HUD/Facebook", TestGame.Show());
	}

	[Fact]
	public void TheLevelsResultPanelOffersTheGuestTheFacebookLogin()
	{
		Guest(4);
		TestGame.Click("Level 4");
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => GameObject.Find("Game") != null);
		// The result panel is opened directly rather than by finishing the level.
		GameObject.Find("Pop ups panel").GetComponent<PopUpsControllerGame>().ShowPanel("result");
		GameHost.Wait(1);
		TestGame.Click(GameHost.PathOf(Find<Result>().invite_all_btn));
		GameHost.Wait(1);
		Assert.Contains("Log in with Facebook", TestGame.Show());
		TestGame.Click(GameHost.PathOf(Find<FacebookLoginPanel>().login_btn));
		TestGame.WaitFor(() => GameObject.Find("Level 6/avatar(Clone)") != null);
	}

	[Fact]
	public void FriendsScoresAndAvatarsSendLives()
	{
		GameServer server = FacebookPlayer();
		Assert.Contains("Level 6/avatar(Clone)] send a life", TestGame.Show());
		Assert.Contains("to%5B0%5D=100002", Requests(() => TestGame.Click("Level 6/avatar(Clone)")));
		// A sent life starts that friend's cooldown and removes the avatar's offer.
		Assert.False(PlayerModel.Instance.CheckGiftCooldown("100002", "life"));
		Assert.DoesNotContain("Level 6/avatar(Clone)", TestGame.Show());

		TestGame.Click("Level 2");
		string screen = TestGame.Show();
		// Rows carry rank, name and the friend's Scores[1] from the server; row 5 offers an invite
		// instead.
		Assert.Contains("friend 1] 1 | Anna | " + server.State.Find("fb", "100002").Scores[1], screen);
		Assert.Contains("friend 4] send a life | 4 | Ben | " + server.State.Find("fb", "100003").Scores[1], screen);
		Assert.Contains("friend 5] 5 | Invite | Dora", screen);
		Assert.Contains("to%5B0%5D=100003", Requests(() => TestGame.Click("friends/friend 4")));
		Assert.False(PlayerModel.Instance.CheckGiftCooldown("100003", "life"));
	}

	[Fact]
	public void AMapAvatarOffersALifeOnlyOutOfItsCooldown()
	{
		FacebookPlayer();
		LevelPlaceholderAvatar avatar = GameHost.Find("Level 6/avatar(Clone)").GetComponent<LevelPlaceholderAvatar>();
		TestGame.Click("Level 6/avatar(Clone)");
		avatar.SetAvatar(new Texture2D(64, 64)); // the friend's photo arrives after the life was sent
		GameHost.Wait(0.5f);
		Assert.DoesNotContain("Level 6/avatar(Clone)]", TestGame.Show());

		AppConfig.Instance.giftsCooldowns["life"] = 0; // lives may be sent again at once
		TestGame.Click("Level 12/avatar(Clone)");
		// With the cooldown at 0, another avatar offers a life right after a send.
		Assert.Contains("Level 12/avatar(Clone)] send a life", TestGame.Show());
	}

	[Fact]
	public void AGiftArrivingAfterTheReceivedTabWasShownIsListedOnTheNextVisit()
	{
		FacebookPlayer();
		PlayerModel.Instance.player.lives = 3;
		TestGame.Click("HUD/Gifts");
		TestGame.Click("gifts(Clone)/Received");
		Assert.Contains("Accept the gift from Anna", TestGame.Show());
		Facebook.testAddGift("100003", "Ben", "life");
		// The new gift is fetched while the Received tab is showing; leaving and reopening the tab
		// must list it.
		FacebookController.Instance.GetActualGifts();
		TestGame.Click("gifts(Clone)/Gift");
		TestGame.Click("gifts(Clone)/Received");
		GameHost.Wait(1);
		Assert.Contains("Accept the gift from Ben", TestGame.Show());
	}

	[Fact]
	public void AReceivedLifeIsAcceptedOnTheServerThenSentBack()
	{
		GameServer server = FacebookPlayer();
		// the game started again: the Facebook session is still valid
		Engine.Reset();
		GameHost.Start();
		TestGame.WaitFor(() => GameObject.Find("Level 3") != null);
		User me = server.State.Find("fb", "100001");
		// The server's lives are set to 3 and pulled into the game before the gift is accepted.
		me.SetLives(3, server.Now);
		GameObject.Find("Map panel").GetComponent<Intro>().UpdateLivesFromServer();
		TestGame.WaitFor(() => PlayerModel.Instance.player.lives == 3);
		TestGame.Click("HUD/Gifts");
		TestGame.Click("gifts(Clone)/Received");
		Assert.Contains("Accept the gift from Anna", TestGame.Show());

		TestGame.Click("gift(Clone)/Accept");
		TestGame.WaitFor(() => PlayerModel.Instance.player.lives == 4);
		// Accepting raises lives to 4 both in the game and on the server.
		Assert.Equal(4, (int)me.LivesNow(server.Now));
		object requests = null;
		Facebook.instance.graphRequest("me/apprequests", HTTPVerb.GET, (e, r) => requests = r);
		// An accepted gift offers to send one back.
		Assert.Contains("gift(Clone)/Accept] Send back", TestGame.Show());

		Assert.Contains("to%5B0%5D=100002", Requests(() => TestGame.Click("gift(Clone)/Accept")));
		GameHost.Wait(1);
		Assert.Empty(PlayerModel.Instance.gifts_pending);
		Assert.Contains("No gifts yet", TestGame.Show());
		// The apprequests answer captured earlier must hold an empty data list.
		Assert.Empty((IEnumerable)((Dictionary<string, object>)requests)["data"]);
	}

	[Fact]
	public void LivesGoToTheChosenFriendsOutOfTheirCooldown()
	{
		FacebookPlayer();
		TestGame.Click("Level 6/avatar(Clone)");
		TestGame.Click("HUD/Gifts");
		TestGame.Click("Send lives");
		GameHost.Wait(1);
		string screen = TestGame.Show();
		// After the life sent from the level 6 avatar, Anna is not listed, and Ben is preselected.
		Assert.DoesNotContain("friends/Anna", screen);
		Assert.Contains("friends/Ben] selected | Ben", screen);
		TestGame.Click("friends/Carla");
		string sent = Requests(() => TestGame.Click("select friends(Clone)/Send"));
		// After Carla is clicked, 100003 is sent a life but 100004 is not, and 100004 keeps its
		// cooldown open.
		Assert.Contains("to%5B0%5D=100003", sent);
		Assert.DoesNotContain("100004", sent);
		Assert.False(PlayerModel.Instance.CheckGiftCooldown("100003", "life"));
		Assert.True(PlayerModel.Instance.CheckGiftCooldown("100004", "life"));
	}

	[Fact]
	public void InviteFromThePreLevelPanelAsksTheInvitableFriends()
	{
		FacebookPlayer();
		TestGame.Click("Level 3");
		TestGame.Click("pre-level(Clone)/Invite");
		GameHost.Wait(1);
		Assert.Contains("Invite friends", TestGame.Show());
		// The send asks both invitable friends, 100005 and 100006, in one request.
		Assert.Contains("to%5B0%5D=100005&to%5B1%5D=100006", Requests(() => TestGame.Click("select friends(Clone)/Send")));
	}

	[Fact]
	public void AnInviteSlotStillSelectsAfterItsListIsHiddenAndShownAgain()
	{
		FacebookPlayer();
		// The slot is built by hand with its check mark and toggled off and on before the click.
		GameObject go = new GameObject("invite slot");
		go.AddComponent<ClickSender>();
		FriendInviteSlot slot = go.AddComponent<FriendInviteSlot>();
		slot.check_mark_go = new GameObject("check mark");
		go.SetActive(false);
		go.SetActive(true);
		TestGame.Click("invite slot");
		Assert.True(slot.Is_selected);
	}

	[Fact]
	public void PassingAFriendOffersToShareItAndTheStoriesReachTheServer()
	{
		GameServer server = FacebookPlayer(4);
		TestGame.Click("Level 4");
		TestGame.Click("pre-level(Clone)/Play");
		TestGame.WaitFor(() => GameObject.Find("Game") != null);
		// as after the win that opened level 4: the player's max level passes Ben's 3
		LevelModel.Instance.won = LevelModel.Instance.has_advanced_level = true;
		GameObject.Find("Pop ups panel").GetComponent<PopUpsControllerGame>().ShowPanel("result");
		GameHost.Wait(1);
		TestGame.Click(GameHost.PathOf(Find<Result>().play_btn));
		GameHost.Wait(1);
		// The play button is expected to have asked for publish_actions before the passed-friend
		// dialog.
		Assert.Contains("publish_actions", FacebookAndroid.getSessionPermissions());
		Assert.Contains("You passed Ben!", TestGame.Show());
		TestGame.Click(GameHost.PathOf(Find<FriendPassedDialog>().shareButton.gameObject));
		TestGame.WaitFor(() => GameObject.Find("Map panel") != null);
		// Both stories reach the server: the completed level 4 and passing user 100003 at level 3.
		Assert.Contains(server.State.Stories, s => s.StartsWith("complete_level ") && s.Contains(" level_id=4 "));
		Assert.Contains(server.State.Stories, s => s.StartsWith("surpass_profile ") && s.EndsWith(" user_id=100003 level_id=3"));
	}

	[Fact]
	public void LikeOpensThePageAndLogoutGoesBackToStartAsAGuest()
	{
		FacebookPlayer();
		TestGame.Click("HUD/Settings");
		// Console output is captured to see the OpenURL line and is restored in finally.
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try { TestGame.Click("settings(Clone)/Like"); }
		finally { System.Console.SetOut(console); }
		Assert.Contains("OpenURL https://www.facebook.com/100000000000001", log.ToString());

		Assert.Contains("Facebook Logout", TestGame.Show());
		TestGame.Click("settings(Clone)/Logout");
		GameHost.Wait(1);
		// Logout returns to the login screen, ends the session and stores "guest" under the
		// s_t_type key for this app version.
		Assert.Contains("[Login/registerUser/Guest] Guest", TestGame.Show());
		Assert.False(FacebookAndroid.isSessionValid());
		Assert.Equal("guest", PlayerPrefs.GetString("s_t_type" + AppConfig.Instance.app_version));
		TestGame.Click("Guest");
		// Playing as a guest again brings the Facebook button back on the map.
		TestGame.WaitFor(() => GameObject.Find("HUD/Facebook") != null);
	}

	[Fact]
	public void ADeclinedPublishPermissionSendsNoStory()
	{
		GameServer server = FacebookPlayer();
		// The publish permission request is held, so a refusal can be given by hand.
		FacebookAndroid.testHoldPublish = true;
		FacebookController.Instance.DoCompleteLevelCall(3, 1000, 1);
		FacebookAndroid.testAnswerPublish(false);
		GameHost.Wait(1);
		Assert.DoesNotContain(server.State.Stories, s => s.StartsWith("complete_level "));
		// No complete_level story is sent, and publishing stays disallowed.
		Assert.False(FacebookController.Instance.isPublishAllowed());
	}
}
