/*
 * Turns a slot into an on-demand cure booster. ActivateCure picks the icon for a cure type and
 * stores that type as the ClickSender event id. Cure then reads the id back and tells the card
 * table to clear every card of that kind. Holding the button shows a price tip built from the item
 * library, and Deactivate, Disable and Undisable switch the gray, locked look.
 */
using UnityEngine;

public class CureBtn : MonoBehaviour {

	public GameObject tip_pf;
	public UISprite icon;
	public UISprite holder;

	[HideInInspector]
	public bool isActive = false;

	[HideInInspector]
	public string _cure_type;

	private GameObject _tip_go;

	private TableWithCards table_cs;

	/// <summary>
	/// Must run before Cure, because the ClickSender id set here decides which cure Cure performs.
	/// An unknown type leaves the icon's current sprite unchanged.
	/// </summary>
	public void ActivateCure(string cure) {
		isActive = true;
		_cure_type = cure;

		//update icon
		if(cure == AppConfig.BOOST_CURE_ALL_COBEWEB)
		{
			icon.spriteName = "inlevel_ondemandbooster_machete";
		}
		else if (cure == AppConfig.BOOST_CURE_ALL_FROZEN)
		{
			icon.spriteName = "inlevel_ondemandbooster_elephant";
		}
		else if (cure == AppConfig.BOOST_CURE_ALL_INFECTED)
		{
			icon.spriteName = "inlevel_ondemandbooster_monkey";
		}
		else if (cure == AppConfig.BOOST_CURE_ALL_SAND)
		{
			icon.spriteName = "inlevel_ondemandbooster_bear";
		}
		else if (cure == AppConfig.BOOST_CURE_ALL_WAX)
		{
			icon.spriteName = "inlevel_ondemandbooster_caterpillar";
		}
		else if (cure == AppConfig.BOOST_CURE_ALL_WOOD)
		{
			icon.spriteName = "inlevel_ondemandbooster_butterfly";
		}
		
		icon.enabled = holder.enabled = true;
		icon.MakePixelPerfect();
		holder.MakePixelPerfect();

		// Scales to 120% in x and y to mark the slot as filled.
		transform.localScale = new Vector3(1.2f, 1.2f, 1f);

		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.click_sender_event.id = _cure_type;
	}

	/// <summary>
	/// The first hold event creates the tip, whatever its action. After that, only an "up" action
	/// removes it. The item lookup needs _cure_type to be a key in items_library.
	/// </summary>
	private void OnMouseHold(ClickSenderEvent cse) {
		if(_tip_go == null) {
			_tip_go = NGUITools.AddChild(gameObject, tip_pf);
			TipPrice tip_cs = _tip_go.GetComponent<TipPrice>();
			ItemVO item_vo = AppModel.Instance.items_library[_cure_type];
			tip_cs.DressMe(TextUtil.Instance.GetText("booster_" + item_vo.name), string.Empty + item_vo.price, TextUtil.Instance.GetText("info_" + item_vo.name), new Vector3(0f, 60f, 0f));
			tip_cs.ShowIcon("coins");
		}
		else if(cse.action == "up") {
			HideTip();
		}
	}

	private void HideTip() {
		Destroy(_tip_go);
		_tip_go = null;
	}

	/// <summary>
	/// Locks and grays the button at once so one activation cannot fire twice. The table is found
	/// by object name only on the first use and then cached.
	/// </summary>
	public void Cure(ClickSenderEvent cse) {
		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.is_locked = true;
		TweenColor tc = TweenColor.Begin(gameObject, 0.01f, Color.gray);

		if(table_cs == null) {
			GameObject table_go = GameObject.Find("Table_with_cards");
			table_cs = table_go.GetComponent<TableWithCards>();
		}
		if (cse.id == AppConfig.BOOST_CURE_ALL_WAX) {
			// Relies on each CureWax call lowering Active_wax_cards_quantity; otherwise this loop
			// never ends.
			while(table_cs.Active_wax_cards_quantity > 0) {
				table_cs.CureWax();
			}
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_COBEWEB) {
			table_cs.CureAllCobweb();
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_FROZEN) {
			table_cs.CureIce(null);
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_SAND) {
			table_cs.CureSand(null);
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_INFECTED) {
			table_cs.CureAllInfected();
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_WOOD) {
			table_cs.CureAllWood();
		}
	}

	/// <summary>
	/// Clears isActive and locks the button as well as graying it.
	/// </summary>
	public void Deactivate () {
		isActive = false;
		if (gameObject.GetComponent<ClickSender>() != null) {
			ClickSender cs = gameObject.GetComponent<ClickSender>();
			cs.is_locked = true;
			TweenColor tc = TweenColor.Begin(gameObject, 0.01f, Color.gray);
		}
	}

	/// <summary>
	/// Unlocks the button and restores white, but leaves isActive as it was.
	/// </summary>
	public void Undisable () {
		if (gameObject.GetComponent<ClickSender>() != null) {
			ClickSender cs = gameObject.GetComponent<ClickSender>();
			cs.is_locked = false;
			TweenColor tc = TweenColor.Begin(gameObject, 0.01f, Color.white);
		}
	}

	/// <summary>
	/// Only grays the button; it neither locks it nor changes isActive.
	/// </summary>
	public void Disable () {
		if (gameObject.GetComponent<ClickSender>() != null) {
			TweenColor tc = TweenColor.Begin(gameObject, 0.01f, Color.gray);
		}
	}
	
}
