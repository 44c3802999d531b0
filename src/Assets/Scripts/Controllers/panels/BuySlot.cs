using UnityEngine;

// A package slot of the coins / cash shop: amount, store price and the currency icon.
public class BuySlot : MonoBehaviour
{
	public UILabel amount_txt;
	public UILabel price_txt;
	public UISprite icon;

	public void DressMe(string amount, string price, string type)
	{
		amount_txt.text = amount;
		price_txt.text = price;
		icon.spriteName = (type == "cash") ? "cash_icon_small" : "coin_icon_small";
	}
}
