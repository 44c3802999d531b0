/*
 * Player singleton holding the player record, friend and gift collections, and identifiers backed
 * by PlayerPrefs. Lookups check the friends dictionaries in a fixed order. Gift cooldowns save
 * ChronoModel.current_time under a key built from the user id and gift id, and later compare that
 * stored time against AppConfig's per-gift cooldown. DataUpdate and FriendDataUpdate notify
 * listeners, and both are cleared when the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

/* **************************************
 * Model for storing player's data
 * Example: user id, user name, photo url, level, remaining lifes, level's database.
 * ************************************** */

public class PlayerModel : MonoBehaviour
{
    public delegate void SendUpdate();
    public event SendUpdate DataUpdate;

    public delegate void FriendUpdate(string userId);
    public event FriendUpdate FriendDataUpdate;

    public PlayerVO player = new PlayerVO();

    public Dictionary<string, UserVO> friends = new Dictionary<string, UserVO>();
    public Dictionary<int, UserVO> friendsToLevels = new Dictionary<int, UserVO>();
    public Dictionary<string, UserVO> random_friends = new Dictionary<string, UserVO>();
    public Dictionary<string, UserVO> facebook_friends = new Dictionary<string, UserVO>();

    public Dictionary<string, GiftVO> gifts_received = new Dictionary<string, GiftVO>();
    public List<GiftVO> gifts_pending = new List<GiftVO>();

    public string fb_token = "_";
    public string mobi_id = "_";

    /// <summary>
    /// Saves the device identifier to PlayerPrefs on first read and returns the saved copy from
    /// then on.
    /// </summary>
    public string device_id
    {
        get {
            if (PlayerPrefs.HasKey("deviceUniqueIdentifier"))
                return PlayerPrefs.GetString("deviceUniqueIdentifier");

            PlayerPrefs.SetString("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
            Debug.Log("[PlayerModel] [get device_id] = " + PlayerPrefs.GetString("deviceUniqueIdentifier"));
            return PlayerPrefs.GetString("deviceUniqueIdentifier");
        }
    }

    /// <summary>
    /// Reading writes 0 when the key is absent, so the key exists after the first read.
    /// </summary>
    public int ratedUs
    {
        get
        {
            int result = 0;
            if (PlayerPrefs.HasKey("ratedUs"))
            {
                result = PlayerPrefs.GetInt("ratedUs");
            }
            else
            {
                PlayerPrefs.SetInt("ratedUs", 0);
            }
            return result;
        }
        set
        {
            PlayerPrefs.SetInt("ratedUs", value);
        }
    }

    private static PlayerModel _instance;

    /// <summary>
    /// Created on first access and kept across scene loads.
    /// </summary>
    public static PlayerModel Instance
    {
        get{
            if(_instance == null) {
                GameObject go = new GameObject("PlayerModel");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PlayerModel>();
			}
			
			return _instance;
            }
        }
				
	public void Updated()
	{
		if(DataUpdate != null){
			DataUpdate();
		}
	}

    /// <summary>
    /// Checks friends first, then facebook_friends, so an id present in both resolves to the
    /// friends entry. An id in neither returns null.
    /// </summary>
    public UserVO GetUser(string user_id)
    {
        if (friends.ContainsKey(user_id))
            return friends[user_id];
        if (facebook_friends.ContainsKey(user_id))
            return facebook_friends[user_id];

        return null;
    }

    /// <summary>
    /// Removes only the first gift with a matching request_id; an id with no match leaves the list
    /// unchanged.
    /// </summary>
    public void RemovePendingGift(string request_id)
    {
        for (int i = 0; i < gifts_pending.Count; i++)
        {
            if(gifts_pending[i].request_id == request_id)
            {
                gifts_pending.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Overwrites any earlier time for the same user and gift, then notifies listeners with that
    /// user id.
    /// </summary>
    public void SaveGiftCooldown(string user_id, string gift_id)
    {
        string playerPrefKey = "giftCooldown_" + user_id + "_" + gift_id;
        PlayerPrefs.SetFloat(playerPrefKey, (float)ChronoModel.Instance.current_time);

        if (FriendDataUpdate != null)
        {
            FriendDataUpdate(user_id);
        }
    }

    /// <summary>
    /// With no saved time, a gift is allowed. Saved at 100 and checked at 250 with a cooldown of
    /// 120, the elapsed 150 is at least 120, so it returns true.
    /// </summary>
    public bool CheckGiftCooldown(string user_id, string gift_id)
    {
        string playerPrefKey = "giftCooldown_" + user_id + "_" + gift_id;
        if (!PlayerPrefs.HasKey(playerPrefKey))
        {
            return true;
        }
        float lastGiftTime = PlayerPrefs.GetFloat(playerPrefKey);
        return (ChronoModel.Instance.current_time - lastGiftTime) >= AppConfig.Instance.giftsCooldowns[gift_id];
    }

    /// <summary>
    /// Returns the seconds left, clamped at 0. Saved at 100 and checked at 160 with a cooldown of
    /// 120, 120 - 60 gives 60.
    /// </summary>
    public float GetGiftCooldown(string user_id, string gift_id)
    {
        string playerPrefKey = "giftCooldown_" + user_id + "_" + gift_id;
        if (!PlayerPrefs.HasKey(playerPrefKey))
        {
            return 0f;
        }
        float lastGiftTime = PlayerPrefs.GetFloat(playerPrefKey);
        return Mathf.Max(0f, (float)(AppConfig.Instance.giftsCooldowns[gift_id] - (ChronoModel.Instance.current_time - lastGiftTime)));
    }

    /// <summary>
    /// Drops all subscribers of both events when the component is disabled.
    /// </summary>
    void OnDisable()
    {
        if (DataUpdate != null)
            DataUpdate = null;

        if (FriendDataUpdate != null)
            FriendDataUpdate = null;
    }
}
