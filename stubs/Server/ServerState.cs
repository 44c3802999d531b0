// The game server's stand-in: the players' state, kept in memory for one run (per guest id and per Facebook id).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public class GiftState
	{
		public int Quantity;
		public double Timestamp;
	}

	public class User
	{
		public string Id, Type, Name, Photo, DeviceId;
		public int Cash = 500, MaxLevel = 1, CurrentLevel = 1, Treasures, LifeSlots = 5, OwnedAreas = 1;
		public double Lives = 5, LivesAt, FreeUntil;
		public List<int> Scores = new List<int>(), Stars = new List<int>(); // index = level number - 1
		public Dictionary<string, int> Items = new Dictionary<string, int>();
		public Dictionary<string, GiftState> Gifts = new Dictionary<string, GiftState>();
		public int BonusDay = -1, Consecutive, BonusCoins; // BonusCoins: the daily bonus granted and not yet collected

		public int OverallScore { get { return Scores.Sum(); } }
		public int OverallStars { get { return Stars.Sum(); } }
		public string HighScores { get { return string.Join(",", Scores.Select((s, i) => s + "-" + Stars[i])); } }

		// Lives now: the stored value plus the refill since it was stored, at most the slots.
		public double LivesNow(double now)
		{
			if (Lives >= LifeSlots) return Lives;
			return Math.Min(LifeSlots, Lives + (now - LivesAt) / GameData.LifeRefillTime);
		}

		public void SetLives(double lives, double now)
		{
			Lives = lives;
			LivesAt = now;
		}

		public int FreeLives(double now) { return Math.Max(0, (int)(FreeUntil - now)); }

		// Takes a life unless lives are unlimited; false when there is none.
		public bool TakeLife(double now)
		{
			if (FreeLives(now) > 0) return true;
			double l = LivesNow(now);
			if (l < 1) return false;
			SetLives(l - 1, now);
			return true;
		}

		// Records a played level; true when the next level opened.
		public bool Record(int level, int score, int stars)
		{
			if (stars < 1 || level > MaxLevel || level > Scores.Count + 1) return false;
			if (level == Scores.Count + 1) {
				Scores.Add(score);
				Stars.Add(stars);
			} else {
				Scores[level - 1] = Math.Max(Scores[level - 1], score);
				Stars[level - 1] = Math.Max(Stars[level - 1], stars);
			}
			if (level == MaxLevel && level < GameData.LevelCount && GameData.AreaOf(level + 1) <= OwnedAreas) {
				MaxLevel++;
				return true;
			}
			return false;
		}
	}

	public class ServerState
	{
		public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
		public readonly Dictionary<string, string> DeviceToMobi = new Dictionary<string, string>();
		public readonly HashSet<string> Orders = new HashSet<string>();
		public readonly Dictionary<string, int> StatsByType = new Dictionary<string, int>();
		public readonly List<string> Stats = new List<string>(); // the last events received (JSON), then dropped
		public readonly List<string> Stories = new List<string>(); // the Facebook story posts received: action and fields
		public int NewPlayerMaxLevel = 1;
		public bool PlayerAmongFriends; // the game init lists a Facebook player among its own friends
		int _nextMobi = 500001;

		public static readonly string[] FriendIds = { "100002", "100003", "100004" };
		public const string PlayerFbId = "100001";

		public ServerState(int newPlayerMaxLevel)
		{
			NewPlayerMaxLevel = Math.Max(1, Math.Min(newPlayerMaxLevel, GameData.LevelCount));
			string[] names = { "Anna", "Ben", "Carla" };
			int[] levels = { 6, 3, 12 };
			for (int f = 0; f < FriendIds.Length; f++) {
				User u = Create("fb", FriendIds[f], names[f], levels[f]);
				for (int n = 1; n < levels[f]; n++) {
					u.Stars[n - 1] = 1 + (n + f) % 3;
					u.Scores[n - 1] = GameData.GetLevel(n).Stars[u.Stars[n - 1] - 1] + 7 * n;
				}
			}
		}

		public static string Key(string type, string id) { return (type == "fb" ? "fb:" : "mobi:") + id; }

		public User Find(string type, string id)
		{
			User u;
			return id != null && Users.TryGetValue(Key(type, id), out u) ? u : null;
		}

		// A new player: level 1, or further on with the passed levels recorded (--max-level).
		public User Create(string type, string id, string name, int maxLevel)
		{
			User u = new User { Id = id, Type = type == "fb" ? "fb" : "mobi", Name = name };
			u.OwnedAreas = GameData.AreaOf(maxLevel);
			u.MaxLevel = maxLevel;
			for (int n = 1; n < maxLevel; n++) {
				u.Scores.Add(GameData.GetLevel(n).Stars[1]);
				u.Stars.Add(2);
			}
			u.CurrentLevel = maxLevel;
			u.Treasures = Enumerable.Range(1, u.OwnedAreas).Count(a => u.OverallStars >= GameData.ChestStars(a));
			foreach (ItemData i in GameData.Items) u.Items[i.Name] = 0;
			Users[Key(u.Type, id)] = u;
			return u;
		}

		public User Guest(string deviceId)
		{
			string mobi;
			if (!DeviceToMobi.TryGetValue(deviceId, out mobi)) {
				mobi = (_nextMobi++).ToString();
				DeviceToMobi[deviceId] = mobi;
				Create("mobi", mobi, "Guest", NewPlayerMaxLevel).DeviceId = deviceId;
			}
			return Find("mobi", mobi);
		}

		public User Facebook(string uid)
		{
			return Find("fb", uid) ?? Create("fb", uid, uid == PlayerFbId ? "Player" : "Player " + uid, NewPlayerMaxLevel);
		}

		// The AMF header's user: {userId, userType "mobi"|"fb"}.
		public User FromHeader(string type, string id)
		{
			if (string.IsNullOrEmpty(id)) return null;
			return type == "fb" ? Facebook(id) : Find("mobi", id);
		}

		// Guest to Facebook: the Facebook account takes the guest's progress when it has less.
		public void Merge(User guest, User fb)
		{
			if (guest == null || guest.MaxLevel <= fb.MaxLevel && guest.Scores.Count <= fb.Scores.Count) return;
			fb.Cash = guest.Cash; fb.MaxLevel = guest.MaxLevel; fb.CurrentLevel = guest.CurrentLevel; fb.Treasures = guest.Treasures;
			fb.LifeSlots = guest.LifeSlots; fb.Lives = guest.Lives; fb.LivesAt = guest.LivesAt; fb.FreeUntil = guest.FreeUntil;
			fb.OwnedAreas = guest.OwnedAreas;
			fb.Scores = new List<int>(guest.Scores); fb.Stars = new List<int>(guest.Stars);
			fb.Items = new Dictionary<string, int>(guest.Items);
		}
	}
}
