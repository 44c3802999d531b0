// Stand-in for the Prime31 Facebook plugin (Android): sign-in succeeds as a stand-in user, graph calls answer the shapes the game reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}

	public class P31Error
	{
		public string message;
		public int code;

		public P31Error(string message) { this.message = message; }
		public override string ToString() { return message; }
	}

	public enum HTTPVerb { GET, POST, PUT, DELETE }

	public class FacebookMeResult
	{
		public string id;
		public string name;
		public string first_name;
		public string email;
	}

	public static class Json
	{
		public static T decodeObject<T>(object obj)
		{
			if (obj is T) return (T)obj;
			string text = obj as string ?? JsonSerializer.Serialize(obj);
			return JsonSerializer.Deserialize<T>(text, new JsonSerializerOptions { IncludeFields = true });
		}
	}

	public class Facebook
	{
		public const string UserId = "100001";
		public const string UserName = "Player";
		// The stand-in user's friends who play (also known to the game server stand-in) and friends who could be invited.
		public static readonly string[][] Friends = { new[] { "100002", "Anna" }, new[] { "100003", "Ben" }, new[] { "100004", "Carla" } };
		public static readonly string[][] InvitableFriends = { new[] { "100005", "Dora" }, new[] { "100006", "Emil" } };

		private static Facebook _instance = new Facebook();
		public static Facebook instance { get { return _instance; } }

		// App requests addressed to the stand-in user: one life gift from Anna to begin with.
		private static List<Dictionary<string, object>> _requests;
		private static int _nextRequest = 1;

		public static string AvatarUrl(string id)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:8085";
			return server.TrimEnd('/') + "/avatar/" + id + ".png";
		}

		// Test only: puts the stand-in back to its first state (no session, the first gift pending).
		public static void testReset()
		{
			FacebookAndroid.logout();
			FacebookAndroid.testHoldPublish = false;
			_requests = null;
			_nextRequest = 1;
		}

		// Test only: adds an app request with a gift from a friend to the stand-in user.
		public static string testAddGift(string fromId, string fromName, string gift)
		{
			Requests();
			string id = "9000" + _nextRequest++;
			var r = new Dictionary<string, object>();
			r["id"] = id;
			r["to"] = new Dictionary<string, object> { { "id", UserId }, { "name", UserName } };
			r["from"] = new Dictionary<string, object> { { "id", fromId }, { "name", fromName } };
			r["data"] = "{\"data\":{\"gift\":\"" + gift + "\",\"qty\":\"1\"}}";
			r["message"] = "Unravel the mystery of the cards! Play Solitaire Safari";
			_requests.Add(r);
			return id;
		}

		private static List<Dictionary<string, object>> Requests()
		{
			if (_requests == null) {
				_requests = new List<Dictionary<string, object>>();
				testAddGift(Friends[0][0], Friends[0][1], "life");
			}
			return _requests;
		}

		private static Dictionary<string, object> People(string[][] people)
		{
			var data = new List<object>();
			foreach (string[] p in people) {
				var picture = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", AvatarUrl(p[0]) }, { "is_silhouette", false } } } };
				data.Add(new Dictionary<string, object> { { "id", p[0] }, { "name", p[1] }, { "picture", picture } });
			}
			return new Dictionary<string, object> { { "data", data } };
		}

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			graphRequest(graphPath, httpMethod, null, completionHandler);
		}

		/// <summary>
		/// Answers before it returns, from local data picked by the path alone, where the real
		/// plugin sends the request to the Graph API; the query string is dropped, the parameters
		/// only matter for a delete, and any other path gets success.
		/// </summary>
		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			string path = (graphPath ?? string.Empty).Split('?')[0].Trim('/');
			Debug.Log("[Facebook] graph " + httpMethod + " " + path);
			if (!FacebookAndroid.isSessionValid()) {
				if (completionHandler != null) completionHandler("The session is not open", null);
				return;
			}
			object result;
			if (path == "me/friends") result = People(Friends);
			else if (path == "me/invitable_friends") result = People(InvitableFriends);
			else if (path == "me/apprequests") result = new Dictionary<string, object> { { "data", Requests().Cast<object>().ToList() } };
			else if (path == "me") result = new Dictionary<string, object> { { "id", UserId }, { "name", UserName }, { "first_name", UserName } };
			else {
				// "/<request id>" with method=delete (or DELETE): the request is gone
				bool delete = httpMethod == HTTPVerb.DELETE || (parameters != null && parameters.ContainsKey("method") && "delete".Equals(parameters["method"]));
				if (delete) Requests().RemoveAll(r => (string)r["id"] == path);
				result = new Dictionary<string, object> { { "success", true } };
			}
			if (completionHandler != null) completionHandler(null, result);
		}

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			if (!FacebookAndroid.isSessionValid()) {
				completionHandler("The session is not open", null);
				return;
			}
			FacebookMeResult me = new FacebookMeResult();
			me.id = UserId;
			me.name = UserName;
			me.first_name = UserName;
			completionHandler(null, me);
		}
	}
}

public enum FacebookSessionDefaultAudience { NONE, ONLY_ME, FRIENDS, EVERYONE }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action preLoginSucceededEvent;
	public static event Action<Prime31.P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<Prime31.P31Error> reauthorizationFailedEvent;
	public static event Action<object> graphRequestCompletedEvent;
	public static event Action<Prime31.P31Error> graphRequestFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<Prime31.P31Error> dialogFailedEvent;

	internal static void SessionOpened()
	{
		if (preLoginSucceededEvent != null) preLoginSucceededEvent();
		if (sessionOpenedEvent != null) sessionOpenedEvent();
	}

	internal static void Reauthorized(Prime31.P31Error error)
	{
		if (error == null) { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
		else if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(error);
	}

	internal static void DialogCompleted(string url)
	{
		if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url);
	}

	internal static void DialogFailed(Prime31.P31Error error)
	{
		if (dialogFailedEvent != null) dialogFailedEvent(error);
	}
}

// The session is kept in the preferences, as the device keeps it between runs.
public static class FacebookAndroid
{
	private const string SessionKey = "fb_standin_session";
	private static List<object> _permissions = new List<object>();
	private static int _dialogs;

	/// <summary>
	/// Does nothing here; the real plugin sets up the Facebook SDK.
	/// </summary>
	public static void init(bool printDebugInfo = true)
	{
	}

	public static bool isSessionValid()
	{
		return PlayerPrefs.GetInt(SessionKey, 0) == 1;
	}

	/// <summary>
	/// A made-up token that no Facebook server would accept.
	/// </summary>
	public static string getAccessToken()
	{
		return isSessionValid() ? "standin-token-" + Prime31.Facebook.UserId : string.Empty;
	}

	public static List<object> getSessionPermissions()
	{
		return isSessionValid() ? new List<object>(_permissions) : new List<object>();
	}

	/// <summary>
	/// Opens the session at once, without Facebook's sign-in screen, grants every permission asked
	/// for and raises the session events before it returns.
	/// </summary>
	public static void loginWithReadPermissions(string[] permissions)
	{
		Debug.Log("[FacebookAndroid] sign-in as " + Prime31.Facebook.UserName + " (" + Prime31.Facebook.UserId + ")");
		PlayerPrefs.SetInt(SessionKey, 1);
		foreach (string p in permissions ?? new string[0]) if (!_permissions.Contains(p)) _permissions.Add(p);
		FacebookManager.SessionOpened();
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		if (!isSessionValid()) {
			FacebookManager.Reauthorized(new Prime31.P31Error("The session is not open"));
			return;
		}
		if (testHoldPublish) { _heldPublish = permissions; return; }
		foreach (string p in permissions ?? new string[0]) if (!_permissions.Contains(p)) _permissions.Add(p);
		FacebookManager.Reauthorized(null);
	}

	// Test only: when set, a request for more permissions waits for testAnswerPublish, as the device's dialog waits for the player.
	public static bool testHoldPublish;
	private static string[] _heldPublish;

	public static void testAnswerPublish(bool grant)
	{
		if (grant) foreach (string p in _heldPublish ?? new string[0]) if (!_permissions.Contains(p)) _permissions.Add(p);
		FacebookManager.Reauthorized(grant ? null : new Prime31.P31Error("The user declined"));
	}

	public static void logout()
	{
		PlayerPrefs.DeleteKey(SessionKey);
		_permissions.Clear();
	}

	// "apprequests": completes at once with the url the dialog would give (a request id and the receivers).
	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		string to;
		if (options == null || !options.TryGetValue("to", out to) || string.IsNullOrEmpty(to)) to = Prime31.Facebook.Friends[0][0];
		Debug.Log("[FacebookAndroid] dialog " + dialogType + " to " + to);
		if (!isSessionValid()) {
			FacebookManager.DialogFailed(new Prime31.P31Error("The session is not open"));
			return;
		}
		string url = "fbconnect://success?request=" + (800000 + ++_dialogs);
		string[] ids = to.Split(',');
		for (int i = 0; i < ids.Length; i++) url += "&to%5B" + i + "%5D=" + Uri.EscapeDataString(ids[i].Trim());
		FacebookManager.DialogCompleted(url);
	}
}
