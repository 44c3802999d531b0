// The shop and daily bonus panels: the coins/cash/lives shops with their package slots (a radio group), the daily bonus
// with its five days and the flying coin.
using UnityEngine;

public static partial class Scenes
{
	// The renderer's part of a slot: checked, locked or grayed as a text.
	class SlotLook : MonoBehaviour
	{
		public UILabel look;

		void Update()
		{
			UICheckbox cb = GetComponent<UICheckbox>();
			ClickSender cs = GetComponent<ClickSender>();
			UIPanel panel = GetComponent<UIPanel>();
			look.text = (cs != null && cs.is_locked ? "disabled " : "") + (cb != null && cb.isChecked ? "selected" : "") + (panel != null && panel.alpha < 1f ? "gray" : "");
		}
	}

	// BuyCoins, BuyCash (5 slots with BuySlot) or BuyLife (4 slots with BuyLifeSlot): "slot 1".., "Close", "Buy".
	public static GameObject ShopPrefab<T>(string name) where T : Component
	{
		GameObject go = Panel<T>(name);
		T panel = go.GetComponent<T>();
		bool life = panel is BuyLife;
		GameObject grid = Obj("slots", go);
		UISprite[] icons = new UISprite[life ? 4 : 5];
		for (int i = 0; i < icons.Length; i++) {
			GameObject slot = Obj("slot " + (i + 1), grid);
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<ClickSender>();
			slot.AddComponent<UICheckbox>().radioButtonRoot = grid.transform;
			icons[i] = Add<UISprite>("icon", slot);
			UILabel info = Add<UILabel>("info", slot), price = Add<UILabel>("price", slot);
			if (life) {
				BuyLifeSlot s = slot.AddComponent<BuyLifeSlot>();
				s.info_txt = info;
				s.price_txt = price;
			} else {
				BuySlot s = slot.AddComponent<BuySlot>();
				s.amount_txt = info;
				s.price_txt = price;
				s.icon = icons[i];
			}
			slot.AddComponent<SlotLook>().look = Add<UILabel>("look", slot);
			typeof(T).GetField("slot_" + (i + 1) + "_btn").SetValue(panel, slot);
		}
		typeof(T).GetField("close_btn").SetValue(panel, Button("Close", go));
		typeof(T).GetField("buy_btn").SetValue(panel, Button("Buy", go));
		if (typeof(T).GetField("icons") != null)
			typeof(T).GetField("icons").SetValue(panel, icons);
		return go;
	}

	// BonusDaily: "day 1".."day 5" (grayed beyond the consecutive days), "Close", "Collect" with the coins to collect.
	public static GameObject DailyBonusPrefab()
	{
		GameObject go = Panel<BonusDaily>("daily bonus");
		BonusDaily bonus = go.GetComponent<BonusDaily>();
		bonus.close_btn_go = Button("Close", go);
		bonus.collect_btn_go = Button("Collect", go);
		bonus.collect_btn_go.GetComponent<ClickSender>().second_label_go = Add<UILabel>("coins", bonus.collect_btn_go).gameObject;
		for (int i = 1; i <= 5; i++) {
			GameObject slot = Obj("day " + i, go);
			slot.AddComponent<UIPanel>();
			DailyBonusSlot s = slot.AddComponent<DailyBonusSlot>();
			s.coin = Add<UISprite>("coin", slot);
			UILabel day = Add<UILabel>("day", slot);
			day.text = "day " + i;
			s.label_1_txt_go = day.gameObject;
			s.label_3_txt_go = Add<UILabel>("coins", slot).gameObject;
			slot.AddComponent<SlotLook>().look = Add<UILabel>("look", slot);
			typeof(BonusDaily).GetField("slot_" + i + "_go").SetValue(bonus, slot);
		}
		bonus.coinPrefab = Engine.Prefab("flying coin");
		bonus.coinPrefab.AddComponent<UISprite>();
		return go;
	}
}
