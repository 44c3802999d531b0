/*
 * Wraps the Android Facebook plugin in a lazily created singleton that logs in, loads the player's
 * profile and friend lists into PlayerModel, opens app-request dialogs for invites and gifts, and
 * turns received app requests into pending gifts. Open Graph posts are queued as WWW forms in
 * pendingPosts and sent only once the publish_actions permission is seen as granted. Otherwise
 * ProcessPendingRequests asks for reauthorization, and the session and reauthorization event
 * handlers later resume the queue. The askPublishPermissions flag tells those handlers whether an
 * answer belongs to a publish request or to a plain login, and the granted state is cached in
 * PlayerPrefs under publishAllowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;
using Prime31;

public class FacebookController : Prime31.MonoBehaviourGUI
{
	/// <summary>
	/// Init overwrites this value; InviteGivenFriend sends it as the app_id of the dialog.
	/// </summary>
	public string FBAPPID;
	private static FacebookController _instance = null;
	
	/// <summary>
	/// RequestMyData raises this with true once the profile has been stored in PlayerModel.
	/// </summary>
	public delegate void OnUserAuthenticatedDelegate(bool hideLoader = true);
	public event OnUserAuthenticatedDelegate onUserAuthenticated;
	
	public delegate void OnLoginFailedDelegate(string error);
	public event OnLoginFailedDelegate onLoginFailed;

	public delegate void OnShareDoneDelegate();
	public event OnShareDoneDelegate onShareDone;
	
	private string _userId = string.Empty;
	public string UserId {
		get { return _userId; }
		set { _userId = value; }
	}
	
	private string _firstName = string.Empty;
	public string FirstName {
		get { return _firstName; }
		set { _firstName = value; }
	}
		
	/// <summary>
	/// Set by LoginWithPublisPermissions before reauthorizing and cleared by whichever session,
	/// login-failed or reauthorization handler receives the answer.
	/// </summary>
	bool askPublishPermissions = false;
	
	/// <summary>
	/// Created in Init and set to null in OnDestroy. The Do...Call methods append forms, and
	/// ProcessPendingRequests empties the list once it has started them.
	/// </summary>
	List<FBPostRequest> pendingPosts;
	
	/// <summary>
	/// First access creates a GameObject that survives scene loads and runs Init, which is what
	/// creates pendingPosts and starts the plugin.
	/// </summary>
	public static FacebookController Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("_FacebookController");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<FacebookController>();
				
				_instance.Init();
			}
			
			return _instance;
		}
	}
	
	void OnDestroy()
	{
		pendingPosts = null;
		
		// clear the singleton when we are destroyed
		if( _instance == this )
			_instance = null;
	}
	
	private void Init()
	{
		FBAPPID = "YOUR_FACEBOOK_APP_ID";
		pendingPosts = new List<FBPostRequest>();
		FacebookAndroid.init(true);
	}

	/// <summary>
	/// Loads the player's friends with id, name and picture, stores each in facebook_friends keyed
	/// by id (a repeated id overwrites) and merges it into friends. On success it then chains
	/// GetFBInvitableFriends, so any early return skips the invitable list.
	/// </summary>
	public void GetFBFriends()
	{
		Facebook.instance.graphRequest("/me/friends?fields=id,name,picture", HTTPVerb.GET, delegate(string error, object obj)
		{
			if (error != null) {
				Debug.LogError("[FacebookController] [GetFBFriends] Request error. Message = " + error);
				AppModel.Instance.SendStats_error("facebook", "[FacebookController] [GetFBFriends] Request error. Message = " + error);
				return;
			}
						
			if (obj == null) {
				Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
				return;
			}
			
			var dict = obj as Dictionary<string, object>;
			var lst = dict["data"] as IList;
			if (lst == null) {
				Debug.LogWarning("[FacebookController] [GetFBFriends] LIST is NULL");
				return;
			}
			
			if (PlayerModel.Instance.facebook_friends == null) {
				PlayerModel.Instance.facebook_friends = new Dictionary<string, UserVO>();
			}
			
			if (PlayerModel.Instance.friends == null) {
				PlayerModel.Instance.friends = new Dictionary<string, UserVO>();
			}
			
			for (int i = 0; i < lst.Count; ++i) {
				var friend_data = lst[i] as Dictionary<string, object>;
				
				var fr_id = friend_data["id"].ToString();
				var fr_name = friend_data["name"].ToString();
				
				UserVO fr = new UserVO();
				fr.is_friend = true;
				fr.user_id = fr_id;
				fr.username = fr_name;

				// Each friend is expected to carry its photo at picture.data.url in the Graph
				// answer.
				var picture = friend_data["picture"] as Dictionary<string, object>;				
								
				var picture_data = picture["data"] as Dictionary<string, object>;
				string imgPath = picture_data["url"].ToString();

				fr.photo_Path = imgPath;

				PlayerModel.Instance.facebook_friends[fr.user_id] = fr;
				AddToFriendsIfNotExists(fr);
			}
			
			FacebookController.Instance.GetFBInvitableFriends();
			
		});
	}
	
	/// <summary>
	/// Parses the same shape as GetFBFriends but writes to facebook_friends and random_friends, not
	/// to friends, so an invitable entry replaces a same-id entry from GetFBFriends in
	/// facebook_friends.
	/// </summary>
	public void GetFBInvitableFriends()
	{
		Facebook.instance.graphRequest("/me/invitable_friends?fields=id,name,picture", HTTPVerb.GET, delegate(string error, object obj)
		{
			if (error != null) {
				AppModel.Instance.SendStats_error("facebook", "[FacebookController] [GetFBFriends] Request error. Message = " + error);
				return;
			}
						
			if (obj == null) {
				Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
				return;
			}
			
			var dict = obj as Dictionary<string, object>;
			var lst = dict["data"] as IList;
			if (lst == null) {
				Debug.LogWarning("[FacebookController] [GetFBFriends] LIST is NULL");
				return;
			}
			
			if (PlayerModel.Instance.facebook_friends == null) {
				PlayerModel.Instance.facebook_friends = new Dictionary<string, UserVO>();
			}
			
			if (PlayerModel.Instance.random_friends == null) {
				PlayerModel.Instance.random_friends = new Dictionary<string, UserVO>();
			}

			for (int i = 0; i < lst.Count; ++i) {
				var friend_data = lst[i] as Dictionary<string, object>;
				
				var fr_id = friend_data["id"].ToString();
				var fr_name = friend_data["name"].ToString();
				
				UserVO fr = new UserVO();
				fr.is_friend = true;
				fr.user_id = fr_id;
				fr.username = fr_name;

				var picture = friend_data["picture"] as Dictionary<string, object>;				
								
				var picture_data = picture["data"] as Dictionary<string, object>;
				string imgPath = picture_data["url"].ToString();

				fr.photo_Path = imgPath;

				PlayerModel.Instance.facebook_friends[fr.user_id] = fr;
				PlayerModel.Instance.random_friends[fr.user_id] = fr;
			}			
		});
	}
	
	/// <summary>
	/// Needs friends to be non-null, which GetFBFriends ensures. An existing entry keeps its object
	/// and all other fields; only its photo path is refreshed.
	/// </summary>
	void AddToFriendsIfNotExists(UserVO fr)
	{
		if (!PlayerModel.Instance.friends.ContainsKey(fr.user_id)) {
			PlayerModel.Instance.friends.Add(fr.user_id, fr);
		}
		else {
			PlayerModel.Instance.friends[fr.user_id].photo_Path = fr.photo_Path;
		}
	}
	
	public string GetAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}
	
	public bool isSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	/// <summary>
	/// A missing key reads as 0, and only a stored 1 counts as allowed.
	/// </summary>
	public bool isPublishAllowed()
	{
		int allowed = PlayerPrefs.HasKey("publishAllowed") ? PlayerPrefs.GetInt("publishAllowed") : 0;		
		return allowed == 1;
	}
	
	/// <summary>
	/// Acts only with a valid session and while the cache is not already 1. It scans the session
	/// permissions for publish_actions and stores 1 or 0. Nothing in this class writes 0 over a
	/// stored 1.
	/// </summary>
	void CheckPublishPermissions()
	{
		if (isSessionValid()) {			
			if (!isPublishAllowed()) {
				int published = 0;				
				var permissions = FacebookAndroid.getSessionPermissions();
				
				foreach(string permission in permissions) {
					if (permission == "publish_actions") {
						published = 1;
						break;
					}
				}
				
				PlayerPrefs.SetInt("publishAllowed", published);
			}
		}
	}
	
	/// <summary>
	/// These static plugin events hold references to this component, so OnDisable has to remove
	/// exactly the same handlers.
	/// </summary>
	void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent += OnLoginFailedEvent;
		FacebookManager.preLoginSucceededEvent += OnPreLoginSucceededEvent;
		FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent +=OnReauthorizationSucceededEvent;
		FacebookManager.graphRequestCompletedEvent+=OnGraphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent+=OnFacebookCustomRequestFailed;
		FacebookManager.dialogCompletedWithUrlEvent+=OnDialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent+=OnDialogFailedEvent ;
	}
	
	void OnDisable()
	{
		// Remove all the event handlers
		FacebookManager.sessionOpenedEvent -= OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent -= OnLoginFailedEvent;
		FacebookManager.preLoginSucceededEvent -= OnPreLoginSucceededEvent;		
		FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceededEvent;
		FacebookManager.graphRequestCompletedEvent-=OnGraphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent-=OnFacebookCustomRequestFailed;
		FacebookManager.dialogCompletedWithUrlEvent-=OnDialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent-=OnDialogFailedEvent ;
	}
	
	/// <summary>
	/// The result arrives through sessionOpenedEvent, leading to OnSessionOpenedEvent and
	/// RequestMyData, or through loginFailedEvent.
	/// </summary>
	public void Login()
	{
		// login with read permissions
		string[] readPermissions = { "public_profile", "email", "user_friends" };
		FacebookAndroid.loginWithReadPermissions(readPermissions);
	}
	
	public void Logout()
	{
		FacebookAndroid.logout();
	}
	
	/// <summary>
	/// Stores the id and first name both in this controller and on PlayerModel's player.
	/// UpdateGifts compares against that player id, so gifts are only matched after this has run.
	/// </summary>
	public void RequestMyData()
	{
		Facebook.instance.getMe(delegate( string error, FacebookMeResult result )
	    {
			if (error != null) {
				AppModel.Instance.SendStats_error("facebook", "Request for user's data is failed! - error: " + error);
				return;
			}

			if (result == null) {
	            AppModel.Instance.SendStats_error("facebook", "'me' Graph Request failed: result=" + result);					
				return;
			}
			
			var fbMeResult = Json.decodeObject<FacebookMeResult>(result);

			_userId = fbMeResult.id;
			_firstName = result.first_name;

			PlayerModel.Instance.player.user_id = _userId;
			PlayerModel.Instance.player.username = _firstName;

			// hide the loader for user data request
			if (onUserAuthenticated != null) {
				onUserAuthenticated(true);
			}
	    });
	}
	
	/// <summary>
	/// No "to" field is given, so the recipients are picked inside the dialog.
	/// </summary>
	public void ShowInviteFriends()
	{
		var data = new Dictionary<string,string>();
		
		data.Add("message", "message");
		data.Add("title", "title");
		
		FacebookAndroid.showDialog("apprequests", data);
	}
	
	public void InviteGivenFriend(string fbUserId)
	{
		Dictionary<string,string> dictFB = new Dictionary<string, string>();
		dictFB["app_id"] = FBAPPID;
		dictFB["redirect_url"] = "https://app-page.example/";
		dictFB["to"] = fbUserId;
		dictFB["title"] = "Invite your Friend!";
		dictFB["message"] = "Unravel the mystery of the cards! Play Solitaire Safari!";
		FacebookAndroid.showDialog("apprequests", dictFB);
	}
	
	/// <summary>
	/// Attaches a JSON payload shaped {"data":{"gift":gift_name,"qty":"1"}} that UpdateGifts later
	/// reads back. For "invite" no data is attached, and UpdateGifts skips such requests for
	/// lacking a 'data' key.
	/// </summary>
	public void SendGift(string friend_to_invite, string gift_name)
	{
		SimpleJSON.JSONClass val = new SimpleJSON.JSONClass ();
		SimpleJSON.JSONClass dataChild = new SimpleJSON.JSONClass();

		dataChild.Add ("gift", gift_name);
		dataChild.Add ("qty", "1");

		val.Add ("data", dataChild);

		Dictionary<string,string> data = new Dictionary<string,string> ();

		data.Add("message", "Unravel the mystery of the cards! Play Solitaire Safari");
		data.Add("title", "Send Free Gifts to Your Friends");
		data.Add("to", friend_to_invite);
		
		if (gift_name != "invite") {
			data.Add("data", val.ToString());
		}

		FacebookAndroid.showDialog("apprequests", data);
	}
	
	/// <summary>
	/// Sends the same gift payload as SendGift but without "to", leaving the choice of friends to
	/// the dialog.
	/// </summary>
	public void ShowFriendsForGift(string gift_name)
	{
		SimpleJSON.JSONClass val = new SimpleJSON.JSONClass ();
		SimpleJSON.JSONClass dataChild = new SimpleJSON.JSONClass();
		
		dataChild.Add ("gift", gift_name);
		dataChild.Add ("qty", "1");
		
		val.Add ("data", dataChild);

		Dictionary<string,string> data = new Dictionary<string,string> ();
		
		data.Add("message", "Unravel the mystery of the cards! Play Solitaire Safari");
		data.Add("title", "Send Free Gifts to Your Friends");
		data.Add("data", val.ToString());

		FacebookAndroid.showDialog("apprequests", data);
	}

	/// <summary>
	/// Fetches the player's app requests with the access token in the query string and hands the
	/// decoded dictionary to UpdateGifts; errors are only logged.
	/// </summary>
	public void GetActualGifts()
	{
		string access_token = FacebookAndroid.getAccessToken();
	
		Facebook.instance.graphRequest("me/apprequests?access_token=" + access_token, HTTPVerb.GET, delegate(string error, object obj)
		{
			if (error != null) {
				Debug.LogError("[FacebookController] [GetActualGifts] Request error. Message = " + error);
				return;
			}
			
			if (obj == null) {
				return;
			}
			
			var result = obj as Dictionary<string, object>;

			UpdateGifts(result);
		});
	}
	
	/// <summary>
	/// Deletes the app request.
	/// </summary>
	/// <param name="request_id">Request identifier.</param>
	public void DeleteAppRequest(string request_id)
	{
		// The Graph delete is sent as a POST carrying method=delete and the access token. Apart
		// from logging an error, the answer is ignored.
		var dict = new Dictionary<string, object>();
		dict["access_token"] = GetAccessToken();
		dict["method"] = "delete";
		
		Facebook.instance.graphRequest("/" + request_id, HTTPVerb.POST, dict, delegate(string error, object obj)
		{
			if (error != null) {
				Debug.LogError("[FacebookController] [DeleteAppRequest] Request error. Message = " + error);
				return;
			}
			
			if (obj == null) {
				return;
			}

		});
	}

	/// <summary>
	/// Posts unlock zone action on OG
	/// </summary>
	/// <param name="zoneId">Zone identifier.</param>
	public void DoUnlockZoneCall(int zoneId)
	{
		// Returns unless the user is a Facebook user whose publish permission is already cached,
		// so this post never triggers a permission request.
		if (AppModel.Instance.user_type != "fb" || !isPublishAllowed()) {
			return;
		}
		
		var form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("zone_id", zoneId);
		
		string og_url = AppConfig.Instance.OG_SERVICE_URL + "/service_og_post.php/unlock_zone";
		// The form is queued first; if permission is missing, ProcessPendingRequests leaves it in
		// the queue.
		pendingPosts.Add(new FBPostRequest(og_url, form));
		
		ProcessPendingRequests();
	}
	
	/// <summary>
	/// Posts friend passed action on OG
	/// </summary>
	/// <param name="userId">User identifier.</param>
	/// <param name="levelId">Level identifier.</param>
	public void DoFriendPassedCall(string userId, int levelId)
	{
		// Unlike unlock-zone and highscore, this skips the permission check, so the call can start
		// a publish reauthorization.
		if (AppModel.Instance.user_type != "fb") {
			return;
		}
		
		var form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("user_id", userId);
		form.AddField("level_id", levelId);
		
		string og_url = AppConfig.Instance.OG_SERVICE_URL + "/service_og_post.php/surpass_profile";
		pendingPosts.Add(new FBPostRequest(og_url, form));
		
		ProcessPendingRequests();
	}

	/// <summary>
	/// Posts high score action on OG
	/// </summary>
	/// <param name="score">Score.</param>
	public void DoHighscoreCall(int score)
	{
		if (AppModel.Instance.user_type != "fb" || !isPublishAllowed()) {
			return;
		}
		
		var form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("user_id", _userId);
		form.AddField("score", score);
		
		string og_url = AppConfig.Instance.OG_SERVICE_URL + "/service_og_post.php/post_highscore";
		pendingPosts.Add(new FBPostRequest(og_url, form));
		
		ProcessPendingRequests();
	}

	/// <summary>
	/// Like DoFriendPassedCall, this queues without checking permission, so it can start a publish
	/// reauthorization.
	/// </summary>
	public void DoCompleteLevelCall(int levelId, int score, int stars)
	{
		if (AppModel.Instance.user_type != "fb") {
			return;
		}
		
		var form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("level_id", levelId);
		form.AddField("score", score);
		form.AddField("stars", stars);
		
		string og_url = AppConfig.Instance.OG_SERVICE_URL + "/service_og_post.php/complete_level";
		pendingPosts.Add(new FBPostRequest(og_url, form));

		ProcessPendingRequests();
	}
	
	/// <summary>
	/// Refreshes the cached permission, then either starts a coroutine for every queued form and
	/// empties the queue, or asks for publish permission. The WWW objects are created when each
	/// coroutine starts, before Clear runs.
	/// </summary>
	void ProcessPendingRequests()
	{
		Debug.Log("[FacebookController][ProcessPendingRequests]");

		CheckPublishPermissions();
		
		if (isPublishAllowed()) { // perform the requests if we already have the publish permissions
			if (pendingPosts.Count > 0) {
				for (int i = 0; i < pendingPosts.Count; ++i) { // run the stored requests 
					StartCoroutine( DoRequestByWWW(pendingPosts[i].Url, pendingPosts[i].Data) );
				}
				
				pendingPosts.Clear();	
			}
		}
		else { // if publish allowed is empty ask the permissions
			LoginWithPublisPermissions();
		}
	}
	
	/// <summary>
	/// Waits for the upload to finish but reads neither the response nor its error.
	/// </summary>
	IEnumerator DoRequestByWWW(string URL, WWWForm postData)
	{
		WWW www = new WWW(URL, postData);
		yield return www;
	}
	
	#region Events
	/// <summary>
	/// A pending publish request resumes the queued posts; otherwise this opening is treated as a
	/// plain login and the profile is loaded.
	/// </summary>
	void OnSessionOpenedEvent()
	{
		Debug.Log("FacebookController -- OnSessionOpenedEvent: Is session valid: " + isSessionValid());

		if (isSessionValid()) {			
			CheckPublishPermissions();
			
			if (askPublishPermissions) { // login with publish permissions was requested
				askPublishPermissions = false;
				ProcessPendingRequests();
			}		
			else { // request user data
				RequestMyData();
			}

		}
		else {
			Debug.LogError("Cannot connect to Facebook! Please check your Internet connection and re-start application...");
		}

		
	}
	
	/// <summary>
	/// Does nothing if permission is already cached. Otherwise it raises the flag, resets the cache
	/// and reauthorizes with audience EVERYONE, and the answer reaches one of the handlers below.
	/// </summary>
	public void LoginWithPublisPermissions()
	{
		Debug.Log("FacebookController - LoginWithPublisPermissions: isPublishAllowed = " + isPublishAllowed());

		if (!isPublishAllowed()) {
			askPublishPermissions = true;
			
			PlayerPrefs.SetInt("publishAllowed", 0); // granted or not, the permission is stored from the session once Facebook answers

			string[] publishPermissions = { "publish_actions" };
			FacebookAndroid.reauthorizeWithPublishPermissions(publishPermissions, FacebookSessionDefaultAudience.EVERYONE);				
		}
	}
	
	void OnPreLoginSucceededEvent()
	{
		Debug.Log("OnPreLoginSucceededEvent " );
	}
	
	/// <summary>
	/// With a valid session and a pending publish request, the failure is read as a declined
	/// reauthorization: the cache is rechecked and the queue is sent only if it is granted. Any
	/// other failure goes to onLoginFailed listeners.
	/// </summary>
	void OnLoginFailedEvent(P31Error error)
	{
		if (isSessionValid() && askPublishPermissions) { // if reauthorization failed due to publish permission
			askPublishPermissions = false;
			CheckPublishPermissions(); // the posts wait while the permission is not granted
			if (isPublishAllowed()) ProcessPendingRequests();
		}
		else if (onLoginFailed != null) {
			onLoginFailed(error.message);
		}
	}
	
	/// <summary>
	/// Finishes a publish reauthorization the same way as the failure handlers, sending the queue
	/// only once publish_actions shows in the session.
	/// </summary>
	void OnReauthorizationSucceededEvent()
	{
		Debug.Log("reauthorizationSucceededEvent");

		if (isSessionValid() && askPublishPermissions) { // if reauthorization succeeded with publish permission
			askPublishPermissions = false;
			CheckPublishPermissions(); // the posts wait while the permission is not granted
			if (isPublishAllowed()) ProcessPendingRequests();
		}
	}
	
	void OnReauthorizationFailedEvent(P31Error error)
	{		
		if (isSessionValid() && askPublishPermissions) { // if reauthorization failed due to publish permission
			askPublishPermissions = false;
			CheckPublishPermissions(); // the posts wait while the permission is not granted
			if (isPublishAllowed()) ProcessPendingRequests();
		}
		else if (onLoginFailed != null) {
			onLoginFailed(error.message);
		}
	}

	/// <summary>
	/// Logs every completed graph request; the callbacks passed to graphRequest and getMe do the
	/// real handling.
	/// </summary>
	void OnGraphRequestCompletedEvent(object obj)
	{
		Debug.Log("FacebookController - graphRequestCompletedEvent msg = " + obj.ToString());
	}
	
	/// <summary>
	/// A failed graph request raises onShareDone, just as a completed dialog does, so listeners are
	/// told the share flow ended either way.
	/// </summary>
	void OnFacebookCustomRequestFailed(P31Error error)
	{
		if (onShareDone != null) {
			onShareDone();
		}
	}
	
	void OnDialogCompletedWithUrlEvent(string url)
	{
		if (onShareDone != null) {
			onShareDone();
		}
	}
	
	void OnDialogFailedEvent(P31Error error)
	{
	}
	#endregion

	/// <summary>
	/// Rebuilds gifts_pending from scratch, so gifts absent from this answer disappear. Each
	/// request is kept only if it is addressed to the current player and carries data with a
	/// non-empty data.gift. The gifts button is refreshed at the end, which the early return for a
	/// missing 'data' key skips.
	/// </summary>
	public void UpdateGifts(Dictionary<string, object> answer)
	{
		PlayerModel.Instance.gifts_pending = new List<GiftVO>();

		if (!answer.ContainsKey("data")) {
			Debug.LogWarning("[FacebookController] [UpdateGifts] answer does NOT have 'data' key");
			return;
		}
			
		IList lst = answer["data"] as IList;

		foreach(object item in lst) {

			var d = item as Dictionary<string, object>;
						
			if (!d.ContainsKey("to")) {
				Debug.LogWarning("[FacebookController] [UpdateGifts] requestData does NOT have 'to' key");
				continue;
			}
										
			var to = d["to"] as Dictionary<string, object>;
			string toFBID = to["id"].ToString();
						
			// Compares against the id stored by RequestMyData, so requests for anyone else are
			// skipped.
			if (toFBID != PlayerModel.Instance.player.user_id)
			{
				Debug.Log("[FacebookController] [UpdateGifts] to user ID not equal to UserController.Instance.fbID. to[id] = " + to["id"].ToString() + " | UserController.Instance.fbID = " + Instance.UserId);
				continue;
			}

			if (!d.ContainsKey("data")) {
				Debug.LogWarning("[FacebookController] [UpdateGifts] requestData does NOT have 'data' key");
				continue;
			}
						
			string str = d["data"].ToString();

			Debug.Log("[FacebookController] [UpdateGifts] data = " + str);

			JSONNode giftdata = JSON.Parse(str);

			GiftVO gv = new GiftVO();

			Debug.Log("[FacebookController] [UpdateGifts] gift_data = " + (string)giftdata);
			
			UserVO fromUp;			
			var from = d["from"] as Dictionary<string, object>;
			string userId = from["id"].ToString();
			string username = from["name"].ToString();
			
			// A sender not known to PlayerModel gets a minimal UserVO carrying only id and name.
			fromUp = PlayerModel.Instance.GetUser(userId);
			
			if (fromUp == null) {
				fromUp = new UserVO();
				fromUp.user_id = userId;
				fromUp.username = username;
			}
			
			gv.sender = fromUp;
			gv.label = giftdata["data"]["gift"];
			
			if (string.IsNullOrEmpty(gv.label)) {
				Debug.LogWarning("[FacebookController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or empty");
				continue;
			}
			
			// Example: data {"data":{"gift":"Life","qty":"1"}} gives label "life" and quantity 1,
			// and the localized name is set only if "life" equals GIFT_LIFE.
			gv.label = gv.label.ToLower();
			gv.request_id = d["id"] as string;
			// qty must be integer text, as SendGift and ShowFriendsForGift write it.
			gv.quantity = int.Parse(giftdata["data"]["qty"]);
			
			if (gv.label == AppConfig.Instance.GIFT_LIFE) {
				gv.name = TextUtil.Instance.GetText("gift_life");
			}
			
			PlayerModel.Instance.gifts_pending.Add(gv);
		} // end Foreach
		
		if (AppConfig.Instance.giftsButton != null) {
			AppConfig.Instance.giftsButton.SetCount();
		}
	}

}
