// Scene "LevelScene", its boosters: the HUD's on-demand booster and cure buttons, the undo and reshuffle looks, the
// incidental booster's icon, the friend helper, the end-booster offer's price.
using UnityEngine;

public static partial class Scenes
{
	// A table card's booster, as its icon shows it.
	class BoosterLook : MonoBehaviour
	{
		[HideInInspector] public Card card;

		/// <summary>
		/// Refreshed every frame. A card with no booster shows an empty label, and a "boost_"
		/// prefix is dropped from the shown name.
		/// </summary>
		void Update() { GetComponent<UILabel>().text = string.IsNullOrEmpty(card.booster) ? "" : card.booster.Replace("boost_", ""); }
	}

	/// <summary>
	/// A widget counts as greyed when its red channel is under 0.9. A missing widget never counts
	/// as greyed.
	/// </summary>
	static bool Grey(UIWidget w) { return w != null && w.color.r < 0.9f; }

	// What the button's sprites show: "off" while it takes no click, "buy" with its buy icon, "grey" when greyed.
	static string ButtonState(GameObject go, UISprite sprite, UISprite buy_icon)
	{
		// The parts always come in the order off, buy, grey, each with a leading space. A locked,
		// greyed button with no buy icon gives " off grey".
		return (go.GetComponent<ClickSender>().is_locked ? " off" : "") + (buy_icon != null && buy_icon.enabled ? " buy" : "") + (Grey(sprite) ? " grey" : "");
	}

	static void LevelBoosters(Game game, HUDGame hud, TableWithCards table, PopUpsControllerGame pc)
	{
		// the HUD lies under the UI root, where the goblin appears
		hud.transform.parent = Obj("UI Root").transform;
		UndoBtn undo = game.undo_btn_go.GetComponent<UndoBtn>();
		undo.btn_go = Add<UISprite>("sprite", game.undo_btn_go);
		undo.buy_icon_go = Add<UISprite>("buy icon", game.undo_btn_go);
		Looks("look", game.undo_btn_go, () => "undo" + ButtonState(undo.gameObject, undo.btn_go, undo.buy_icon_go));
		ReshuffleBtn reshuffle = game.reshuffle_btn_go.GetComponent<ReshuffleBtn>();
		reshuffle.btn_go = Add<UISprite>("sprite", game.reshuffle_btn_go);
		reshuffle.buy_icon_go = Add<UISprite>("buy icon", game.reshuffle_btn_go);
		// The price is read from the items library each time the look is built. The buy icon is
		// passed as null, so this look never contains "buy".
		Looks("look", game.reshuffle_btn_go, () => "reshuffle " + AppModel.Instance.items_library[AppConfig.BOOST_SHUFFLE_VISIBLE_CARDS].price + ButtonState(reshuffle.gameObject, reshuffle.btn_go, null));

		// on-demand boosters: free uses, else the price
		string[] names = { AppConfig.BOOST_WIZARD, AppConfig.BOOST_GOBLIN, AppConfig.BOOST_DWARF, AppConfig.BOOST_ELF };
		GameObject[] boosters = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			string item = names[i];
			// The button is named after the item name minus its first six characters, so every
			// name in the list must be at least six characters long.
			boosters[i] = Btn(item.Substring(6), hud.gameObject);
			boosters[i].AddComponent<OnDemandBooster>();
			// item is a fresh local on each pass, so each closure reads its own booster. Any
			// quantity above zero shows "free N"; otherwise the price is shown with " coins".
			Looks("look", boosters[i], () => AppModel.Instance.items_library[item].quantity > 0 ? "free " + AppModel.Instance.items_library[item].quantity : AppModel.Instance.items_library[item].price + " coins");
		}
		// The order of the names array decides which button lands in which HUD slot.
		hud.wizard = boosters[0];
		hud.goblin = boosters[1];
		hud.dwarf = boosters[2];
		hud.elf = boosters[3];
		// the dwarf hops from card to card: its clip loops
		hud.dwarf_anim_pf = Engine.Prefab("dwarf");
		hud.dwarf_anim_pf.AddComponent<GAFAnimContainer>().isLoop = true;

		// cure buttons: the obstacle they cure, then their state
		GameObject[] cures = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			GameObject go = cures[i] = Button("cure_" + (i + 1), hud.gameObject, "cure");
			UISprite sprite = go.AddComponent<UISprite>();
			CureBtn cb = go.AddComponent<CureBtn>();
			cb.icon = Add<UISprite>("icon", go);
			// go, sprite and cb are per-pass locals, so each look reads its own button. A null
			// cure type shows only the state parts.
			Looks("look", go, () => (cb._cure_type ?? "").Replace("boost_cure_all_", "") + ButtonState(go, sprite, null) + (Grey(cb.icon) ? " grey" : ""));
		}
		hud.cure_1 = cures[0];
		hud.cure_2 = cures[1];
		hud.cure_3 = cures[2];

		// Attached to the card prefab, so the label reads the booster of that prefab's Card.
		Add<UILabel>("booster", table.card_cont_pf).gameObject.AddComponent<BoosterLook>().card = table.card_cont_pf.GetComponent<Card>();

		// the incidental booster's icon on its card
		IncidentalBoosterController ibc = Add<IncidentalBoosterController>("incidental booster", table.gameObject);
		table.i_b_controller_go = ibc.gameObject;
		GameObject icon = Engine.Prefab("bonus");
		ibc.ib_icon_pf = icon.AddComponent<IncidentalBoosterIcon>();
		icon.AddComponent<UILabel>().text = "bonus";

		// a friend's help: two more deck cards
		GameObject helper = Engine.Prefab("friend helper");
		FerryFriendHelper ffh = helper.AddComponent<FerryFriendHelper>();
		ffh.accept_btn_go = Btn("Receive", helper);
		ffh.quantity = Add<UILabel>("cards", helper);
		ffh.friendName = Add<UILabel>("friend", helper);
		game.ferry_friend_helper_pf = helper;

		EndBoosterPopUp ebp = pc.end_booster.GetComponent<EndBoosterPopUp>();
		ebp.buy_btn_go.GetComponent<ClickSender>().second_label_go = Add<UILabel>("price", ebp.buy_btn_go).gameObject;
	}
}
