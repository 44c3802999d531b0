/*
 * Shows an in-game booster icon, plays a grow-flicker-shrink highlight on demand, and pops a price
 * tip while the icon is held. Setting ItemName picks the sprite once and records two scales: the
 * pixel-perfect maxSize and a 65% normalSize. ShowAction and ContinueAnimation tween between these
 * two. ShowAction's iTween oncomplete calls ZoomFinished by name on this object, which starts the
 * flicker and the return tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnDemandBooster : MonoBehaviour
{
	public GameObject tip_pf;
	public GameObject quantity_field_go;
	
	public UISprite icon;
	public UISprite particles;
	public UISprite highlight;
	
	private string _item_name;
	
	private QuantityField _quantity_field;

	private GameObject _tip_go;
	public QuantityField Quantity_field
	{
		get
		{
			// Looks the component up again on every read rather than reusing the cached field.
			_quantity_field = quantity_field_go.GetComponent<QuantityField>();
			return _quantity_field;
		}
	}
	
	private Vector3 maxSize;
	private Vector3 normalSize;
	
	private bool inited;
	
	public string ItemName
	{
		set
		{			
			_item_name = value;
			// A locked booster deactivates its object but still gets its icon set.
			if (value == "booster_locked")
			{
				NGUITools.SetActive(this.gameObject, false);
			}
			UpdateIcon();
		}
	}
	
	void Start()
	{
		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.MouseHold += OnMouseHold;
	}
	
	public void ShowAction()
	{
		System.Collections.Hashtable scaleAnim = new System.Collections.Hashtable();
		scaleAnim.Add("scale", maxSize);
		scaleAnim.Add("time", 0.5f);
		scaleAnim.Add("islocal", true);
		scaleAnim.Add("easetype", iTween.EaseType.easeInOutCirc);
		scaleAnim.Add("oncomplete", "ZoomFinished");
		scaleAnim.Add("oncompletetarget", gameObject);
		
		iTween.ScaleTo(icon.gameObject, scaleAnim);
		
		scaleAnim = new System.Collections.Hashtable();
		// Raises the icon 20 units, scaled by dialogsMulty, while it grows.
		scaleAnim.Add("position", new Vector3(0, 20, 0) * AppConfig.Instance.dialogsMulty);
		scaleAnim.Add("time", 0.5f);
		scaleAnim.Add("islocal", true);
		scaleAnim.Add("easetype", iTween.EaseType.easeInOutCirc);
		iTween.MoveTo(icon.gameObject, scaleAnim);
	}
	
	private void ZoomFinished()
	{
		StartCoroutine(ContinueAnimation());
	}
	
	IEnumerator ContinueAnimation()
	{
		particles.transform.localPosition = icon.transform.localPosition;
		particles.enabled = true;
		
		highlight.transform.localPosition = icon.transform.localPosition;
		highlight.transform.localScale = icon.transform.localScale * 1.15f;
		highlight.enabled = true;
		
		// Ten waits of 0.1 s give about one second of random highlight alpha between 0.6 and 1.
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(0.1f);
			highlight.alpha = Random.Range(0.6f, 1.0f);
		}
		
		particles.enabled = false;
		highlight.enabled = false;
		System.Collections.Hashtable scaleAnim = new System.Collections.Hashtable();
		scaleAnim.Add("scale", normalSize);
		scaleAnim.Add("time", 0.5f);
		scaleAnim.Add("islocal", true);
		scaleAnim.Add("easetype", iTween.EaseType.easeInOutCirc);
		
		iTween.ScaleTo(icon.gameObject, scaleAnim);
		
		scaleAnim = new System.Collections.Hashtable();
		scaleAnim.Add("position", new Vector3(0, 00, 0));
		scaleAnim.Add("time", 0.5f);
		scaleAnim.Add("islocal", true);
		scaleAnim.Add("easetype", iTween.EaseType.easeInOutCirc);
		iTween.MoveTo(icon.gameObject, scaleAnim);
		
		yield break;
	}
	
	private void OnMouseHold(ClickSenderEvent cse)
	{
		// While no tip exists, any hold event creates one; once a tip is shown, only an "up" event
		// removes it.
		if (_tip_go == null)
		{
			_tip_go = NGUITools.AddChild(gameObject, tip_pf);
			TipPrice tip = _tip_go.GetComponent<TipPrice>();
			// Title and description are looked up by the item's name with booster_ and info_
			// prefixes. The price is shown as plain text.
			ItemVO item = AppModel.Instance.items_library[_item_name];
			string title = TextUtil.Instance.GetText("booster_" + item.name);
			string price = "" + item.price;
			string desc = TextUtil.Instance.GetText("info_" + item.name);
			
			tip.DressMe(title, price, desc, new Vector3(0, 60, 0));
			tip.ShowIcon("coins"); // Show Coins icon.
		}
		else if (cse.action == "up")
		{
			HideTip();
		}
	}
	
	private void HideTip()
	{
		Destroy(_tip_go);
		_tip_go = null;
	}
	
	private void UpdateIcon()
	{
		// Runs once, so later ItemName values change neither the icon nor the stored scales.
		if (inited) return;
		
		string prefix = string.Empty;
		// Unmatched names leave the prefix empty, giving the sprite name booster_icon_.
		if (_item_name == "change_open_card") prefix = "wizard";
		if (_item_name == "show_x_cards") prefix = "goblin";
		if (_item_name == "strike_cards") prefix = "dwarf";
		if (_item_name == "remove_selected_card") prefix = "elf";
		
		icon.spriteName = "booster_icon_" + prefix;
		if (_item_name == "booster_locked") icon.spriteName = _item_name;
		
		icon.MakePixelPerfect();
		
		maxSize = icon.transform.localScale;
		
		// The locked icon keeps full size, so its normalSize equals maxSize. Other icons shrink to
		// 65%, e.g. a scale of 100 becomes 65.
		if (_item_name != "booster_locked") icon.transform.localScale *= 0.65f;
		normalSize = icon.transform.localScale;
		
		inited = true;
	}
}
