using UnityEngine;

// A package slot of the lives shop: description and store price; a disabled slot is grayed and can't be chosen.
public class BuyLifeSlot : MonoBehaviour
{
	public UILabel info_txt;
	public UILabel price_txt;

	public void DressMe(string info, string price)
	{
		info_txt.text = info;
		price_txt.text = price;
		GrayMe(false);
	}

	public void Disable()
	{
		GrayMe(true);
	}

	/// <summary>
	/// Greys both labels, locks the click and disables the checkbox. Missing components are
	/// skipped. DressMe ungreys, so Disable must come after it.
	/// </summary>
	private void GrayMe(bool b)
	{
		info_txt.color = price_txt.color = b ? Color.gray : Color.white;
		ClickSender cs = GetComponent<ClickSender>();
		if (cs != null) cs.is_locked = b;
		UICheckbox cb = GetComponent<UICheckbox>();
		if (cb != null) cb.enabled = !b;
	}
}
