/*
 * Runs the startup sequence that signs the player in and loads all game data before the first
 * scene. A REST init call is sent as a guest device or as a Facebook user, optionally preceded by
 * a merge call. Its JSON reply sets the gateway and stats URLs, the daily bonus and the payment
 * packages. An AMF init call to that gateway then returns language, items, config, player,
 * friends, lives, gifts, levels and areas, which are parsed over several frames into the singleton
 * models. StartGame then picks between level 1, a background download or the map scene. The loader
 * bar marks progress at 10, 30, 50, 80 and 100. InitApiCall must succeed before InitData runs,
 * because it sets GATEWAY_URL. The remote_menager created in InitData is reused by StartGame and
 * DownloadLevels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using Amf;

/// <summary>
/// MonoBehaviour that expects RemoteManagerSimple and RemoteManager components on the same
/// GameObject; both are fetched with GetComponent on first use.
/// </summary>
public class ApplicationInitCommand : MonoBehaviour {
	public PopUpsController popUpsController;
	/// <summary>
	/// Faded in by LoadMapInDelay just before the map scene loads.
	/// </summary>
	public WaitingManager wManager;
	/// <summary>
	/// Faded to silence and stopped by FadeInMusic when the map scene loads.
	/// </summary>
	public AudioSource music;

	/// <summary>
	/// Fetched lazily and kept, so InitApiCall and InitApiCallMerge share one instance and its
	/// handler lists.
	/// </summary>
	private RemoteManagerSimple _remote_manager_simple = null;
	/// <summary>
	/// Set up on first use in InitData or DownloadLevels; StartGame's remove-life call relies on
	/// InitData having already set it.
	/// </summary>
	private RemoteManager remote_menager;

    /// <summary>
    /// Set by a successful merge and cleared in OnInitApiCallSuccess, so the merge stat is sent
    /// once after the follow-up init.
    /// </summary>
    private bool isMerged = false;

	public ApplicationInitCommand(){
	}

	/// <summary>
	/// Normal entry point: puts the loader at 10 and starts the REST init call.
	/// </summary>
	public void StartCommand(){
        AppConfig.Instance.loginManager.loaderCapsule.currentScore = 10;
        InitApiCall();
	}

    /// <summary>
    /// Entry point for merging the device account into a Facebook account: the merge call runs
    /// first and, on success, chains into InitApiCall.
    /// </summary>
    public void StartCommandMerge()
    {
        AppConfig.Instance.loginManager.loaderCapsule.currentScore = 10;
        InitApiCallMerge();
    }

	/// <summary>
	/// Final step after all data is parsed: sets the loader to 100 and starts pings, then routes
	/// the player. A player with no hi_scores goes straight into level 1, a player past level 20
	/// without downloaded backgrounds waits for the download, and everyone else goes to the map.
	/// </summary>
	private void StartGame(){
        AppConfig.Instance.loginManager.loaderCapsule.currentScore = 100;
        PingController.Instance.Init();

        // An empty hi_scores list marks a first game, which skips the map and opens level 1
        // directly.
        if (PlayerModel.Instance.player.hi_scores.Count < 1) {
            //first game
            AppModel.Instance.SendStats_new_user_award();
            // A life is only removed on the server when the unlimited-lives period has already
            // ended; otherwise the server call is skipped.
            if (ChronoModel.Instance.unlimited_lifes_time < ChronoModel.Instance.current_time) {
                Amf3Array param_array = new Amf3Array();
                AMFRequest remote_request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.REMOVE_LIFE_METHOD, param_array);
                remote_request.successHandler += OnRemoveLiveSuccess;
                remote_request.failHandler += OnRemoveLifeFail;
                remote_menager.Call(remote_request);
            } else {
                // Passing null skips the lives parsing in OnRemoveLiveSuccess and goes straight to
                // loading level 1.
                OnRemoveLiveSuccess(null);
            }

            // The return keeps first-time players out of the background and map branch below.
            return;
        }

        bool hasMapBackgroundsReady = false;
        // The flag counts as ready for any stored value above 0; a missing key means not ready.
        if (PlayerPrefs.HasKey("map_backgrounds_ready_12_2016") && (PlayerPrefs.GetInt("map_backgrounds_ready_12_2016") > 0)) {
            hasMapBackgroundsReady = true;
        }

        // The handler subscribes before the request starts, so every backgroundUpdate event
        // advances the loader through CheckBackgroundDownload.
        if (PlayerModel.Instance.player.max_level > 20 && !hasMapBackgroundsReady) {
                AppModel.Instance.backgroundUpdate += CheckBackgroundDownload;
                AppModel.Instance.GetBackgroundIfNeeded();
            } else {
                StartCoroutine(LoadMapInDelay());
            }
	}

    /// <summary>
    /// Called on each backgroundUpdate event and returns early if the login screen objects are
    /// gone. On the first call, the loader still sits at 100 from StartGame, so while the flag is
    /// unset the bar is reset and the label reads "Downloading...". Each call adds 4, capped at
    /// 100: from 98 the bar goes to 102 and is clamped to 100. Only a stored flag value of exactly
    /// 1 ends the wait and loads the map.
    /// </summary>
    private void CheckBackgroundDownload() {
        if (AppConfig.Instance.loginManager == null || AppConfig.Instance.loginManager.loaderCapsule == null) {
            return;
        }

        if (AppConfig.Instance.loginManager.loaderCapsule.currentScore == 100) {
            if (!PlayerPrefs.HasKey("map_backgrounds_ready_12_2016") || PlayerPrefs.GetInt("map_backgrounds_ready_12_2016") == 0) {
                AppConfig.Instance.loginManager.loaderCapsule.Reset();
                AppConfig.Instance.loginManager.login_txt.text = "Downloading...";
            }
        }
       
        AppConfig.Instance.loginManager.loaderCapsule.currentScore += 4;

        if (AppConfig.Instance.loginManager.loaderCapsule.currentScore > 100)
            AppConfig.Instance.loginManager.loaderCapsule.currentScore = 100;

        if (PlayerPrefs.HasKey("map_backgrounds_ready_12_2016") && PlayerPrefs.GetInt("map_backgrounds_ready_12_2016") == 1) {
            AppConfig.Instance.loginManager.loaderCapsule.currentScore = 100;
            StartCoroutine(LoadMapInDelay());
        }
    }

	/// <summary>
	/// Starts the overlay fade and the music fade together, then waits 0.6 s, which covers the five
	/// 0.1 s music steps, before loading MapScene.
	/// </summary>
	private IEnumerator LoadMapInDelay () {
		wManager.FadeIn ();

		StartCoroutine (FadeInMusic ());

		yield return new WaitForSeconds (0.6f);

		Application.LoadLevel ("MapScene");
    }

	/// <summary>
	/// Saves the playback position into AppConfig.stoppedMusic, then lowers the volume in five
	/// equal steps 0.1 s apart and stops the track. For example, volume 1.0 uses a step of 0.2 and
	/// goes 0.8, 0.6, 0.4, 0.2, about 0.
	/// </summary>
	private IEnumerator FadeInMusic () {
		AppConfig.Instance.stoppedMusic = music.time;
		
		float delta = music.volume / 5;
		for (int i = 0; i < 5; i++) {			
			music.volume -= delta;
			yield return new WaitForSeconds (0.1f);
		}

		music.Stop ();
	}

    /// <summary>
    /// Handles the remove-life reply, or null when no call was made. It then always sets up level 1
    /// from the first entry of levels_library, which OnRemoteResponseIE filled, and loads
    /// LevelScene.
    /// </summary>
    private void OnRemoveLiveSuccess(object data) {
        if (data != null) {
            object response = ((AMFResponse)data).body.Content;
            Amf3Array lives = (Amf3Array)Resolver.Resolve(response, new string[] { "lives" });
            if (lives != null) {
                // The server sends lives as a fractional number; the whole part is the current
                // count and the fraction is progress toward the next life.
                double temp_double = System.Math.Floor((double)lives.AssociativeArray["lives"]);
                PlayerModel.Instance.player.lives = (int)temp_double;
                PlayerModel.Instance.player.life_slots = (int)lives.AssociativeArray["lifeSlots"];
                if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
                    // Example: lives 2.25, slots 5, LIFE_REFILL_TIME 1800 gives 2 lives, 0.25 ×
                    // 1800 = 450 elapsed and 1350 remaining, so the refill lands at current_time +
                    // 1350. Full slots give a refill time of 0.
                    temp_double = ((double)lives.AssociativeArray["lives"] - (int)temp_double) * AppConfig.Instance.LIFE_REFILL_TIME;
                    temp_double = AppConfig.Instance.LIFE_REFILL_TIME - temp_double;
                    temp_double = System.Math.Round(temp_double);
                    temp_double = ChronoModel.Instance.current_time + temp_double;
                    ChronoModel.Instance.life_refill_time = (int)temp_double;
                }
                else {
                    ChronoModel.Instance.life_refill_time = 0;
                }
            }
        }

        LevelModel.Instance.current_level = 1;
        LevelModel.Instance.level = AppModel.Instance.levels_library[0];
        LevelModel.Instance.level.InitLevelData();
        PlayerModel.Instance.player.current_level = 1;
        // The screen height is reset to 0 before LevelScene loads.
        AppConfig.Instance.screenHeight = 0;
        Application.LoadLevel("LevelScene");
    }

    /// <summary>
    /// Shows the connection popup; this class makes no retry.
    /// </summary>
    private void OnRemoveLifeFail(object data) {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    /// <summary>
    /// Builds the REST init URL as slash-separated key/value path segments ending in /format/json.
    /// isNewUser stays "1" until OnInitApiCallSuccess stores the newUserInited key. deviceOS is
    /// always "Android".
    /// </summary>
    private void InitApiCall() {
        string url;
        string isNewUser = "0";
        if (!PlayerPrefs.HasKey("newUserInited")) {
            isNewUser = "1";
        }
        string deviceOS = "Android";

        // A guest is identified by device_id, and the hash is Md5Sum over device_id followed by
        // API_SECRET.
        if (AppModel.Instance.user_type == "guest") {
            url = AppConfig.Instance.REST_API_BASE_URL + "/initMobi/device_id/" + PlayerModel.Instance.device_id;
            Debug.Log("device_id = " + PlayerModel.Instance.device_id);
            string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);
            url += "/hash/" + hash;
            url += "/isNewUser/" + isNewUser;
            url += "/deviceOS/" + deviceOS;
            url += "/format/json";
        } else {
            // A Facebook user sends uid and access token, and the hash covers uid, token and
            // API_SECRET concatenated in that order.
            url = AppConfig.Instance.REST_API_BASE_URL + "/init/uid/" + PlayerModel.Instance.player.user_id + "/token/" + FacebookController.Instance.GetAccessToken();
            string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);
            url += "/hash/" + hash;
            url += "/isNewUser/" + isNewUser;
            url += "/deviceOS/" + deviceOS;
            url += "/format/json";
        }

        if (_remote_manager_simple == null) {
            _remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
        }

        _remote_manager_simple.url = url;

        // Handlers are removed before being added, so repeated calls (such as after a merge) leave
        // one subscription each; in C#, removing a delegate that is not attached does nothing.
        _remote_manager_simple.SuccesHandler -= this.OnInitApiCallSuccess;
        _remote_manager_simple.FailHandler -= this.OnInitApiCallFail;

        _remote_manager_simple.SuccesHandler += this.OnInitApiCallSuccess;
        _remote_manager_simple.FailHandler += this.OnInitApiCallFail;

        _remote_manager_simple.Call();
    }

    /// <summary>
    /// Builds the merge URL from the Facebook uid, token and hash plus the device_id.
    /// OnMergeApiCallSuccess decides whether the normal init follows.
    /// </summary>
    private void InitApiCallMerge() {
        string url = AppConfig.Instance.REST_API_BASE_URL + "/mobileFbMerge/uid/" + PlayerModel.Instance.player.user_id + "/token/" + FacebookController.Instance.GetAccessToken();
        string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);
        url += "/hash/" + hash + "/device_id/"+ PlayerModel.Instance.device_id + "/format/json";

        if (_remote_manager_simple == null) {
            _remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
        }

        _remote_manager_simple.url = url;

        // The success handler removes itself in OnMergeApiCallSuccess. The fail handler stays
        // attached, and InitApiCall's remove-then-add keeps it at a single subscription.
        _remote_manager_simple.SuccesHandler += this.OnMergeApiCallSuccess;
        _remote_manager_simple.FailHandler += this.OnInitApiCallFail;

        _remote_manager_simple.Call();
    }

    /// <summary>
    /// Parses with JSONObject instead of SimpleJSON. The merge counts as done only when userData is
    /// the boolean true. In that case the per-version stats keys are cleared, isMerged is set, the
    /// user switches to "fb" and the normal init runs. Any other reply only logs a warning, and
    /// startup goes no further.
    /// </summary>
    private void OnMergeApiCallSuccess(string data) {
        Debug.Log("[ApplicationInitCommand] [OnMergeApiCallSuccess] data = " + data);
        _remote_manager_simple.SuccesHandler -= this.OnMergeApiCallSuccess;

        JSONObject json = new JSONObject(data);

        if (json.HasField("userData") && json["userData"].type == JSONObject.Type.BOOL && json["userData"].b == true) {
            
            // Both keys are suffixed with app_version, so only the current version's stored values
            // are blanked.
            PlayerPrefs.SetString("s_t_type" + AppConfig.Instance.app_version, string.Empty); //clean to not reload stats in the future
            PlayerPrefs.SetString("s_t_device_id" + AppConfig.Instance.app_version, string.Empty); //clean to not reload stats in the future

            isMerged = true;
            AppModel.Instance.user_type = "fb";
            InitApiCall();
            } else {
            Debug.LogWarning("[ApplicationInitCommand] [OnMergeApiCallSuccess] userData not present in answer or has error");
        }

     }

    /// <summary>
    /// Marks the device as initialised before parsing, so later launches send isNewUser 0. A null
    /// body stops the chain here, without reaching InitData.
    /// </summary>
    private void OnInitApiCallSuccess(string data) {
        AppConfig.Instance.loginManager.loaderCapsule.currentScore = 30;
        PlayerPrefs.SetInt("newUserInited", 1);

        if (data != null) {
            JSONNode json = JSON.Parse(data);

            // NodeToString strips the quotes that SimpleJSON's ToString puts around string values.
            AppConfig.Instance.GATEWAY_URL = NodeToString(json["gameServer"]);
            AppConfig.Instance.STATS_URL = NodeToString(json["stats_url"]);
            if (AppModel.Instance.user_type == "guest") {
                // Only guests take mobi_id from this reply; InitData sends it as the AMF userId.
                PlayerModel.Instance.mobi_id = NodeToString(json["userData"]["userId"]);
            }

			// dailyBonus fields arrive as strings; int.Parse throws if one is missing or not
			// numeric, which aborts the rest of this handler.
			int consecutive_days = int.Parse((string)json["dailyBonus"]["consecutive"]);
			AppModel.Instance.consecutive_days = consecutive_days;

			int is_bonus = int.Parse((string)json["dailyBonus"]["isBonus"]);
			// The bonus is only granted when both conditions hold: isBonus 1 with consecutive 0
			// still yields false.
			if (is_bonus == 1 && consecutive_days > 0) {
				AppModel.Instance.is_bonus = true;
			} else {
				AppModel.Instance.is_bonus = false;
			}

            // When livesXpromoUrl is missing, the static field keeps whatever value it already
            // had.
            if (json["livesXpromoUrl"] == null) {
                Debug.LogWarning("livesXpromoUrl is null");
            } else {
                AppConfig.livesXpromoUrl = NodeToString(json["livesXpromoUrl"]);
            }

            // Packages are appended to the existing AppModel.packages list, and server_id copies
            // id.
            JSONArray arrayJson = json["paymentPackages"].AsArray;
			if( arrayJson != null ) {
				for(int i = 0; i < arrayJson.Count; i++){				
					PackageVO vo = new PackageVO();
					vo.id = int.Parse((string)arrayJson[i]["id"]);
                    vo.server_id = vo.id;
                    vo.title = (string)arrayJson[i]["title"];
                    vo.currency = int.Parse((string)arrayJson[i]["currency"]);
					vo.description = (string)arrayJson[i]["description"];
					
					AppModel.Instance.packages.Add(vo);
				}
			}

            // The merge stat is reported once, using PingController's mobi_id, and the flag is
            // cleared first.
            if (isMerged) {
                isMerged = false;
                AppModel.Instance.SendStats_merge(PingController.Instance.mobi_id);
            }
            
            // InitData must come after GATEWAY_URL is set above, because the AMF manager takes its
            // url from it.
            InitData();
		}
    }

    private void OnInitApiCallFail(string data) {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    /// <summary>
    /// Drops the first and last characters, for example "\"abc\"" becomes abc. It expects at least
    /// two characters; a shorter string makes Substring throw.
    /// </summary>
    private string NodeToString(JSONNode node) {
        string str = node.ToString();
        str = str.Substring(1, str.Length - 2);
        return str;
    }

    /// <summary>
    /// Moves the loader to 50 and registers a "data" header through AMFRequest.addGlobalHeader.
    /// Guests send mobi_id from the REST reply with type mobi; Facebook users send user_id with
    /// type fb.
    /// </summary>
    private void InitData() {
        AppConfig.Instance.loginManager.loaderCapsule.currentScore = 50;
		
		Amf3Object global_header_object = new Amf3Object();		
		if (AppModel.Instance.user_type == "guest") {
			global_header_object["userId"] = PlayerModel.Instance.mobi_id;
			global_header_object["userType"] = "mobi";
		} else {
			global_header_object["userId"] = PlayerModel.Instance.player.user_id;
			global_header_object["userType"] = "fb";
		}
		AMFRequest.addGlobalHeader("data", false, global_header_object);
		
        // The AMF manager is configured only the first time: content type, accepted encodings and
        // the gateway URL.
        if (remote_menager == null) {
			remote_menager = gameObject.GetComponent<RemoteManager>();
			remote_menager.AddHeader("Content-Type","application/x-amf");
			remote_menager.AddHeader("Accept-Encoding","gzip,deflate,sdch");
			remote_menager.url = AppConfig.Instance.GATEWAY_URL;
			
		}

		// Parameter order is an empty user-data array, the current language, then the cached area
		// number; DownloadLevels uses the same layout.
		Amf3Array param_array = new Amf3Array();
        // EMPTY ARRAY OF USER DATA, THIS INIT CALL CAN BE LITTERED
		param_array.DenseArray.Add(new Amf3Array().DenseArray);

		param_array.DenseArray.Add(TextUtil.Instance.current_language);
		int level = 0;
		// maxArea is written whenever levels.bin is saved, so it tells the server which area the
		// cached levels reach; 0 means no cache.
		if (PlayerPrefs.HasKey("maxArea")) {
			level = PlayerPrefs.GetInt("maxArea");
		}

		param_array.DenseArray.Add(level);
		AMFRequest remote_request = new AMFRequest(AppConfig.Instance.INIT_SERVICE, AppConfig.Instance.GAME_METHOD, param_array);

		remote_request.successHandler += OnRemoteResponse;
		remote_request.failHandler += OnRemoteFail;
		remote_menager.Call(remote_request);
	}

	/// <summary>
	/// Sets the loader to 80 and hands parsing to a coroutine, which yields between sections to
	/// spread the work over frames.
	/// </summary>
	private void OnRemoteResponse(object data){
        AppConfig.Instance.loginManager.loaderCapsule.currentScore = 80;
        StartCoroutine(OnRemoteResponseIE(data));
    }
	
	/// <summary>
	/// Parses the reply section by section, and the order matters. Config must come before lives
	/// (LIFE_REFILL_TIME) and gifts (cooldown keys). Levels must come before areas, and StartGame
	/// runs only after everything is filled.
	/// </summary>
	private IEnumerator OnRemoteResponseIE(object data){
		object response = ((AMFResponse)data).body.Content;

		// PARSING LANGUAGE DATA
		Amf3Array lang = (Amf3Array)Resolver.Resolve(response, new string[]{"locale"});
        Dictionary<string, string> parseLang = new Dictionary<string, string>();
        foreach (var item in lang.AssociativeArray) {
            // Null locale values are stored as empty strings, so text lookups never return null
            // for a known key.
            parseLang.Add(item.Key, (item.Value == null)?String.Empty:item.Value.ToString());
        }
        TextUtil.Instance.lang = parseLang;
		yield return new WaitForEndOfFrame();

		Amf3Array items = (Amf3Array)Resolver.Resolve(response, new string[]{"items"});
		int collectionNumber = items.DenseArray.Count;
		ItemVO item_vo = null;
		Amf3Object currentObject = null;
		string temp_s = string.Empty;
		// Items are keyed by name, and a duplicate name makes Add throw, which stops the
		// coroutine.
		AppModel.Instance.items_library = new Dictionary<string, ItemVO>();
		for (int i = 0; i < collectionNumber; i++) {
			currentObject = (Amf3Object)items.DenseArray[i];
			item_vo = new ItemVO();
			item_vo.FillData(currentObject);
			AppModel.Instance.items_library.Add(item_vo.name, item_vo);
		}

		Amf3Array config = (Amf3Array)Resolver.Resolve(response, new string[]{"config"});
		// Config values are read by direct key and unboxing cast, so a missing key or a value of
		// another boxed type throws and halts startup. Only LEVELS_VERSION is optional and
		// defaults to "none".
		AppConfig.Instance.SUPPORT_EMAIL = config.AssociativeArray["SUPPORT_EMAIL"].ToString();
		AppConfig.Instance.FACEBOOK_PAGE_ID = config.AssociativeArray["FACEBOOK_PAGE_ID"].ToString();
		AppConfig.Instance.PROMO_LEVELS_DELTA = (int)config.AssociativeArray["PROMO_LEVELS_DELTA"];
        if (config.AssociativeArray.ContainsKey("LEVELS_VERSION")) {
            AppConfig.Instance.LEVELS_VERSION = config.AssociativeArray["LEVELS_VERSION"].ToString();
        } else {
            AppConfig.Instance.LEVELS_VERSION = "none";
        }
        Debug.Log("[OnRemoteResponseIE] config LEVELS_VERSION=" + AppConfig.Instance.LEVELS_VERSION);
		AppConfig.Instance.CASH_VALUE = (int)config.AssociativeArray["cash_value"];
		AppConfig.Instance.FRIEND_VALUE = (int)config.AssociativeArray["friend_value"];
		AppConfig.Instance.JOKER_BONUS = (int)config.AssociativeArray["joker_bonus"];
		AppConfig.Instance.LONGEST_STREAK_CARD_BONUS = (int)config.AssociativeArray["longes_streak_bonus"];
		AppConfig.Instance.PERFECT_GAME_BONUS = (int)config.AssociativeArray["perfect_game_bonus"];
		AppConfig.Instance.POINTS_COEFFICIENT = (double)config.AssociativeArray["points_coefficient"];
		AppConfig.Instance.POINTS_STEP = (double)config.AssociativeArray["points_step"];
		AppConfig.Instance.POINTS_UNIT = (int)config.AssociativeArray["points_unit"];
		AppConfig.Instance.STREAK_BONUS_COINS_QUANTITY = (int)config.AssociativeArray["streak_bonus_coins_quantity"];
		AppConfig.Instance.STREAK_BONUS_COUNT = (int)config.AssociativeArray["streak_bonus_count"];
		// LIFE_REFILL_TIME has to be set here, before the lives calculation below and before any
		// later OnRemoveLiveSuccess.
		AppConfig.Instance.LIFE_REFILL_TIME = (int)config.AssociativeArray["free_life_time"];
		AppConfig.Instance.POWERUP_BONUS = (int)config.AssociativeArray["powerup_bonus"];
		AppConfig.Instance.DAILY_BONUS = (int)config.AssociativeArray["daily_bonus"];
		AppConfig.Instance.DAY_COINS_BONUS = (int)config.AssociativeArray["coins_for_day"];
		AppConfig.END_EXTRA_CARDS_VALUE = (int)config.AssociativeArray["end_extra_cards_value"];
		AppConfig.END_EXTRA_TIME_VALUE = (int)config.AssociativeArray["end_extra_time_value"];

		// Both gift dictionaries are rebuilt, each with a single "life" entry.
		AppConfig.Instance.giftsCooldowns = new Dictionary<string, int>();
		AppConfig.Instance.giftsMaxQnt = new Dictionary<string, int>();
		AppConfig.Instance.giftsCooldowns.Add("life", (int)config.AssociativeArray["gift_life_cooldown"]);
		AppConfig.Instance.giftsMaxQnt.Add("life", (int)config.AssociativeArray["gift_life_qty"]);

		AppConfig.Instance.notification_title = config.AssociativeArray["notification_title"].ToString();
		AppConfig.Instance.notification_description = config.AssociativeArray["notification_description"].ToString();


		if ((int)config.AssociativeArray["gift_life_allowed"] == 1){
			AppConfig.Instance.GIFT_LIFE_ALLOWED = true;
		}

		AppConfig.Instance.GIFT_LIFE_ALLOWED = true;

		/// chests
		string chests = (string)config.AssociativeArray["chests"];
		// chests is a comma list of stars_amount pairs; for "10_50", the chest at index i gets
		// stars 10, and both cash and coins take the second part, 50.
		string[] all_chests = chests.Split(',');
		AppConfig.Instance.TREASURES = new List<TreasureVO>();
		for(int i = 0 ; i < all_chests.Length; i++){
			temp_s = all_chests[i];
			string[] hs_s = temp_s.Split('_');
			TreasureVO t_vo = new TreasureVO();
			t_vo.cash = int.Parse(hs_s[1]);
			t_vo.coins = int.Parse(hs_s[1]);
			t_vo.id = i;
			t_vo.stars = int.Parse(hs_s[0]);
			
			AppConfig.Instance.TREASURES.Add(t_vo);
		}
		
		/// invites
		string invite_display = (string)config.AssociativeArray["invite_display"];
		// invite_display is a comma list of ids, each mapped to true; a repeated id makes Add
		// throw.
		string[] all_invites = invite_display.Split(',');
		AppConfig.Instance.INVITE_DISPLAY = new Dictionary<int, bool>();
		for(int i = 0; i < all_invites.Length; i++){
			int invite_id = int.Parse(all_invites[i]);
			AppConfig.Instance.INVITE_DISPLAY.Add(invite_id, true);
		}

		/// TUTORIALS
		string tutorials = (string)config.AssociativeArray["tutorials"];
		// tutorials is a comma list of id_level pairs keyed by level; "3_7" gives TUTORIALS[7] =
		// 3, and a repeated level makes Add throw.
		string[] all_tutorials = tutorials.Split(',');
		AppConfig.Instance.TUTORIALS = new Dictionary<int, int>();
		for(int i = 0; i < all_tutorials.Length; i++){
			temp_s = all_tutorials[i];
			string[] tut = temp_s.Split('_');
			int tut_id = int.Parse(tut[0]);
			int tut_level = int.Parse(tut[1]);
			AppConfig.Instance.TUTORIALS.Add(tut_level, tut_id);
		}

		string f_helpers = (string)config.AssociativeArray["friend_helper"];
		// friend_helper entries are level_chance_threshold_add; when a level repeats, only its
		// first entry is kept.
		string[] all_f_helpers = f_helpers.Split(',');
		AppConfig.Instance.FRIEND_HELPER = new Dictionary<int, FriendHelperVO>();
		for(int i = 0; i < all_f_helpers.Length; i++){
			temp_s = all_f_helpers[i];
			string[] f_help = temp_s.Split('_');
			int helper_level = int.Parse(f_help[0]);
			FriendHelperVO friend_helper_vo = new FriendHelperVO();
			friend_helper_vo.chance = int.Parse(f_help[1]);
			friend_helper_vo.card_threshold = int.Parse(f_help[2]);
			friend_helper_vo.cards_add = int.Parse(f_help[3]);
			if(!AppConfig.Instance.FRIEND_HELPER.ContainsKey(helper_level)) {
				AppConfig.Instance.FRIEND_HELPER.Add(helper_level, friend_helper_vo);
			}
			
		}

		
		/// USER
		Amf3Object user = (Amf3Object)Resolver.Resolve(response, new string[]{"userData"});	
		PlayerModel.Instance.player.FillData(user);
		
		//// friends
		Amf3Array friends = (Amf3Array)Resolver.Resolve(response, new string[]{"friends"});
		
		// friends is rebuilt on every init. Entries whose maxLevel will not parse are reported and
		// skipped, only entries with maxLevel above 0 are added, and the first entry per user_id
		// wins.
		PlayerModel.Instance.friends = new Dictionary<string,UserVO>();
		
        if( friends != null ){
			
			collectionNumber = friends.DenseArray.Count;
			
			for(int i = 0 ; i < collectionNumber; i++){
				currentObject = (Amf3Object)friends.DenseArray[i];

				// Load FB friends with max level informaition
				int maxLevel = 0;
                try {
                    maxLevel = int.Parse(currentObject["maxLevel"].ToString());
                } catch (Exception ex) {
                    AppModel.Instance.SendStats_error("app_init", "Get [maxLevel] error. " + ex.Message);
                    continue;
                }
                
				if (maxLevel > 0) {				  
                	FriendVO friend_vo = new FriendVO();
                	friend_vo.FillData(currentObject);
					if(!PlayerModel.Instance.friends.ContainsKey(friend_vo.user_id)) {
						PlayerModel.Instance.friends.Add(friend_vo.user_id, friend_vo);
					}
				}
			}

			// Indexes friends by max_level, leaving out the player; when two friends share a
			// level, the one iterated later overwrites the earlier.
			foreach (KeyValuePair<string, UserVO> entry in PlayerModel.Instance.friends) {
		      if (entry.Value.user_id != PlayerModel.Instance.player.user_id) {
		          PlayerModel.Instance.friendsToLevels[entry.Value.max_level] = entry.Value;
		      }
		    }			
				
		}

        // The player is always put into friends under their own id, replacing any friend entry
        // with that id.
        PlayerModel.Instance.friends[PlayerModel.Instance.player.user_id] = PlayerModel.Instance.player;
				
		//// lives
		Amf3Array lives = (Amf3Array)Resolver.Resolve(response, new string[]{"lives"});
		
        if (lives != null) {
            // current_time comes from the server timestamp and must be set before
            // SetUnlimitedLivesTime, InitTimer and the refill calculation, all of which use it.
            object time_stamp = Resolver.Resolve(response, new string[] { "timestamp" });
            double temp_double = double.Parse(time_stamp.ToString());
            ChronoModel.Instance.current_time = temp_double;

            string secs = lives.AssociativeArray["freeLives"].ToString();
            int freeLives = 0;
            // TryParse leaves freeLives at 0 when the value is not an integer.
            int.TryParse(secs, out freeLives);

            ChronoModel.Instance.SetUnlimitedLivesTime(freeLives);
            ChronoModel.Instance.InitTimer();

            // Same fractional-lives calculation as OnRemoveLiveSuccess.
            temp_double = System.Math.Floor((double)lives.AssociativeArray["lives"]);
            PlayerModel.Instance.player.lives = (int)temp_double;
            PlayerModel.Instance.player.life_slots = (int)lives.AssociativeArray["lifeSlots"];
            if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
                temp_double = ((double)lives.AssociativeArray["lives"] - (int)temp_double) * AppConfig.Instance.LIFE_REFILL_TIME;
                temp_double = AppConfig.Instance.LIFE_REFILL_TIME - temp_double;
                temp_double = System.Math.Round(temp_double);
                temp_double = ChronoModel.Instance.current_time + temp_double;
                ChronoModel.Instance.life_refill_time = (int)temp_double;
            } else {
                ChronoModel.Instance.life_refill_time = 0;
            }
        }
		yield return new WaitForEndOfFrame();

		
		// serverTime is read separately for the gift timers; unlike current_time, it is available
		// even when the lives section is absent.
		double serverTime = System.Convert.ToDouble(Resolver.Resolve(response, new string[]{"timestamp"}));

		//// gifts
		Amf3Array gifts = (Amf3Array)Resolver.Resolve(response, new string[]{"gifts"});
		PlayerModel.Instance.gifts_received = new Dictionary<string, GiftVO>();
        if( gifts != null ){
			
			collectionNumber = gifts.DenseArray.Count;
			GiftVO gift_vo = null;
			currentObject = null;
			temp_s = string.Empty;
			for(int i = 0 ; i < collectionNumber; i++){
				currentObject = (Amf3Object)gifts.DenseArray[i];
				gift_vo = new GiftVO();
				gift_vo.FillData(currentObject);
				//only oportuinity to send lives, so instead of such workaround make label = name
				
				gift_vo.name = gift_vo.label;
				// Gifts with no matching gift_<label>_cooldown config key are logged and dropped;
				// kept gifts are keyed by lowercased label, and a repeated label makes Add throw.
				if(!config.AssociativeArray.ContainsKey("gift_"+gift_vo.label+"_cooldown")){
					Debug.LogWarning("incorect gift - "+ gift_vo.label);
				}else{
					gift_vo.cooldown = (int)config.AssociativeArray["gift_"+gift_vo.label+"_cooldown"];
					gift_vo.max_quantity = (int)config.AssociativeArray["gift_"+gift_vo.label+"_qty"];
					// The server-side end time is shifted onto the local clock. Example:
					// current_time 1000, timestamp 900, cooldown 300, serverTime 1000 gives 1000 +
					// (900 + 300 − 1000) = 1200.
					gift_vo.localTimeCounterFinish = ChronoModel.Instance.current_time + (gift_vo.timestamp + gift_vo.cooldown - serverTime);
					PlayerModel.Instance.gifts_received.Add(gift_vo.label.ToLower(), gift_vo);
				}
			}		
		}
		
		yield return new WaitForEndOfFrame();
			
		/// levels
		Amf3Array levels = (Amf3Array)Resolver.Resolve(response, new string[]{"levels"});
		collectionNumber = levels.DenseArray.Count;
		LevelVO level_vo = null;
		AreaVO area_vo = null;
		currentObject = null;

		// Create new levels library, fill it with presaved levels from device memory
		AppModel.Instance.levels_library = new List<LevelVO>();

        int maxAreaInFiles = 0;
        if (PlayerPrefs.HasKey("maxArea")) {
            maxAreaInFiles = PlayerPrefs.GetInt("maxArea");
        }

        string pathToLevels = Application.persistentDataPath;
        pathToLevels = Path.Combine(pathToLevels, "levels.bin");

        // Cached levels load only when both maxArea and levels.bin exist, deserialised with
        // BinaryFormatter as List<LevelVO>.
        if (maxAreaInFiles > 0 && File.Exists(pathToLevels)) {
            using (Stream stream = File.Open(pathToLevels, FileMode.Open)) {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                AppModel.Instance.levels_library = (List<LevelVO>)bin.Deserialize(stream);
			}
		}

        // Server levels are appended only when their number exceeds the last cached level's. If
        // the cache ends at 40 and the server sends 35 to 50, only 41 to 50 are added.
        LevelVO last_level = null;
        if (AppModel.Instance.levels_library.Count > 0)
            last_level = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1];

        bool levelsAdded = false;

        // Add new levels from server answer, after last level from device memory (avoid overfill with last level)
        for (int i = 0; i < collectionNumber; i++) {
			currentObject = (Amf3Object)levels.DenseArray[i];
			level_vo = new LevelVO();
			level_vo.FillData(currentObject);
            if (last_level == null || level_vo.number > last_level.number) {
                AppModel.Instance.levels_library.Add(level_vo);
                levelsAdded = true;
            }
		}
        // The cache and maxArea are rewritten only when something was appended. Only an
        // IOException is reported and swallowed; any other exception stops the coroutine.
        if (levelsAdded) {
            try {
                using (Stream stream = File.Open(pathToLevels, FileMode.Create)) {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bin.Serialize(stream, AppModel.Instance.levels_library);
                }
                PlayerPrefs.SetInt("maxArea", AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1].area);
            } catch (IOException ex) {
                AppModel.Instance.SendStats_error("app_init", "Save levels error! [" + ex.Message + "]");
            }
        }

		yield return new WaitForEndOfFrame();
		// AREAS

		Amf3Array areas = (Amf3Array)Resolver.Resolve(response, new string[]{"areas"});
		collectionNumber = areas.DenseArray.Count;
		level_vo = null;
		area_vo = null;
		currentObject = null;

        // An owned area marks every earlier area owned too. Owned flags false, false, true end up
        // as all true.
        AppModel.Instance.areas_library = new List<AreaVO>();

		for (int i = 0; i < collectionNumber; i++) {
			currentObject = (Amf3Object)areas.DenseArray[i];
			area_vo = new AreaVO();
			area_vo.FillData(currentObject);

			if(area_vo.owned) {
				int j = i-1;
				while (j >= 0) {
					AppModel.Instance.areas_library[j].owned = true;
					j--;
				}
			}
				
			AppModel.Instance.areas_library.Add(area_vo);
		}
		
		// Each level goes to areas_library[area − 1], so area numbers are treated as 1-based
		// positions, and a number outside the list throws.
		for (int i = 0; i < AppModel.Instance.levels_library.Count; i++) {
			level_vo = AppModel.Instance.levels_library[i];
			area_vo = AppModel.Instance.areas_library[level_vo.area - 1];
			area_vo.levels_library.Add(level_vo);
		}

        if (AppModel.Instance.user_type != "guest") {
            FacebookController.Instance.GetFBFriends();
        }
		
		AppModel.Instance.InitPricing();

		// StartGame may begin a scene load while this coroutine still runs the version check
		// below.
		StartGame();

        // When the stored levels_version differs from config, the object survives scene loads and
        // fetches the full level list after 5 s.
        if (!PlayerPrefs.HasKey("levels_version") || PlayerPrefs.GetString("levels_version") != AppConfig.Instance.LEVELS_VERSION) {
            DontDestroyOnLoad(gameObject);
            yield return new WaitForSeconds(5);
            DownloadLevels();
        }
	}

    // Download all levels from server, if version mismatch
    private void DownloadLevels() {
        // Repeats InitData's header and manager setup, then asks the gateway for levels;
        // OnRemoteLevelsResponse takes the reply.
        Debug.LogWarning("[DownloadLevels]");

        Amf3Object global_header_object = new Amf3Object();
        if (AppModel.Instance.user_type == "guest") {
            global_header_object["userId"] = PlayerModel.Instance.mobi_id;
            global_header_object["userType"] = "mobi";
        }else {
            global_header_object["userId"] = PlayerModel.Instance.player.user_id;
            global_header_object["userType"] = "fb";
        }
        AMFRequest.addGlobalHeader("data", false, global_header_object);

        if (remote_menager == null) {
            remote_menager = gameObject.GetComponent<RemoteManager>();
            remote_menager.AddHeader("Content-Type", "application/x-amf");
            remote_menager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
            remote_menager.url = AppConfig.Instance.GATEWAY_URL;

        }

        Amf3Array param_array = new Amf3Array();
        // EMPTY ARRAY OF USER DATA, THIS INIT CALL CAN BE LITTERED
        param_array.DenseArray.Add(new Amf3Array().DenseArray);

        param_array.DenseArray.Add(TextUtil.Instance.current_language);

        int download_all = 0;
        // Sends 0 where InitData sends the cached maxArea, the value InitData also sends when no
        // cache exists.
        param_array.DenseArray.Add(download_all);

        AMFRequest remote_request = new AMFRequest(AppConfig.Instance.INIT_SERVICE, AppConfig.Instance.GAME_METHOD, param_array);

        remote_request.successHandler += OnRemoteLevelsResponse;
        remote_request.failHandler += OnRemoteFail;
        remote_menager.Call(remote_request);
    }

    // Parsing levels from server, saving them into a bin file as List<LevelVO>
    private void OnRemoteLevelsResponse(object data) {
        // Replaces levels.bin with the server list and leaves the in-memory library unchanged; the
        // file is read on the next launch. maxArea and levels_version are stored only after the
        // write succeeds, so a failed save leaves them unchanged. At least one level is expected,
        // because the last element's area is read.
        object response = ((AMFResponse)data).body.Content;
        Amf3Array levels = (Amf3Array)Resolver.Resolve(response, new string[] { "levels" });
        int collectionNumber = levels.DenseArray.Count;
        string pathToLevels = Application.persistentDataPath;

        pathToLevels = Path.Combine(pathToLevels, "levels.bin");

        LevelVO level_vo = null;
        Amf3Object currentObject = null;
        List<LevelVO> new_levels = new List<LevelVO>();
        for (int i = 0; i < collectionNumber; i++) {
            currentObject = (Amf3Object)levels.DenseArray[i];
            level_vo = new LevelVO();
            level_vo.FillData(currentObject);
            new_levels.Add(level_vo);
        }

        try {
            using (Stream stream = File.Open(pathToLevels, FileMode.Create)) {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bin.Serialize(stream, new_levels);
            }
            PlayerPrefs.SetInt("maxArea", new_levels[new_levels.Count - 1].area);
            PlayerPrefs.SetString("levels_version", AppConfig.Instance.LEVELS_VERSION);
        } catch (IOException ex) {
            Debug.Log("Save levels error! [" + ex.Message + "]");
            AppModel.Instance.SendStats_error("app_init", "Save levels error! [" + ex.Message + "]");
        }
    }

    /// <summary>
    /// Shared failure handler for the AMF init and level-download calls; it shows the connection
    /// popup.
    /// </summary>
    private void OnRemoteFail(object data) {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

}
