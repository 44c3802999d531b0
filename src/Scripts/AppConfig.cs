/*
 * Holds the game's settings in one lazily created instance that survives scene loads: service
 * names, server-set values, rule constants, booster ids and runtime references. On creation, Awake
 * builds the server URLs from environment variables and measures the screen, and Update measures
 * again while the height still reads zero. The remaining methods are helpers for screen shape,
 * audio clips by name, MD5 hex digests and card faces.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AppConfig : MonoBehaviour {

	private static AppConfig _instance;
	public static AppConfig Instance {
		get {
			// The first access creates a GameObject kept across scene loads. Unity runs Awake
			// inside AddComponent, so the URLs and screen values are set before the instance is
			// returned. An AppConfig created any other way is never stored here.
			if (_instance == null) {
				GameObject go = new GameObject("AppConfig");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AppConfig>();
			}
			return _instance;
		}
	}

	#region Server, services
	public string REST_API_BASE_URL;
	public string GATEWAY_URL;
	public string STATS_URL = string.Empty;
	public string RESOURCES_PART_URL = "/resources";
	public string API_SECRET = "secret";
	public string PRODUCT_ID = "com.cardgame.package.";
	public string app_version = "_1_0";
	public static string livesXpromoUrl;
	public string OG_SERVICE_URL;

	public string INIT_SERVICE = "InitService";
	public string GAME_METHOD = "game";
	public string LIVE_SERVICE = "LiveService";
	public string REMOVE_LIFE_METHOD = "removeLife";
	public string GET_LIVES_METHOD = "getLives";
	public string STORE_SERVICE = "StoreService";
	public string PURCHASE_ITEMS_METHOD = "purchaseItems";
	public string PAY_FOR_ITEMS_METHOD = "payForItems";
	public string ADD_CASH_COINS_METHOD = "addCashCoins";
	public string CLAIM_AREA_METHOD = "claimArea";
	public string LEVEL_SERVICE = "LevelService";
	public string START_LEVEL_METHOD = "startLevel";
	public string SAVE_PROGRESS_METHOD = "saveUserProgress";
	public string GIFTS_SERVICE = "GiftsService";
	public string ACCEPT_GIFT_METHOD = "acceptGift";
	#endregion

	#region Server config (overwritten by the init call)
	public string SUPPORT_EMAIL = "support@example.com";
	public string FACEBOOK_PAGE_ID = "0";
	public int PROMO_LEVELS_DELTA = 5;
	public string LEVELS_VERSION = "none";
	public int CASH_VALUE = 1;
	public int FRIEND_VALUE = 10;
	public int JOKER_BONUS = 500;
	public int LONGEST_STREAK_CARD_BONUS = 100;
	public int PERFECT_GAME_BONUS = 5000;
	public double POINTS_COEFFICIENT = 1.0;
	public double POINTS_STEP = 0.5;
	public int POINTS_UNIT = 100;
	public int STREAK_BONUS_COINS_QUANTITY = 1;
	public int STREAK_BONUS_COUNT = 10;
	public int LIFE_REFILL_TIME = 1800;
	public int POWERUP_BONUS = 1;
	public int DAILY_BONUS = 1;
	public int DAY_COINS_BONUS = 100;
	/// <summary>
	/// These two are static, unlike the surrounding values, so they are read without the instance.
	/// </summary>
	public static int END_EXTRA_CARDS_VALUE = 5;
	public static int END_EXTRA_TIME_VALUE = 30;
	/// <summary>
	/// Both dictionaries are keyed by gift name, matching GIFT_LIFE's value; the defaults cover
	/// only "life".
	/// </summary>
	public Dictionary<string, int> giftsCooldowns = new Dictionary<string, int>() { { "life", 86400 } };
	public Dictionary<string, int> giftsMaxQnt = new Dictionary<string, int>() { { "life", 1 } };
	public string notification_title = string.Empty;
	public string notification_description = string.Empty;
	public bool GIFT_LIFE_ALLOWED = true;
	public List<TreasureVO> TREASURES = new List<TreasureVO>();
	public Dictionary<int, bool> INVITE_DISPLAY = new Dictionary<int, bool>();
	public Dictionary<int, int> TUTORIALS = new Dictionary<int, int>();
	public Dictionary<int, FriendHelperVO> FRIEND_HELPER = new Dictionary<int, FriendHelperVO>();
	#endregion

	#region Rules
	public int RATE_US_LEVELS_DELTA = 10;
	public int STREAK_MULTIPLIER_BORDER = 20;
	public string FRIEND_BOOST_EXTRA_CARDS = "friend_boost_extra_cards";
	public string GIFT_LIFE = "life";
	public string GIFT_DWARF = "dwarf";
	public string GIFT_ELF = "elf";
	public string GIFT_WIZARD = "wizard";
	public float card_width = 80f;
	public float card_height = 110f;
	public float TABLE_HEIGHT = 320f;
	public float ROW_DISTANCE = 30f;
	public float BLITZ_LINES_FACTOR = 0.3f;
	public int MAX_CARDS_PER_ROW = 10;
	public float Start_single_card_animation_duration = 0.3f;
	public float Start_table_animation_duration = 1.5f;

	public static string BOOST_ANTI_GOBLIN = "boost_anti_goblin";
	public static string BOOST_CURE_ALL_COBEWEB = "boost_cure_all_cobeweb";
	public static string BOOST_CURE_ALL_FROZEN = "boost_cure_all_frozen";
	public static string BOOST_CURE_ALL_INFECTED = "boost_cure_all_infected";
	public static string BOOST_CURE_ALL_SAND = "boost_cure_all_sand";
	public static string BOOST_CURE_ALL_WAX = "boost_cure_all_wax";
	public static string BOOST_CURE_ALL_WOOD = "boost_cure_all_wood";
	public static string BOOST_DWARF = "boost_dwarf";
	public static string BOOST_ELF = "boost_elf";
	public static string BOOST_EXTRA_CARDS = "boost_extra_cards";
	public static string BOOST_EXTRA_JOKER = "boost_extra_joker";
	public static string BOOST_EXTRA_TIME = "boost_extra_time";
	public static string BOOST_GOBLIN = "boost_goblin";
	public static string BOOST_HIGHLIGHT_DECK = "boost_highlight_deck";
	public static string BOOST_HIGHLIGHT_MATCHED = "boost_highlight_matched";
	public static string BOOST_HORIZONTAL_EXPLOSIVES = "boost_horizontal_explosives";
	public static string BOOST_OPEN_BOOST_SLOT = "boost_open_boost_slot";
	public static string BOOST_PERMANENT_DWARF = "boost_permanent_dwarf";
	public static string BOOST_PERMANENT_ELF = "boost_permanent_elf";
	public static string BOOST_PERMANENT_GOBLIN = "boost_permanent_goblin";
	public static string BOOST_PERMANENT_WIZARD = "boost_permanent_wizard";
	public static string BOOST_SAVE_CARD = "boost_save_card";
	public static string BOOST_SEE_DECK_CARDS = "boost_see_deck_cards";
	public static string BOOST_SHOW_ALL_CARDS = "boost_show_all_cards";
	public static string BOOST_SHUFFLE_VISIBLE_CARDS = "boost_shuffle_visible_cards";
	public static string BOOST_TAKE_AWAY_CARDS = "boost_take_away_cards";
	public static string BOOST_UNDO = "boost_undo";
	public static string BOOST_UNLOCK_ALL_SLOTES = "boost_unlock_all_slotes";
	public static string BOOST_VERTICAL_EXPLOSIVES = "boost_vertical_explosives";
	public static string BOOST_WIZARD = "boost_wizard";
	public static string END_BOOST_EXTRA_CARDS = "end_boost_extra_cards";
	public static string END_BOOST_EXTRA_TIME = "end_boost_extra_time";
	public static string UNDO_MOVE = "undo_move";

	// the order of the pre-level panel's buttons booster_1..booster_6
	public static List<string> PUZZLE_PRE_LEVEL_BOOSTERS = new List<string>() { BOOST_TAKE_AWAY_CARDS, BOOST_EXTRA_JOKER, BOOST_SHOW_ALL_CARDS, BOOST_EXTRA_CARDS, BOOST_ELF, BOOST_EXTRA_TIME };
	public static List<string> PUZZLE_PERMANENT_BOOSTERS = new List<string>() { BOOST_UNDO, BOOST_HIGHLIGHT_DECK, BOOST_HIGHLIGHT_MATCHED, BOOST_SAVE_CARD };
	public static List<string> WILD_CARDS = new List<string>();
	/// <summary>
	/// The thirteen faces in rank order. CardValue indexes into them, and CardOperations ranks
	/// cards by their position.
	/// </summary>
	private static string[] _card_values = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
	#endregion

	#region Free coins
	public static FreeCoinsManager freeCoinsManager;
	public static bool isFreeCoinsTimerActive = false;
	public static float free_coins_timer = 600f;
	public static float currentFreeCoinsTimer = 0f;
	#endregion

	#region Runtime state
	[HideInInspector] public Login loginManager;
	[HideInInspector] public PopUpsControllerBase popupsController;
	[HideInInspector] public GiftsButtonManager giftsButton;
	[HideInInspector] public bool mapFirstLoad;
	[HideInInspector] public bool fontsAreReady;
	[HideInInspector] public float stoppedMusic;

	// code -> name, in the order of the language panel's slots
	public Dictionary<string, string> languages = new Dictionary<string, string>() {
		{ "en", "English" }, { "de", "Deutsch" }, { "el", "Ελληνικά" }, { "es", "Español" }, { "fr", "Français" }, { "it", "Italiano" },
		{ "nb", "Norsk" }, { "nl", "Nederlands" }, { "pt", "Português" }, { "sv", "Svenska" }, { "tr", "Türkçe" } };
	#endregion

	#region Screen
	public const float DESIGN_HEIGHT = 800f;
	[HideInInspector] public float screenWidth;
	[HideInInspector] public float screenHeight;
	[HideInInspector] public float pixelSize = 1f;		// UI units per screen pixel
	/// <summary>
	/// MeasureScreen sets this to the screen height in pixels; DESIGN_HEIGHT holds only until then.
	/// </summary>
	[HideInInspector] public float multy = DESIGN_HEIGHT;
	[HideInInspector] public float dialogsResolution = DESIGN_HEIGHT;
	[HideInInspector] public float dialogsMulty = 1f;	// UI scale of the dialogs against the design height
	[HideInInspector] public float delta_y;
	#endregion

	static AppConfig() {
		// Fills WILD_CARDS with wild_card_1 through wild_card_13 once, before any static member is
		// used.
		for (int i = 1; i <= 13; i++) {
			WILD_CARDS.Add("wild_card_" + i);
		}
	}

	private void Awake() {
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		// Without GAME_SERVER_URL, a built-in local address is used. A trailing '/' is trimmed so
		// the appended paths such as /api get a single slash.
		if (string.IsNullOrEmpty(server)) {
			server = "http://127.0.0.1:8085";
		}
		server = server.TrimEnd('/');
		REST_API_BASE_URL = server + "/api";
		GATEWAY_URL = server + "/gateway.php";
		string og = Environment.GetEnvironmentVariable("GAME_OG_URL");
		// When GAME_OG_URL is set, it replaces the default path under the server and loses its
		// trailing '/'.
		OG_SERVICE_URL = string.IsNullOrEmpty(og) ? server + "/og" : og.TrimEnd('/');
		// livesXpromoUrl is static, so a value set before this Awake is kept.
		if (string.IsNullOrEmpty(livesXpromoUrl)) {
			livesXpromoUrl = server + "/xpromo/";
		}
		MeasureScreen();
	}

	private void Update() {
		// Measures again each frame until a nonzero height has been recorded.
		if (screenHeight == 0f) {
			MeasureScreen();
		}
	}

	private void MeasureScreen() {
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		// On screens 1080 pixels tall or more, one UI unit covers two pixels.
		pixelSize = Screen.height >= 1080 ? 0.5f : 1f;
		multy = Screen.height;
		// With dialogsResolution at its 800 default, a 1080-high screen gives dialogsMulty = 1080
		// × 0.5 / 800 = 0.675 and delta_y = (800 − 540) / 2 = 130. A 720-high screen gives 0.9 and
		// 40.
		dialogsMulty = multy * pixelSize / dialogsResolution;
		delta_y = (dialogsResolution - Screen.height * pixelSize) * 0.5f;
	}

	public bool isTablet() {
		float longSide = Mathf.Max(Screen.width, Screen.height);
		// The short side is at least 1, so a zero-sized screen cannot divide by zero.
		float shortSide = Mathf.Max(1f, Mathf.Min(Screen.width, Screen.height));
		// A ratio under 1.7 counts as a tablet: 1024x768 gives 1.33 and returns true, while
		// 1920x1080 gives 1.78 and returns false.
		return longSide / shortSide < 1.7f;
	}

	private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
	public AudioClip GetClipByName(string clip_name) {
		AudioClip clip;
		// A missing or destroyed clip is replaced by a new empty one with that name and cached, so
		// later calls for that name return the same clip.
		if (!_clips.TryGetValue(clip_name, out clip) || clip == null) {
			clip = new AudioClip();
			clip.name = clip_name;
			_clips[clip_name] = clip;
		}
		return clip;
	}

	public string Md5Sum(string strToEncrypt) {
		// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving a
		// 32-character string.
		byte[] hashBytes = MD5.Create().ComputeHash(new UTF8Encoding().GetBytes(strToEncrypt));
		StringBuilder hashString = new StringBuilder();
		for (int i = 0; i < hashBytes.Length; i++) {
			hashString.Append(hashBytes[i].ToString("x2"));
		}
		return hashString.ToString();
	}

	public string CardValue(int i) {
		// i wraps modulo 13: 0 gives "A", 12 gives "K", and 13 gives "A" again.
		return _card_values[i % _card_values.Length];
	}

	public void UnSetNotifications() {
		// local notifications are not scheduled on this platform
	}

	public void Console() {
	}

	public void ShowTimeLog() {
	}
}
