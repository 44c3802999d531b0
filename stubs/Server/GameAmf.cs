// The game server's stand-in: the AMF gateway (/gateway.php) and its services, every reply computed from the player's state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amf;

namespace GameServerStandIn
{
	public class AmfFailure : Exception
	{
		public AmfFailure(string message) : base(message) { }
	}

	public partial class GameServer
	{
		// One AMF0 packet in, one out: each body answered at "<response>/onResult", or "/onStatus" with HTTP 400 on a failure.
		byte[] Gateway(byte[] input, ref int status)
		{
			AmfParser p = new AmfParser(new MemoryStream(input));
			p.ReadInt16();
			int headers = p.ReadInt16();
			Amf3Object user = null;
			for (int i = 0; i < headers; i++) {
				AmfHeader h = AmfHeader.Read(p);
				if (h.Name == "data" && h.Value is Amf3Object) user = (Amf3Object)h.Value;
			}
			int count = p.ReadInt16();
			List<AmfBody> replies = new List<AmfBody>();
			for (int i = 0; i < count; i++) {
				AmfBody b = AmfBody.Read(p);
				AmfBody r = new AmfBody { Response = "null" };
				try {
					r.Content = Call(b.Target, Args(b.Content), user);
					r.Target = b.Response + "/onResult";
				} catch (AmfFailure e) {
					Amf3Object fault = new Amf3Object();
					fault["code"] = "Server.Failure";
					fault["description"] = e.Message;
					r.Content = fault;
					r.Target = b.Response + "/onStatus";
					status = 400;
				}
				replies.Add(r);
			}
			MemoryStream ms = new MemoryStream();
			AmfWriter w = new AmfWriter(ms);
			w.WriteInt16(3);
			w.WriteInt16(0);
			w.WriteInt16((short)replies.Count);
			foreach (AmfBody r in replies) w.Write(r);
			return ms.ToArray();
		}

		static List<object> Args(object content)
		{
			if (content is Amf3Array) return ((Amf3Array)content).DenseArray;
			if (content is IList) return ((IList)content).Cast<object>().ToList();
			return new List<object>();
		}

		static object Arg(List<object> args, int i) { return i < args.Count ? args[i] : null; }

		// The string-keyed part of an argument: item name -> quantity.
		static Dictionary<string, int> Map(object o)
		{
			Dictionary<string, int> m = new Dictionary<string, int>();
			IDictionary<string, object> d = o is Amf3Array ? ((Amf3Array)o).AssociativeArray : o is Amf3Object ? ((Amf3Object)o).Properties : null;
			if (d != null) foreach (var kv in d) m[kv.Key] = Convert.ToInt32(kv.Value);
			return m;
		}

		object Call(string target, List<object> args, Amf3Object header)
		{
			User u = header == null ? null : State.FromHeader(header["userType"] as string, header["userId"] as string);
			if (u == null) throw new AmfFailure("unknown user");
			double now = Now;
			switch (target) {
				case "InitService.game": return InitGame(u, Arg(args, 1) as string, now);
				case "LiveService.removeLife": {
					if (!u.TakeLife(now)) throw new AmfFailure("no lives");
					return Obj("lives", Lives(u, now));
				}
				case "LiveService.getLives": {
					Amf3Object o = new Amf3Object();
					foreach (var kv in Lives(u, now).AssociativeArray) o[kv.Key] = kv.Value;
					return o;
				}
				case "StoreService.purchaseItems":
				case "StoreService.payForItems": return Purchase(u, Map(Arg(args, 0)));
				case "StoreService.addCashCoins": {
					int coins = Convert.ToInt32(Arg(args, 0));
					if (coins <= 0 || coins > u.BonusCoins) throw new AmfFailure("no such bonus");
					u.BonusCoins = 0;
					u.Cash += coins;
					return Obj("cash", u.Cash, "coins", u.Cash);
				}
				case "StoreService.claimArea": return ClaimArea(u, Convert.ToInt32(Arg(args, 0)));
				case "LevelService.startLevel": {
					Dictionary<string, int> boosters = Map(Arg(args, 0));
					int cost = Cost(boosters);
					if (cost > u.Cash) throw new AmfFailure("not enough coins");
					if (!u.TakeLife(now)) throw new AmfFailure("no lives");
					u.Cash -= cost;
					return Obj("lives", Lives(u, now), "cash", u.Cash, "coins", u.Cash);
				}
				case "LevelService.saveUserProgress": return Save(u, args);
				case "GiftsService.acceptGift": return AcceptGift(u, Arg(args, 0) as string, now);
			}
			throw new AmfFailure("unknown service method " + target);
		}

		static Amf3Object Obj(params object[] kv)
		{
			Amf3Object o = new Amf3Object();
			for (int i = 0; i + 1 < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1];
			return o;
		}

		static Amf3Array Dense(IEnumerable<object> items)
		{
			Amf3Array a = new Amf3Array();
			a.DenseArray.AddRange(items);
			return a;
		}

		static Amf3Array Assoc(IDictionary<string, object> d)
		{
			Amf3Array a = new Amf3Array();
			foreach (var kv in d) a.AssociativeArray[kv.Key] = kv.Value;
			return a;
		}

		// lives: double (the fraction is the refill progress), lifeSlots: int, freeLives: seconds of unlimited lives.
		static Amf3Array Lives(User u, double now)
		{
			return Assoc(new Dictionary<string, object> { { "lives", u.LivesNow(now) }, { "lifeSlots", u.LifeSlots }, { "freeLives", u.FreeLives(now) } });
		}

		static Amf3Object ItemObject(ItemData i, User u)
		{
			return Obj("id", i.Id, "name", i.Name, "description", i.Info, "price", i.Price, "level", i.Level, "quantity", u.Items.GetValueOrDefault(i.Name));
		}

		string Photo(User u) { return u.Type == "fb" ? Url + "/avatar/" + u.Id + ".png" : "http://sample.pic"; }

		static Amf3Object LevelObject(int n)
		{
			GameData.Level l = GameData.GetLevel(n);
			return Obj("number", n, "area", GameData.AreaOf(n), "stars", Dense(l.Stars.Cast<object>()), "properties", l.Properties);
		}

		static IEnumerable<object> AreaLevels(int area)
		{
			int first = (area - 1) * GameData.LevelsPerArea + 1;
			return Enumerable.Range(first, Math.Min(GameData.LevelsPerArea, GameData.LevelCount - first + 1)).Select(n => (object)LevelObject(n));
		}

		Amf3Object UserData(User u)
		{
			return Obj("userId", u.Id, "username", u.Name, "photoPath", Photo(u), "value", 0, "treasures", u.Treasures, "overallScore", u.OverallScore,
				"maxLevel", u.MaxLevel, "highScores", u.HighScores, "currentLevel", u.CurrentLevel, "coins", u.Cash, "cash", u.Cash);
		}

		Amf3Array Gifts(User u)
		{
			return Dense(u.Gifts.Select(g => (object)Obj("label", g.Key, "quantity", g.Value.Quantity, "timestamp", g.Value.Timestamp)));
		}

		// Everything the game loads at start; the levels of every owned area (the game keeps the ones it lacks).
		Amf3Object InitGame(User u, string lang, double now)
		{
			Amf3Object r = new Amf3Object();
			r["locale"] = Assoc(GameData.Locale(lang));
			r["items"] = Dense(GameData.Items.Select(i => (object)ItemObject(i, u)));
			r["config"] = Assoc(GameData.Config());
			r["userData"] = UserData(u);
			IEnumerable<User> friends = u.Type == "fb" ? ServerState.FriendIds.Where(id => id != u.Id).Concat(State.PlayerAmongFriends ? new[] { u.Id } : new string[0]).Select(id => State.Find("fb", id)) : Enumerable.Empty<User>();
			r["friends"] = Dense(friends.Select(f => (object)Obj("userId", f.Id, "username", f.Name, "photoPath", Photo(f), "overallScore", f.OverallScore, "maxLevel", f.MaxLevel, "highScores", f.HighScores)));
			r["lives"] = Lives(u, now);
			r["timestamp"] = Math.Floor(now);
			r["gifts"] = Gifts(u);
			r["levels"] = Dense(Enumerable.Range(1, u.OwnedAreas).SelectMany(AreaLevels));
			r["areas"] = Dense(Enumerable.Range(1, GameData.AreaCount).Select(a => (object)Obj("number", a, "name", GameData.AreaNames[(a - 1) % GameData.AreaNames.Length],
				"description", "Area " + a, "coinPrize", 50 * a, "cashPrize", 0, "value", 0, "owned", a <= u.OwnedAreas)));
			return r;
		}

		static int Cost(Dictionary<string, int> items)
		{
			int cost = 0;
			foreach (var kv in items) {
				ItemData i = GameData.Item(kv.Key);
				if (i == null || kv.Value < 0) throw new AmfFailure("unknown item " + kv.Key);
				cost += i.Price * kv.Value;
			}
			return cost;
		}

		// The price is taken (a failure when the player cannot pay); permanent boosters and powerups are kept.
		Amf3Object Purchase(User u, Dictionary<string, int> items)
		{
			int cost = Cost(items);
			if (cost > u.Cash) throw new AmfFailure("not enough coins");
			u.Cash -= cost;
			foreach (var kv in items) if (GameData.Item(kv.Key).Keeps) u.Items[kv.Key] = u.Items.GetValueOrDefault(kv.Key) + kv.Value;
			return Obj("cash", u.Cash, "coins", u.Cash, "items", Dense(items.Keys.Select(k => (object)ItemObject(GameData.Item(k), u))));
		}

		// The next area, when the last level of the owned ones is done.
		Amf3Object ClaimArea(User u, int area)
		{
			int last = u.OwnedAreas * GameData.LevelsPerArea;
			if (area != u.OwnedAreas + 1 || area > GameData.AreaCount) throw new AmfFailure("area cannot be claimed");
			if (u.MaxLevel != last || u.Stars.Count < last || u.Stars[last - 1] < 1) throw new AmfFailure("the area before is not done");
			u.OwnedAreas = area;
			u.MaxLevel = last + 1;
			return Obj("nextAreaLevels", Dense(AreaLevels(area)), "maxLevel", u.MaxLevel);
		}

		// The end-of-level save: [level, score, stars, {usedItems:{name:qty}}] -> the new player values.
		Amf3Object Save(User u, List<object> args)
		{
			int level = Convert.ToInt32(Arg(args, 0)), score = Convert.ToInt32(Arg(args, 1)), stars = Math.Max(0, Math.Min(3, Convert.ToInt32(Arg(args, 2))));
			if (level < 1 || level > GameData.LevelCount || level > u.MaxLevel) throw new AmfFailure("level not open");
			int before = level <= u.Stars.Count ? u.Stars[level - 1] : 0;
			bool advanced = u.Record(level, score, stars);
			int after = level <= u.Stars.Count ? u.Stars[level - 1] : 0;
			int gold = (after - before) * GameData.CashValue;
			int chests = Enumerable.Range(1, u.OwnedAreas).Count(a => u.OverallStars >= GameData.ChestStars(a));
			int treasure = 0;
			for (int a = u.Treasures + 1; a <= chests; a++) treasure += GameData.ChestReward(a);
			bool treasureWon = chests > u.Treasures;
			u.Treasures = Math.Max(u.Treasures, chests);
			u.Cash += gold + treasure;
			u.CurrentLevel = level;
			foreach (var kv in Map(Resolver.Resolve(Arg(args, 3), "usedItems"))) {
				if (u.Items.ContainsKey(kv.Key)) u.Items[kv.Key] = Math.Max(0, u.Items[kv.Key] - kv.Value);
			}
			return Obj("levelNumber", level, "score", level <= u.Scores.Count ? u.Scores[level - 1] : 0, "stars", after, "maxLevel", u.MaxLevel,
				"highScores", u.HighScores, "overallScore", u.OverallScore, "treasures", u.Treasures, "coins", u.Cash, "cash", u.Cash,
				"advanced", advanced, "goldWon", gold, "treasureWon", treasureWon, "treasureCoins", treasure);
		}

		// A received life gift: one life more, at most gift_life_qty per cooldown.
		Amf3Object AcceptGift(User u, string label, double now)
		{
			label = (label ?? string.Empty).ToLowerInvariant();
			if (label != "life") throw new AmfFailure("unknown gift " + label);
			GiftState g;
			if (!u.Gifts.TryGetValue(label, out g)) u.Gifts[label] = g = new GiftState { Timestamp = now };
			if (now - g.Timestamp >= GameData.GiftLifeCooldown) {
				g.Quantity = 0;
				g.Timestamp = now;
			}
			if (g.Quantity >= GameData.GiftLifeQty) throw new AmfFailure("gift limit reached");
			double lives = u.LivesNow(now);
			if (u.FreeLives(now) > 0 || lives >= u.LifeSlots) throw new AmfFailure("lives are full");
			if (g.Quantity == 0) g.Timestamp = Math.Floor(now);
			g.Quantity++;
			u.SetLives(lives + 1, now);
			return Obj("serverTime", Math.Floor(now), "gifts", Gifts(u), "items", Dense(Enumerable.Empty<object>()), "lives", Lives(u, now));
		}
	}
}
