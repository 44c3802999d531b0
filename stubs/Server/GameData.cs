// The game server's stand-in: the data it serves (items, config, locale, payment packages, areas, levels), made by its own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServerStandIn
{
	public class ItemData
	{
		public int Id;
		public string Name;
		public int Price;
		public int Level;
		public string Title;
		public string Info;
		// Owned for good once bought (permanent boosters, powerups); the others are used up when bought.
		public bool Keeps { get { return Name.Contains("permanent") || Name.Contains("highlight") || Name == "boost_open_boost_slot" || Name == "boost_see_deck_cards"; } }
	}

	public static class GameData
	{
		public const int LevelsPerArea = 10;
		public const int BlitzLevel = 11;
		public const int PointsUnit = 10, LifeRefillTime = 1800, CoinsForDay = 20, CashValue = 10, GiftLifeCooldown = 86400, GiftLifeQty = 5, MaxLifeSlots = 8;

		// name|price|unlock level|title|description
		const string ItemTable = @"boost_anti_goblin|0|25|Hide cards|Turns some open cards face down.
boost_cure_all_cobeweb|30|32|Unravel webs|Removes every cobweb from the table.
boost_cure_all_frozen|30|62|Melt the ice|Thaws every frozen card.
boost_cure_all_infected|30|72|Cure all|Heals every infected card.
boost_cure_all_sand|30|22|Clear the sand|Blows the sand off every card.
boost_cure_all_wax|30|52|Unlock cards|Melts the wax off every card.
boost_cure_all_wood|30|92|Break the wood|Breaks every wooden plank.
boost_dwarf|30|1|Dwarf|Strikes two open cards off the table.
boost_elf|40|19|Eagle|Takes away the card you choose.
boost_extra_cards|50|16|Extra cards|Adds cards to your deck.
boost_extra_joker|40|9|Extra joker|Gives you one more joker.
boost_extra_time|50|42|Extra time|More time for a timed level.
boost_goblin|30|1|Goblin|Shows every card on the table.
boost_highlight_deck|100|30|Highlight deck|Shows when the deck is your only move.
boost_highlight_matched|100|40|Highlight matches|Shows the cards you can play.
boost_horizontal_explosives|40|11|Viking|Clears the front card of every column.
boost_open_boost_slot|150|50|Booster slot|One more booster before each level.
boost_permanent_dwarf|200|20|Permanent dwarf|A dwarf in every level.
boost_permanent_elf|200|40|Permanent eagle|An eagle in every level.
boost_permanent_goblin|200|30|Permanent goblin|A goblin in every level.
boost_permanent_wizard|200|10|Permanent wizard|A wizard in every level.
boost_save_card|40|1|Save card|Keeps an open card aside.
boost_see_deck_cards|100|20|See the deck|Shows the next cards of the deck.
boost_show_all_cards|40|13|Show cards|Turns the table cards face up.
boost_shuffle_visible_cards|20|2|Reshuffle|Shuffles the open cards.
boost_take_away_cards|40|7|Strike cards|Strikes cards off the table.
boost_undo|20|1|Undo|One more free undo.
boost_unlock_all_slotes|50|11|Unlock slots|Opens both extra slots.
boost_vertical_explosives|40|11|Dragon|Burns a whole column.
boost_wizard|30|2|Wizard|Changes the open card.
end_boost_extra_cards|60|1|Extra cards|{0} more cards to keep playing.
end_boost_extra_time|60|1|Extra time|{0} more seconds to finish.
undo_move|10|1|Undo move|Takes back your last move.";

		public static readonly List<ItemData> Items = MakeItems();

		static List<ItemData> MakeItems()
		{
			List<ItemData> list = new List<ItemData>();
			foreach (string line in ItemTable.Split('\n')) {
				string[] f = line.Trim().Split('|');
				list.Add(new ItemData { Id = list.Count + 1, Name = f[0], Price = int.Parse(f[1]), Level = int.Parse(f[2]), Title = f[3], Info = f[4] });
			}
			for (int i = 1; i <= 13; i++) {
				list.Add(new ItemData { Id = list.Count + 1, Name = "wild_card_" + i, Price = 30, Level = 1, Title = "Wild card", Info = "Plays as any card you pick." });
			}
			return list;
		}

		public static ItemData Item(string name)
		{
			return Items.FirstOrDefault(i => i.Name == name);
		}

		// The config of the init call, with the types and formats the game parses.
		public static Dictionary<string, object> Config()
		{
			Dictionary<string, object> c = new Dictionary<string, object>();
			c["SUPPORT_EMAIL"] = "support@cardgame.example";
			c["FACEBOOK_PAGE_ID"] = "100000000000001";
			c["PROMO_LEVELS_DELTA"] = 10;
			c["LEVELS_VERSION"] = "1";
			c["cash_value"] = CashValue;
			c["friend_value"] = 5;
			c["joker_bonus"] = 50;
			c["longes_streak_bonus"] = 20;
			c["perfect_game_bonus"] = 500;
			c["points_coefficient"] = 1.5;
			c["points_step"] = 0.5;
			c["points_unit"] = PointsUnit;
			c["streak_bonus_coins_quantity"] = 5;
			c["streak_bonus_count"] = 10;
			c["free_life_time"] = LifeRefillTime;
			c["powerup_bonus"] = 2;
			c["daily_bonus"] = 1;
			c["coins_for_day"] = CoinsForDay;
			c["end_extra_cards_value"] = 5;
			c["end_extra_time_value"] = 30;
			c["gift_life_cooldown"] = GiftLifeCooldown;
			c["gift_life_qty"] = GiftLifeQty;
			c["gift_life_allowed"] = 1;
			c["notification_title"] = "Your lives are full";
			c["notification_description"] = "Come back and play!";
			c["chests"] = string.Join(",", Enumerable.Range(1, AreaCount).Select(a => ChestStars(a) + "_" + ChestReward(a)));
			c["invite_display"] = "4,14,24,34,44";
			c["tutorials"] = "1_1,2_22,3_32,4_52,5_62,6_72,7_92";
			c["friend_helper"] = string.Join(",", Enumerable.Range(0, 10).Select(i => (6 + 10 * i) + "_" + (i == 0 ? 100 : 50) + "_8_2"));
			return c;
		}

		public static int ChestStars(int area) { return 15 * area; }
		public static int ChestReward(int area) { return 50 * area; }

		// Payment packages 1-5 coins, 6-10 cash (coins too), 11-14 lives: week, day, extra slot, refill.
		public static List<Dictionary<string, string>> Packages()
		{
			int[] amounts = { 100, 250, 600, 1500, 4000, 100, 250, 600, 1500, 4000 };
			string[] lifeTitles = { "Unlimited lives for a week", "Unlimited lives for a day", "Additional life slot", "Refill lives" };
			List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
			for (int id = 1; id <= 14; id++) {
				bool coins = id <= 10;
				list.Add(new Dictionary<string, string> {
					{ "id", id.ToString() },
					{ "title", coins ? amounts[id - 1] + " coins" : lifeTitles[id - 11] },
					{ "currency", coins ? amounts[id - 1].ToString() : (id == 13 ? "1" : "0") },
					{ "description", coins ? "Coins for boosters" : lifeTitles[id - 11] } });
			}
			return list;
		}

		public static int AreaCount { get { return (LevelCount + LevelsPerArea - 1) / LevelsPerArea; } }
		public const int LevelCount = 100;
		public static int AreaOf(int level) { return (level + LevelsPerArea - 1) / LevelsPerArea; }
		public static readonly string[] AreaNames = { "Savanna", "Jungle", "River", "Desert", "Mountains", "Lake", "Canyon", "Forest", "Volcano", "Island" };

		// ---------------------------------------------------------------- levels
		public class Level
		{
			public int Number;
			public int[] Stars;
			public string Properties;
		}

		static readonly Dictionary<int, Level> _levels = new Dictionary<int, Level>();

		public static Level GetLevel(int n)
		{
			Level l;
			lock (_levels) {
				if (_levels.TryGetValue(n, out l)) return l;
				int tableCards;
				string props = MakeProperties(n, out tableCards);
				l = new Level { Number = n, Properties = props };
				l.Stars = n == BlitzLevel ? new[] { 300, 450, 600 } : new[] { 8 * tableCards, 14 * tableCards, 20 * tableCards };
				_levels[n] = l;
				return l;
			}
		}

		static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public static string Json(object o) { return JsonSerializer.Serialize(o, _json); }

		// Card rows as half-card steps (x = h*44); a card covers the cards of the row above lying half a card beside it.
		static List<List<int>> Peaks(int rows, params int[] centers)
		{
			List<List<int>> list = new List<List<int>>();
			for (int r = 0; r < rows; r++) {
				SortedSet<int> row = new SortedSet<int>();
				foreach (int c in centers) for (int j = 0; j <= r; j++) row.Add(c - r + 2 * j);
				list.Add(row.ToList());
			}
			return list;
		}

		static List<List<int>> Wall(int rows)
		{
			List<List<int>> list = new List<List<int>>();
			for (int r = 0; r < rows; r++) list.Add(Enumerable.Range(0, r % 2 == 0 ? 8 : 9).Select(j => (r % 2 == 0 ? 2 : 1) + 2 * j).ToList());
			return list;
		}

		static List<List<int>> Shape(int n)
		{
			switch (n) {
				case 1: return Peaks(4, 9);
				case 2: return Peaks(5, 9);
				case 3: return Peaks(3, 5, 13);
				case 4: return Peaks(3, 3, 9, 15);
			}
			switch ((n - 5) % 4) {
				case 0: return Peaks(4, 3, 9, 15);
				case 1: return Peaks(5, 5, 13);
				case 2: return Peaks(6, 8, 10);
				default: return Wall(3);
			}
		}

		// Obstacle features and the level each is introduced on (its tutorial level).
		static readonly string[] Features = { "sand", "cobweb", "wax", "ice", "infected", "wood" };
		static readonly int[] FeatureLevels = { 22, 32, 52, 62, 72, 92 };

		public static string Feature(int n)
		{
			int intro = Array.IndexOf(FeatureLevels, n);
			if (intro >= 0) return Features[intro];
			int known = FeatureLevels.Count(l => l <= n);
			if (known == 0 || n % 3 == 0) return null;
			return Features[n % known];
		}

		static string MakeProperties(int n, out int tableCards)
		{
			Dictionary<string, object> p = new Dictionary<string, object>();
			if (n == BlitzLevel) {
				tableCards = 35;
				foreach (string kv in "mode=blitz,cards_deck=30,lines=7,cards_table=35,key_card_1=2,key_card_2=4,timelines=3,time_bonus=15,level_time=90".Split(',')) {
					p[kv.Split('=')[0]] = kv.Split('=')[1];
				}
				return Json(p);
			}
			List<List<int>> rows = Shape(n);
			int rowCount = rows.Count;
			List<int[]> pos = new List<int[]>(); // row, h
			for (int r = 0; r < rowCount; r++) foreach (int h in rows[r]) pos.Add(new[] { r, h });
			tableCards = pos.Count;
			string[] special = new string[pos.Count];
			for (int i = 0; i < special.Length; i++) special[i] = string.Empty;
			List<int> RowCards(int r) { return Enumerable.Range(0, pos.Count).Where(i => pos[i][0] == r).ToList(); }

			// goal cards on the top row
			List<int> top = RowCards(0);
			int goals = Math.Min(top.Count, 1 + n % 3);
			for (int g = 0; g < goals; g++) special[top[g * top.Count / goals]] = "goal";

			// obstacles on the row above the open row, their cure cards on the open row
			string feature = Feature(n);
			string woodPieces = null;
			if (feature != null) {
				List<int> mid = RowCards(rowCount - 2).Where(i => special[i] == string.Empty).ToList();
				List<int> open = RowCards(rowCount - 1);
				int count = feature == "cobweb" ? 3 : 2;
				for (int k = 0; k < count; k++) special[mid[(2 * k + 1) * mid.Count / (2 * count)]] = feature;
				int cures = feature == "sand" ? 1 : feature == "ice" ? 2 * count : feature == "cobweb" || feature == "wood" ? 0 : count;
				for (int k = 0; k < cures; k++) special[open[(2 * k + 1) * open.Count / (2 * cures)]] = feature + "_cure";
				if (feature == "wood") woodPieces = "2";
			}

			List<object> cards = new List<object>();
			for (int i = 0; i < pos.Count; i++) {
				int r = pos[i][0], h = pos[i][1];
				bool open = r == rowCount - 1;
				List<string> childs = new List<string>();
				if (r > 0) for (int j = 0; j < pos.Count; j++) if (pos[j][0] == r - 1 && Math.Abs(pos[j][1] - h) == 1) childs.Add(j.ToString());
				cards.Add(new List<object> { i.ToString(), (h * 44).ToString(), (r * 50).ToString(), "0", open ? "true" : "false", open ? "true" : "false", childs, (r + 1).ToString(), special[i] });
			}

			// tasks: 0 goal, 1 cards left in deck, 2 time, 3 cards left on table, 4 streak, 5 no joker
			List<int> tasks = new List<int> { 0 };
			List<int> values = new List<int> { 0 };
			void Task(int id, int v) { if (tasks.Count < 4) { tasks.Add(id); values.Add(v); } }
			if (n == 41 || n == 42 || (n > 42 && n % 7 == 6)) Task(2, 90 + 2 * tableCards);
			if (n == 57 || (n > 57 && n % 9 == 3)) Task(4, 5);
			if (n % 5 == 3) Task(1, 3);
			if (n % 5 == 4 && n >= 8) Task(3, 2);
			if (n % 5 == 0 && n >= 10) Task(5, 0);

			bool ib = n >= 25 && (n == 25 || n == 36 || n % 4 == 1);
			p["mode"] = "puzzle";
			p["cards_deck"] = (tableCards <= 15 ? 20 : 24 - n / 25).ToString();
			p["i_b_percent"] = !ib ? new[] { "0", "0", "0" } : n == 25 ? new[] { "100", "100", "0" } : n == 36 ? new[] { "100", "0", "100" } : new[] { "50", "60", "40" };
			p["i_b_moves"] = ib ? "6" : "0";
			p["i_b_time"] = ib ? "10" : "0";
			p["i_b_strength"] = ib ? new[] { "2", "2" } : new[] { "0", "0" };
			if (woodPieces != null) p["wood_pieces"] = woodPieces;
			p["tasks"] = tasks.Select(t => t.ToString()).ToList();
			p["tasks_values"] = values.Select(t => t.ToString()).ToList();
			p["cards"] = cards;
			return Json(p);
		}

		// ---------------------------------------------------------------- locale
		const string Texts = @"Dialogs.FBlogin.Description=Log in with Facebook to play with your friends and keep your progress.
Dialogs.FBlogin.FBbutton=Log in
Dialogs.FBlogin.Title=Facebook
Dialogs.Gifts.AskButtonTitle=Ask friends
Dialogs.Gifts.NoGiftsDescription=No gifts yet. Ask your friends for lives!
Dialogs.Settings.LanguageTitle=Language
Prelevel.Guest=Guest
Promo.ContactUs=Contact us
Promo.LikeUs=Like us
Promo.MoreGames=More games
Promo.RateUs=Rate us
Tutorial.Text.Touch=Touch here
arrow_tut_1=Play a card one higher or one lower than the open card
arrow_tut_2=No move? Draw a card from the deck
arrow_tut_3=Clear the cards on top to turn over the ones below
arrow_tut_4=Collect all the goal cards
arrow_tut_5=An ace goes on a king or on a two
arrow_tut_6=Stuck? Use a joker
arrow_tut_10_A=Play a card onto any open slot
arrow_tut_10_B=Draw from the deck
arrow_tut_10_D=Clear the key card to open a new slot
arrow_tut_10_E=Watch the clock
arrow_tut_13=Clear this card to get its bonus
arrow_tut_14=Clear this card before its time runs out
arrow_tut_15=Leave no more cards on the table than this
arrow_tut_16=Finish before the time runs out
arrow_tut_17=Play cards in a row to make a streak
awesome_streak=Awesome streak!
btn_accept=Accept
btn_buy=Buy
btn_buyNow=Buy now
btn_buy_cards=Buy cards
btn_collectBonus=Collect
btn_continue=Continue
btn_end_level=End level
btn_exitNow=Exit now
btn_finish=Finish
btn_gift=Gift
btn_inviteAll=Invite all
btn_ok=OK
btn_play=Play
btn_quit=Quit
btn_recieved=Received
btn_reload=Reload
btn_resume=Resume
btn_send=Send
btn_sendBack=Send back
btn_sendToAll=Send to all
btn_share=Share
btn_suggested_receive=Ask
btn_suggested_send_back=Send back
connection_problem_description=Please check your internet connection and try again.
connection_problem_title=Connection problem
gift_life=Life
info_additionalSlot=One more life slot
info_exit=Leave the level? You will lose a life.
info_extra_cards_panel=Buy {0} more cards to keep playing?
info_extra_time_panel=Buy {0} more seconds to finish?
info_friendPassed=You passed {0}!
info_invite=Invite your friends to play
info_livesForDay=Unlimited lives for a day
info_livesForWeek=Unlimited lives for a week
info_pause=Game paused
info_refill=Refill your lives
info_sendGift=Send a life to your friends
info_undo=Take back your last move
label_addCash=Get cash
label_addCoins=Get coins
label_addLives=Get lives
label_bonus=Daily bonus
label_exit=Exit
label_extra_cards=Extra cards
label_extra_time=Extra time
label_friendPassed=Friend passed
label_gift=Gifts
label_invite=Invite friends
label_pause=Pause
label_permanent=Permanent booster
label_rateUs=Rate us
label_sendGift=Send lives
new_levels_coming_soon=New levels coming soon
new_levels_coming_soon_description=You have played every level. New ones are on the way!
task_0=Collect all goal cards
task_1=Keep at least {0} cards in the deck
task_2=Finish within {0} seconds
task_3=Leave at most {0} cards on the table
task_4=Make a streak of {0} cards
task_5=Do not use a joker
task_blitz=Score {0} with {1} seconds left
label_tut_1=Goal cards
tut_1_1=Clear all the goal cards to finish the level.
label_tut_2=Sand
tut_2_1=Sand hides cards. Clear a sand cure card to blow it away.
label_tut_3=Cobweb
tut_3_1=A card in a cobweb must be matched twice.
label_tut_4=Wax
tut_4_1=Waxed cards are locked. Clear a wax cure card to melt the wax.
label_tut_5=Ice
tut_5_1=Frozen cards are locked. Clear ice cure cards to thaw them.
label_tut_6=Infection
tut_6_1=Infected cards are locked. Clear a cure card to heal them.
label_tut_7=Wood
tut_7_1=Each draw adds a plank; each match breaks one.
story_board_1=Long ago, the animals of the savanna played cards every night.
story_board_2=One night the cards were scattered across the land.
story_board_3=Only a brave traveller can gather them again.
story_board_4=Your journey begins now!
text_accept=Accept the gift from {0}
text_cooldown=Wait for the next gift
text_daysLeft={0} days left
text_doubleBonus=Double bonus
text_giftRecieved=Gifts received
text_invite=Invite
text_level=Level
text_maxLives=Full
text_nextLifeIn=Next life in
text_permanentBonus=Permanent bonus
text_rateUs=Do you like the game? Rate us!
text_searchBox=Search
text_selectAll=Select all
text_timeLeft={0} left
text_tip=Tip: use boosters to win faster
text_top=Top scores
text_unlimitedLives=Unlimited lives
text_unlock=Unlocks at level {0}
booster_change_open_card=Wizard
info_change_open_card=Changes the open card.
booster_show_x_cards=Show cards
info_show_x_cards=Turns cards face up.
booster_strike_cards=Strike cards
info_strike_cards=Strikes cards off the table.
booster_remove_selected_card=Eagle
info_remove_selected_card=Takes away the card you choose.
booster_unlock_cards=Unlock cards
info_unlock_cards=Melts the wax off every card.
booster_unravel_double_play_cards=Unravel webs
info_unravel_double_play_cards=Removes every cobweb.
booster_cure_all_frozen=Melt the ice
info_cure_all_frozen=Thaws every frozen card.
booster_cure_all_infected=Cure all
info_cure_all_infected=Heals every infected card.
booster_cure_all_sand=Clear the sand
info_cure_all_sand=Blows the sand off every card.
booster_cure_all_wood=Break the wood
info_cure_all_wood=Breaks every wooden plank.
booster_extra_cards=Extra cards
info_extra_cards=Adds cards to your deck.
booster_extra_joker=Extra joker
info_extra_joker=Gives you one more joker.
booster_extra_time=Extra time
info_extra_time=More time for a timed level.
booster_show_all_cards=Show cards
info_show_all_cards=Turns the table cards face up.
booster_undo_move=Undo move
info_undo_move=Takes back your last move.
powerup_highlight_deck=Highlight deck
info_highlight_deck=Shows when the deck is your only move.
powerup_highlight_matched=Highlight matches
info_highlight_matched=Shows the cards you can play.
powerup_open_boost_slot=Booster slot
info_open_boost_slot=One more booster before each level.
powerup_see_deck_cards=See the deck
info_see_deck_cards=Shows the next cards of the deck.
powerup_permanent_dwarf=Permanent dwarf
info_permanent_dwarf=A dwarf in every level.
powerup_permanent_elf=Permanent eagle
info_permanent_elf=An eagle in every level.
powerup_permanent_goblin=Permanent goblin
info_permanent_goblin=A goblin in every level.
powerup_permanent_wizard=Permanent wizard
info_permanent_wizard=A wizard in every level.";

		// English texts; another language gets the same texts marked with its code.
		public static Dictionary<string, object> Locale(string lang)
		{
			string mark = string.IsNullOrEmpty(lang) || lang == "en" ? string.Empty : "[" + lang + "] ";
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (ItemData i in Items) {
				d["booster_" + i.Name] = mark + i.Title;
				d["powerup_" + i.Name] = mark + i.Title;
				d["info_" + i.Name] = mark + i.Info;
			}
			foreach (string line in Texts.Split('\n')) {
				int eq = line.IndexOf('=');
				d[line.Substring(0, eq)] = mark + line.Substring(eq + 1).TrimEnd('\r');
			}
			return d;
		}
	}
}
