/*
 * Shows one booster's price and owned quantity from AppModel's item library, keyed by item_name,
 * which must be set before Init. GrayMe and SetQty change the look afterward. InitForTutorial runs
 * Init, then forces a zero price, an ungrayed look and an unlocked click.
 */
using UnityEngine;

// A booster button of the pre-level panel (with a ClickSender on the same object): price, quantity badge, selected look.
public class BoosterSelector : MonoBehaviour
{
	public GameObject label;
	public UISprite icon;
	public GameObject check_go;
	public GameObject qty_go;
	public UILabel qty_txt;

	[HideInInspector]
	public string item_name;
	[HideInInspector]
	public bool already_owned = false;
	[HideInInspector]
	public bool tablet_mode = false;

	public void Init()
	{
		// With an empty or unknown name, nothing is shown or changed.
		if (string.IsNullOrEmpty(item_name) || !AppModel.Instance.items_library.ContainsKey(item_name)) return;
		ItemVO item = AppModel.Instance.items_library[item_name];
		label.GetComponent<UILabel>().text = item.price.ToString();
		SetQty(item.quantity);
	}

	public void InitForTutorial()
	{
		Init();
		label.GetComponent<UILabel>().text = "0";
		GrayMe(false);
		GetComponent<ClickSender>().is_locked = false;
	}

	public void GrayMe(bool b)
	{
		icon.color = b ? Color.gray : Color.white;
		NGUITools.SetActive(check_go, b);
	}

	public void SetQty(int qty)
	{
		qty_txt.text = qty.ToString();
		NGUITools.SetActive(qty_go, qty > 0);
	}
}
