// Scene "MapScene": the map with its level placeholders, the HUD, the pop-ups controller and the panels the map opens.
using UnityEngine;

public static partial class Scenes
{
	// The renderer's part of a level placeholder: named after its level (so the player can click "Level 7"), its stars and
	// current-level look as a text.
	class LevelLook : MonoBehaviour
	{
		/// <summary>
		/// Set by MapLevel to a "look" child label, which this component rewrites every frame.
		/// </summary>
		public UILabel look;

		void Update()
		{
			LevelPlaceholder lp = GetComponent<LevelPlaceholder>();
			// Renames only once the level id is positive, so a placeholder without a level keeps
			// the name "Level"; id 7 gives "Level 7", which Find matches by bare name.
			if (lp.level_id > 0)
				name = "Level " + lp.level_id;
			// A hidden star sprite, or one with a null sprite name, gives an empty string, so no
			// stars are drawn.
			string star = lp.starSprite.gameObject.activeSelf ? lp.starSprite.spriteName ?? "" : "";
			// The last character of the star sprite's name is taken as a digit:
			// "level_placeholder_star_3" gives '3' minus '0', which is 3, so "***"; the current
			// level's background adds "current".
			look.text = (star.StartsWith("level_placeholder_star_") ? new string('*', star[star.Length - 1] - '0') : "")
				+ (lp.background.spriteName == "level_placeholder_back_current" ? "current" : "");
		}
	}

	// A level placeholder (a prefab when parent is null, else an inactive slot of a placeholders pack).
	static LevelPlaceholder MapLevel(GameObject parent, GameObject avatar)
	{
		// With no parent it is a standalone prefab; inside a pack it is an inactive child, so it
		// stays out of Show until it is activated.
		GameObject go = parent == null ? Engine.Prefab("Level") : Obj("Level", parent, false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIDragObjectNoLate>();
		go.AddComponent<LevelLook>().look = Add<UILabel>("look", go);
		LevelPlaceholder lp = go.AddComponent<LevelPlaceholder>();
		lp.ui_label = Add<UILabel>("number", go);
		// Every placeholder shares the same avatar prefab that BuildMap passes in.
		lp.avatarPlaceholder = avatar;
		return lp;
	}

	static BoosterSelector PreLevelBooster(string name, GameObject parent)
	{
		GameObject go = Button(name, parent);
		BoosterSelector b = go.AddComponent<BoosterSelector>();
		// The booster reuses the label that Button made for the ClickSender; its quantity and
		// "selected" marks start inactive.
		b.label = go.GetComponent<ClickSender>().label_go;
		b.qty_go = Obj("quantity", go, false);
		b.qty_txt = Add<UILabel>("count", b.qty_go);
		b.check_go = Obj("selected", go, false);
		b.check_go.AddComponent<UILabel>().text = "selected";
		return b;
	}

	// A permanent booster of the HUD: its padlock ("locked") and dollar ("buy") signs, its sprite and its unlock tip.
	static GameObject PermanentBoosterButton(string name, GameObject parent, GameObject tip)
	{
		GameObject go = Button(name, parent);
		PermanentBooster pb = go.AddComponent<PermanentBooster>();
		// The padlock and dollar start inactive, so "locked" and "buy" show only once they are
		// switched on.
		pb.padlock = Obj("padlock", go, false);
		pb.padlock.AddComponent<UILabel>().text = "locked";
		pb.dollar = Obj("dollar", go, false);
		pb.dollar.AddComponent<UILabel>().text = "buy";
		pb.booster = Add<UISprite>("booster", go);
		pb.tip_pf = tip;
		return go;
	}

	static GameObject PreLevelPrefab(string name, bool tablet)
	{
		// Built twice by BuildMap, once as "pre-level" and once with tablet set as "pre-level
		// tablet".
		GameObject go = Panel<PreLevelPuzzle>(name);
		PreLevelPuzzle p = go.GetComponent<PreLevelPuzzle>();
		p.tablet_mode = tablet;
		p.label_txt = Add<UILabel>("title", go).gameObject;
		p.description_txt = Add<UILabel>("tip", go);
		p.close_btn = Button("Close", go);
		p.play_btn = Button("Play", go);
		p.invite_all_btn = Button("Invite", go);
		// Six booster selectors, "booster_1" to "booster_6", each a button with its own quantity
		// and check.
		p.booster_1 = PreLevelBooster("booster_1", go);
		p.booster_2 = PreLevelBooster("booster_2", go);
		p.booster_3 = PreLevelBooster("booster_3", go);
		p.booster_4 = PreLevelBooster("booster_4", go);
		p.booster_5 = PreLevelBooster("booster_5", go);
		p.booster_6 = PreLevelBooster("booster_6", go);
		p.friends_list_go = Obj("friends", go);
		p.friends_list_go.AddComponent<UIPanel>();
		FriendsListOn(p.friends_list_go);
		return go;
	}

	static void BuildMap()
	{
		// As in BuildLevel, the controller and its panels come first, because the map and the HUD
		// take references to popups.
		GameObject popups = Obj("Pop ups panel");
		popups.AddComponent<AudioSource>();
		PopUpsController pc = popups.AddComponent<PopUpsController>();
		pc.waiting = Waiting(popups);
		pc.tutorialPanel = PreLevelTutorialPanel(popups);
		pc.pre_level_puzzle = PreLevelPrefab("pre-level", false);
		pc.pre_level_puzzle_tablet = PreLevelPrefab("pre-level tablet", true);
		pc.connectionProblemPanel = ConnectionProblemPrefab();
		pc.buy_life = ShopPrefab<BuyLife>("buy lives");
		pc.buy_coins = ShopPrefab<BuyCoins>("buy coins");
		pc.buy_cash = ShopPrefab<BuyCash>("buy cash");
		pc.permanent_booster_panel = Panel<PermanentBoosterPanel>("permanent booster");
		pc.gifts_go = GiftsPrefab();
		pc.invite_go = SelectFriendsPrefab();
		pc.bonus_daily_go = DailyBonusPrefab();
		pc.settings_go = SettingsPrefab();
		pc.facebook_login_go = FacebookLoginPrefab();
		pc.crossPromoPanel = CrossPromoPrefab();
		pc.simple_message_go = SimpleMessagePrefab(popups);
		pc.rate_us_go = RateUsPrefab();
		// a level scene's controller it never uses: kept on a prefab, so that no blank one takes over AppConfig.popupsController
		pc.rate_us_go.GetComponent<RateUsPanel>().pop_ups_controller = Engine.Prefab("unused").AddComponent<PopUpsControllerGame>();

		GameObject map = Obj("Map panel");
		Intro intro = map.AddComponent<Intro>();
		map.AddComponent<RemoteManager>();
		intro.pop_ups_controller = popups;
		// FriendAvatar leaves the avatar's collider disabled, so it is not clickable until the
		// avatar turns it on for a friend.
		GameObject avatar = Engine.Prefab("avatar");
		FriendAvatar(avatar);
		intro.levelPlaceHolder_pf = MapLevel(null, avatar).gameObject;
		GameObject pack = Engine.Prefab("Levels pack");
		PlaceholdersPackManager ppm = pack.AddComponent<PlaceholdersPackManager>();
		// A pack holds ten inactive placeholders, all built the same way as the standalone
		// placeholder prefab.
		ppm.levels = new LevelPlaceholder[10];
		for (int i = 0; i < ppm.levels.Length; i++)
			ppm.levels[i] = MapLevel(pack, avatar);
		intro.placeholdersPack_pf = pack;
		intro.chest_pf = Engine.Prefab("chest");
		intro.chest_pf.AddComponent<Chest>();
		intro.coin_pf = Engine.Prefab("coin");
		intro.coin_pf.AddComponent<UISprite>();
		// The flying coin's tween starts disabled, so it does not move before it is started.
		intro.coin_pf.AddComponent<TweenPosition>().enabled = false;
		intro.jeep_pf = Engine.Prefab("jeep");
		intro.jeep_pf.AddComponent<UIPanel>();
		intro.jeep_pf.AddComponent<JeepAnimation>();

		GameObject hud_go = Obj("HUD");
		hud_go.AddComponent<AudioSource>();
		HUD hud = hud_go.AddComponent<HUD>();
		hud.pop_ups_controller = popups;
		hud.coins_txt = Add<UILabel>("coins", hud_go).gameObject;
		hud.life_txt = Add<UILabel>("lives", hud_go).gameObject;
		hud.life_label_txt = Add<UILabel>("lives label", hud_go).gameObject;
		hud.life_time_txt = Add<UILabel>("lives timer", hud_go).gameObject;
		hud.add_cash = Button("Add cash", hud_go);
		hud.add_coins = Button("Add coins", hud_go);
		hud.add_life = Button("Add lives", hud_go);
		hud.sound_btn_go = Toggle("Sound", hud_go);
		hud.music_btn_go = Toggle("Music", hud_go);
		hud.language_btn_go = Button("Settings", hud_go);
		FlagButton(hud.language_btn_go);
		hud.show_gifts_btn_go = Button("Gifts", hud_go);
		hud.story_btn_go = Button("Story", hud_go);
		hud.fb_btn_go = Button("Facebook", hud_go);
		// Also sets pc.language_go to the languages panel, which links the controller to the older
		// selector.
		LanguageSelectorButton(hud_go, pc);
		// One tip prefab is shared by all nine permanent boosters.
		GameObject tip = Engine.Prefab("tip");
		tip.AddComponent<Tip>().label_go = Add<UILabel>("label", tip).gameObject;
		// Each string is both the button's name and the HUD field set by reflection, so each one
		// has to match a public field of HUD.
		foreach (string field in new[] { "undo_permanent", "deck_hint_permanent", "wizard_permanent", "dwarf_permanent", "highlight_matched_permanent", "elf_permanent", "unlock_slot_permanent", "goblin_permanent", "show_2_cards_permanent" })
			typeof(HUD).GetField(field).SetValue(hud, PermanentBoosterButton(field, hud_go, tip));
	}
}
