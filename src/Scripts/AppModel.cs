/*
 * Holds app-wide catalogues (levels, areas, packages, items, store purchases and SKU details),
 * downloads missing background images into persistent storage, reports gameplay statistics and
 * starts in-app billing. Background downloads go one file at a time: a Get...IfNeeded method picks
 * a missing file, records its folder and name in shared fields and requests it. The SaveBytesAs
 * callback then restores those fields before SaveBytes writes the file and, for map backgrounds,
 * asks for the next one. Each SendStats_ helper builds a JSON record that the private SendStats
 * overloads stamp with shared fields and post as Base64 form data. Billing handlers attach in
 * InitPricing and detach once a query succeeds or fails.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AppModel : MonoBehaviour
{
    /// <summary>
    /// DataUpdate is raised through Updated. backgroundUpdate is raised after a background file is
    /// saved, or once every map background is found on disk.
    /// </summary>
    public delegate void WorldUpdate(GameEventArgs gea);
    public event WorldUpdate DataUpdate;
    public event EventHandler backgroundUpdate;

    public List<LevelVO> levels_library = new List<LevelVO>();
    public List<AreaVO> areas_library = new List<AreaVO>();
    public List<PackageVO> packages = new List<PackageVO>();

    public List<GooglePurchase> google_purchases = new List<GooglePurchase>();
    public List<GoogleSkuInfo> google_sku_info = new List<GoogleSkuInfo>();
    public Dictionary<string, ItemVO> items_library = new Dictionary<string, ItemVO>();

    [HideInInspector]
    private List<string> _skus = new List<string>();

    private static AppModel _instance;
    /// <summary>
    /// Created lazily on first access, so any caller can use it without placing an AppModel in a
    /// scene.
    /// </summary>
    public static AppModel Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AppModel");
                // Keeps the object, and with it running coroutines and event subscribers, alive
                // across scene loads.
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AppModel>();
            }

            return _instance;
        }
    }

    private bool _sound = true;
    private bool _music = true;
    /// <summary>
    /// GetBackgroundIfNeeded checks indexes 3 through this value inclusive, which is 41 files.
    /// </summary>
    private int mapBackroundCount = 43;

    public bool try_again;
    public bool show_fb_login;
    public bool show_promo;
    public bool is_bonus;
    public int consecutive_days;
    public string user_type;
    public bool buyAfterCoinsPurchase;

    private string deviceName;
    private string downloadSourceType;
    private string downloadSourceName;

    private int _query_inventory_tries;
    /// <summary>
    /// The work runs as a coroutine on this component, so the component must be active for it to
    /// proceed.
    /// </summary>
    public void CheckBackground()
    {
        StartCoroutine(InitBackgroundsDownloader());
    }

    /// <summary>
    /// Scans packages linearly for a matching id. With a package id of 5 and a server_id of 105,
    /// "5" maps to "105". When no package matches, it logs an error and returns "0".
    /// </summary>
    public string ProductStoreIdToServerId(string product_id)
    {
        // int.Parse throws a FormatException on a non-numeric id, before any lookup happens.
        int productId = int.Parse(product_id);
        for (int i = 0; i < packages.Count; i++)
        {
            if (packages[i].id == productId)
                return packages[i].server_id.ToString();
        }

        AppModel.Instance.SendStats_error("ProductStoreIdToServerId", "Cannot find [product store id] in packages by product_id [" + product_id + "]");
        return "0";
    }

    IEnumerator InitBackgroundsDownloader()
    {
        // Polls once per frame until the screen height is known and fonts are loaded, and only
        // then checks for backgrounds.
        while (AppConfig.Instance.screenHeight == 0f || !AppConfig.Instance.fontsAreReady)
        {
            yield return new WaitForEndOfFrame();
        }

        GetBackgroundIfNeeded();
    }

    public void GetBackgroundIfNeeded()
    {
        string deviceName = retinaProAtlasController.realDeviceName;
        // Shared with SaveBytes and SaveBackgroundPicture, which build their target path from this
        // field.
        downloadSourceType = "MapBackgrounds_07_2015";

        // Swaps "/gateway.php" in the gateway URL for the resources path, then appends the folder
        // and the URL-escaped device name, ending with a slash that the file name follows.
        string url = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + downloadSourceType + "/" + WWW.EscapeURL(deviceName) + "/";

        // Special indexes keep a trailing underscore: 23 gives "map_23_.jpg", while 5 gives
        // "map_5.jpg".
        for (int i = 3; i <= mapBackroundCount; i++)
        {
            // 23, 33, 34, 35 IDs are special cases
            if (i == 23)
                downloadSourceName = "map_23_.jpg";
            else if (i == 33)
                downloadSourceName = "map_33_.jpg";
            else if (i == 34)
                downloadSourceName = "map_34_.jpg";
            else if (i == 35)
                downloadSourceName = "map_35_.jpg";
            else
                downloadSourceName = "map_" + i + ".jpg";

            string path = Application.persistentDataPath;
            path = Path.Combine(path, downloadSourceType);
            path = Path.Combine(path, deviceName);
            path = Path.Combine(path, downloadSourceName);

            // On the first missing file, the readiness flag is cleared, one download is requested
            // and the method returns. At most one map file is requested per call, and the next
            // request comes from SaveBytes after the save.
            if (!File.Exists(path))
            {
                PlayerPrefs.SetInt("map_backgrounds_ready_12_2016", 0);

                string urlToDownload = url + downloadSourceName;
                try
                {
                    // SaveBytesAs captures the names now, so the save uses them even if the shared
                    // fields change before the bytes arrive.
                    WWWSingleton.Instance.RunRequestGetBytes(urlToDownload, SaveBytesAs(downloadSourceType, downloadSourceName));
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning("[AppModel] [GetBackgroundIfNeeded] Error. Image [" + urlToDownload + "] not downloaded. Error message: " + ex.Message);
                }
                return;
            }
        }

        // Reached only when every file from 3 to mapBackroundCount exists locally. The flag is
        // then set and listeners are told.
        PlayerPrefs.SetInt("map_backgrounds_ready_12_2016", 1);
        if (backgroundUpdate != null)
            backgroundUpdate();
    }

    /// <summary>
    /// Picks a zone image number. With levelId above 0 it uses one zone per 20 levels; otherwise it
    /// uses zoneId when above 0, and 1 when neither is given. It requests that single file if it is
    /// missing and sets no readiness flag.
    /// </summary>
    public void GetLevelBackgroundIfNeeded(int levelId = 0, int zoneId = 0)
    {
        string deviceName = retinaProAtlasController.realDeviceName;
        downloadSourceType = "LevelsBackgrounds";

        string url = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + downloadSourceType + "/" + WWW.EscapeURL(deviceName) + "/";

        int i = 1;

        if(levelId > 0)
        {
            // The division is on ints, so it already floors. Level 45 gives (44 / 20) + 1 = 3, so
            // the file is "zone-3.jpg".
            i = Mathf.FloorToInt((levelId - 1) / 20) + 1;
            // Levels 1 to 20 use the map background set instead of a zone image.
            if (levelId < 21)
            {
                GetBackgroundIfNeeded();
                return;
            }
        }
        else if(zoneId > 0)
        {
            i = zoneId;
        }

        // Caps the number at 33. Level 700 gives 699 / 20 + 1 = 35, which becomes 33.
        i = System.Math.Min(i, 33);

        downloadSourceName = "zone-" + i + ".jpg";

        string path = Application.persistentDataPath;
        path = Path.Combine(path, downloadSourceType);
        path = Path.Combine(path, deviceName);
        path = Path.Combine(path, downloadSourceName);

        if (!File.Exists(path))
        {
            string urlToDownload = url + downloadSourceName;
            try
            {
                WWWSingleton.Instance.RunRequestGetBytes(urlToDownload, SaveBytesAs(downloadSourceType, downloadSourceName));
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("[AppModel] [GetLevelBackgroundIfNeeded] Error. Image [" + urlToDownload + "] not downloaded. Error message: " + ex.Message);
            }
        }
    }

    // A download's callback: saves under the folder and name it was started with, though another download started since.
    System.Action<byte[]> SaveBytesAs(string sourceType, string sourceName)
    {
        return delegate (byte[] bytes) { downloadSourceType = sourceType; downloadSourceName = sourceName; SaveBytes(bytes); };
    }

    /// <summary>
    /// Writes into persistentDataPath under the folder, device name and file name held in the
    /// shared fields. It creates directories as needed and overwrites any existing file.
    /// </summary>
    public void SaveBytes(byte[] bytes)
    {
        string deviceName = retinaProAtlasController.realDeviceName;

        string path = Application.persistentDataPath;
        string newPath = Path.Combine(path, downloadSourceType);
        if (!Directory.Exists(newPath))
            Directory.CreateDirectory(newPath);

        newPath = Path.Combine(newPath, deviceName);
        if (!Directory.Exists(newPath))
            Directory.CreateDirectory(newPath);

        newPath = Path.Combine(newPath, downloadSourceName);
        File.WriteAllBytes(newPath, bytes);

        // Map backgrounds chain here: while the player's max_level is above 20, each save triggers
        // the next missing download, until GetBackgroundIfNeeded finds all files present.
        if (downloadSourceType == "MapBackgrounds_07_2015" && PlayerModel.Instance.player.max_level > 20)
            GetBackgroundIfNeeded();

        if (backgroundUpdate != null)
            backgroundUpdate();
    }

    /// <summary>
    /// Encodes the texture as PNG and stores it under whatever folder and name the shared fields
    /// hold at the time of the call, with the same follow-up as SaveBytes.
    /// </summary>
    public void SaveBackgroundPicture(Texture2D texture)
    {
        string deviceName = retinaProAtlasController.realDeviceName;

        string path = Application.persistentDataPath;
        string newPath = Path.Combine(path, downloadSourceType);
        if (!Directory.Exists(newPath))
            Directory.CreateDirectory(newPath);

        newPath = Path.Combine(newPath, deviceName);
        if (!Directory.Exists(newPath))
            Directory.CreateDirectory(newPath);

        newPath = Path.Combine(newPath, downloadSourceName);
        File.WriteAllBytes(newPath, texture.EncodeToPNG());

        if (downloadSourceType == "MapBackgrounds_07_2015" && PlayerModel.Instance.player.max_level > 20)
            GetBackgroundIfNeeded();

        if (backgroundUpdate != null)
            backgroundUpdate();
    }

    /// <summary>
    /// Passes gea, which may be null, to every DataUpdate subscriber.
    /// </summary>
    public void Updated(GameEventArgs gea = null)
    {
        if (DataUpdate != null)
        {
            DataUpdate(gea);
        }
    }

    /// <summary>
    /// The setter stores "on" or "off" under a key that includes the app version, so each version
    /// keeps its own setting.
    /// </summary>
    public bool Sound
    {
        get { return _sound; }
        set
        {
            _sound = value;
            if (_sound)
                PlayerPrefs.SetString("s_t_sound" + AppConfig.Instance.app_version, "on");
            else
                PlayerPrefs.SetString("s_t_sound" + AppConfig.Instance.app_version, "off");
        }
    }
    public bool Music
    {
        get { return _music; }
        set
        {
            _music = value;
            if (_music)
                PlayerPrefs.SetString("s_t_music" + AppConfig.Instance.app_version, "on");
            else
                PlayerPrefs.SetString("s_t_music" + AppConfig.Instance.app_version, "off");
        }
    }

    public void SendStats_post_level_fail(string fail_id, int level_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("fail_id", fail_id);
        form.AddField("level_id", level_id);
    }
    /// <summary>
    /// Writes the id and message to the Unity error log.
    /// </summary>
    public void SendStats_error(string error_id, string error_message)
    {
        JSONObject js = new JSONObject();
        js.AddField("error_id", error_id);
        js.AddField("text", error_message);

        Debug.LogError("Error [" + error_id + "] " + error_message);
    }
    public void SendStats_level_fail(int level_id, string fail_id)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", level_id);
        js.AddField("fail_id", fail_id);
        SendStats("fail_reason", js);
    }
    /// <summary>
    /// Sends three records, each tagged with its own "type", in one batched request.
    /// </summary>
    public void SendStats_level_complete(int level_id, int stars, int score, int bubbles, int buyer)
    {
        JSONObject stars_js = new JSONObject();
        stars_js.AddField("level_id", level_id);
        stars_js.AddField("stars_ach", stars);
        stars_js.AddField("type", "stars_num");

        JSONObject score_js = new JSONObject();
        score_js.AddField("level_id", level_id);
        score_js.AddField("score", score);
        score_js.AddField("type", "score");

        JSONObject bubbles_js = new JSONObject();
        bubbles_js.AddField("level_id", level_id);
        bubbles_js.AddField("num_bubbles", bubbles);
        bubbles_js.AddField("is_buyer", buyer);
        bubbles_js.AddField("type", "moves_left");
        JSONObject[] arrResult = new JSONObject[] { stars_js, score_js, bubbles_js };
        StartCoroutine(SendStats(arrResult));
    }
    public void SendStats_bubble_delta(int level_id, int bubbles, int buyer)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", level_id);
        js.AddField("num_bubbles", bubbles);
        js.AddField("is_buyer", buyer);
        SendStats("moves_left", js);
    }
    public void SendStats_score(int level_id, int score)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", level_id);
        js.AddField("score", score);
        SendStats("score", js);
    }
    public void SendStats_stars_num(int level_id, int stars)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", level_id);
        js.AddField("stars_ach", stars);
        SendStats("stars_num", js);
    }
    public void SendStats_level_attempts(int level_id)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", level_id);
        SendStats("attempts", js);
    }
    public void SendStats_helper_use(string helper_id)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", PlayerModel.Instance.player.current_level);
        js.AddField("helper_id", helper_id);
        SendStats("helper_use", js);
    }
    public void SendStats_helper_buy(string helper_id, int cost)
    {
        JSONObject js = new JSONObject();
        js.AddField("level_id", PlayerModel.Instance.player.current_level);
        js.AddField("helper_id", helper_id);
        js.AddField("currencyType", "coins");
        js.AddField("currencyCost", cost);
        // The flag is read into the report and then cleared, so it tags only this one purchase.
        js.AddField("afterPurchase", buyAfterCoinsPurchase);

        buyAfterCoinsPurchase = false;

        SendStats("helper", js);
    }

    /// <summary>
    /// An empty or null guest id sends nothing.
    /// </summary>
    public void SendStats_merge(string guestId)
    {
        if (string.IsNullOrEmpty(guestId))
        {
            return;
        }

        JSONObject js = new JSONObject();
        js.AddField("guestId", guestId);
        SendStats("mobile_merge", js);
    }

    public void SendStats_purchase_award(string pkg_type, int pkg_award)
    {
        JSONObject js = new JSONObject();
        js.AddField("currencyType", pkg_type);
        js.AddField("currencyAward", pkg_award);
        SendStats("purchase_award", js);
    }
    public void SendStats_buyer(string pkg_type, int pkg_id)
    {
        JSONObject js = new JSONObject();
        js.AddField("package_type", pkg_type);
        js.AddField("package_id", pkg_id);
        js.AddField("max_level", PlayerModel.Instance.player.max_level);
        SendStats("buyer_stats", js);
    }

    public void SendStats_new_user_award()
    {
        JSONObject js = new JSONObject();
        js.AddField("initialCoins", PlayerModel.Instance.player.cash);
        js.AddField("initialCash", 0);
        SendStats("new_user_award", js);
    }

    public void SendStats_online_users(bool initialLogin = false)
    {
        JSONObject js = new JSONObject();
        js.AddField("initialLogin", initialLogin);
        SendStats("log_online_users", js);
    }

    public void SendStats_rate_us()
    {
        JSONObject js = new JSONObject();
        js.AddField("rated", 1);
        SendStats("rating", js);
    }


    /// <summary>
    /// Turns a null payload into an empty object, tags it with the type and sends it as a
    /// one-element batch.
    /// </summary>
    private void SendStats(string type, JSONObject sendData)
    {
        if (sendData == null)
        {
            sendData = new JSONObject();
        }
        sendData.AddField("type", type);
        JSONObject[] arrResult = new JSONObject[] { sendData };
        StartCoroutine(SendStats(arrResult));
    }

    /// <summary>
    /// Does nothing without a stats URL or a batch. Otherwise it adds shared fields to each record,
    /// joins the records into a JSON array, Base64-encodes its UTF-8 bytes and posts them as a
    /// form.
    /// </summary>
    private IEnumerator SendStats(JSONObject[] sendData)
    {
        if (string.IsNullOrEmpty(AppConfig.Instance.STATS_URL) || sendData == null)
        {
            yield break;
        }

        // Social-login users report their player user_id; everyone else reports "guest_" followed
        // by mobi_id.
        string uid = Instance.user_type == "fb" ?
            PlayerModel.Instance.player.user_id :
            "guest_" + PlayerModel.Instance.mobi_id;
        // Seconds since the Unix epoch in UTC, truncated to int for the timestamp field.
        System.TimeSpan t = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1);

        string stringData = "[";
        for (int i = 0; i < sendData.Length; i++)
        {
            // Null entries are skipped. A comma goes in only once something follows "[", so a
            // batch with no valid records is sent as "[]".
            if (sendData[i] == null)
            {
                continue;
            }
            // These fields are added to the caller's own JSONObject instances.
            sendData[i].AddField("gameId", "solitairesafari_android");
            sendData[i].AddField("platform", (Instance.user_type == "fb" ? "facebook_" : "guest_") + "android");
            sendData[i].AddField("uid", uid);
            sendData[i].AddField("timestamp", (int)t.TotalSeconds);
            sendData[i].AddField("isGuest", Instance.user_type != "fb");

            if (stringData != "[")
            {
                stringData += ",";
            }
            stringData += sendData[i].ToString();

        }
        stringData += "]";

        var bytesToEncode = Encoding.UTF8.GetBytes(stringData);

        WWWForm data = new WWWForm();
        data.AddField("userId", uid);
        data.AddField("token", string.Empty);
        // The hash is AppConfig's Md5Sum of the uid, with an empty string as prefix.
        data.AddField("hash", AppConfig.Instance.Md5Sum(string.Empty + uid));
        data.AddField("data", System.Convert.ToBase64String(bytesToEncode));

        WWW www = new WWW(AppConfig.Instance.STATS_URL, data);

        // Waits for the request to finish; the response is not inspected.
        yield return www;
    }

    /// <summary>
    /// Starts billing only when no SKU details are stored yet. The four handlers are subscribed
    /// before init, so they are in place for its result.
    /// </summary>
    public void InitPricing()
    {
        if (Instance.google_sku_info == null || Instance.google_sku_info.Count < 1)
        {
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
            GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;

            InitPricingAndroid();
        }
    }

    private void InitPricingAndroid()
    {
        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
    }

    /// <summary>
    /// Builds one SKU per package as PRODUCT_ID followed by the package id, so package 7 gives
    /// PRODUCT_ID + "7", and queries their inventory.
    /// </summary>
    void OnBillingSupported()
    {
        string[] result = new string[Instance.packages.Count];

        for (int i = 0; i < Instance.packages.Count; i++)
        {
            result[i] = AppConfig.Instance.PRODUCT_ID + Instance.packages[i].id.ToString();
        }
        GoogleIAB.queryInventory(result);
    }

    /// <summary>
    /// Detaches all four handlers first, so later billing events don't land here, then stores the
    /// returned purchases and product details.
    /// </summary>
    void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
    {
        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;

        AppModel.Instance.google_purchases = purchases;
        AppModel.Instance.google_sku_info = products;

        // Requests consumption of every purchase the query returned.
        var consumeSkus = new string[purchases.Count];
        for (var i = 0; i < purchases.Count; i++)
            consumeSkus[i] = purchases[i].productId;

        GoogleIAB.consumeProducts(consumeSkus);
    }

    /// <summary>
    /// Re-runs init while fewer than 30 retries have been made, then detaches all four handlers in
    /// either case.
    /// </summary>
    void OnBillingNotSupported(string error)
    {
        if(_query_inventory_tries < 30)
        {
            _query_inventory_tries++;
            InitPricingAndroid();
        }

        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
    }

    /// <summary>
    /// Same retry limit as OnBillingNotSupported, plus the connection_problem panel, then detaches
    /// all handlers.
    /// </summary>
    void OnQueryInventoryFailed(string error)
    {
        if (_query_inventory_tries < 30)
        {
            _query_inventory_tries++;
            InitPricingAndroid();
        }
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
    }

    void OnConsumePurchaseSucceeded(GooglePurchase purchase)
    {

    }

    void OnConsumePurchaseFailed(string error)
    {

    }

    /// <summary>
    /// Drops every DataUpdate subscriber when the component is disabled.
    /// </summary>
    void OnDisable()
    {
        if (DataUpdate != null)
            DataUpdate = null;
    }
}
