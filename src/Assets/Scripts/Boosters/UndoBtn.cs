/*
 * Drives the undo booster button's look and lock state. GrayMe locks or unlocks the button's
 * ClickSender, tints it gray or white and toggles the buy icon. The BuyMode methods show that icon
 * and gray the button when the player's cash is below the undo item's price. Blink pulses the
 * button to 120% and back. Awake starts the button locked, gray and without the icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//main handler for undo button
public class UndoBtn : MonoBehaviour 
{
	public UISprite btn_go;
	public UISprite buy_icon_go;
	public ClickSender click_sender;
	
	private Vector3 base_scale; //stores btn initial scale 
	private bool _buy_mode;
	
	public UndoBtn() : base() {
	}

	void Awake()
	{
		_buy_mode = false;
		
		buy_icon_go.enabled = false;
		
		// Replaces any Inspector value with the ClickSender on this same object.
		click_sender = this.gameObject.GetComponent<ClickSender>();
		
		GrayMe(true,true);
		StartCoroutine(Init());
	}
	
	IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		
		btn_go.MakePixelPerfect();
		// Blink and ScaleBack scale from this value, which is set only one frame after Awake,
		// after MakePixelPerfect.
		base_scale = btn_go.transform.localScale;
	}
	
	public void BuyMode()
	{
		_buy_mode = true;
		buy_icon_go.enabled = true;
		buy_icon_go.MakePixelPerfect();
		
		ItemVO item_vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
		if(PlayerModel.Instance.player.cash < item_vo.price)
			TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
	}
	
	//gray me out
	public void GrayMe(bool b, bool first = false)
	{
		// Locking shows the buy icon and grays the button if the price can't be paid; with first
		// set, the icon is hidden and gray is applied regardless of cash.
		if(b == true)
		{
			buy_icon_go.enabled = true;
			buy_icon_go.MakePixelPerfect();

			//have player enough fortune to buy any more actions so draw everyting in gray
			ItemVO item_vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
			if (PlayerModel.Instance.player.cash < item_vo.price)
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
			
			if(first)
			{
				buy_icon_go.enabled = false;
			    TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
			}
		}
		else
		{
			
			if(_buy_mode)
			{
		
				buy_icon_go.enabled = true;
				buy_icon_go.MakePixelPerfect();
			}
			else
			{
				
				buy_icon_go.enabled = false;
			}

			// Unlocking tints white in every case, even in buy mode with too little cash.
			TweenColor.Begin(btn_go.gameObject, 0.01f, Color.white);
		}

		click_sender.is_locked = b;
	}
	
	public void BuyMode(bool b)
	{
		_buy_mode = b;
		if(b)
		{
			buy_icon_go.enabled = true;
			buy_icon_go.MakePixelPerfect();
			
			ItemVO item_vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
			if(PlayerModel.Instance.player.cash < item_vo.price)
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
		}
		else	
		{
			buy_icon_go.enabled = false;
		}
	}	
	
	//make btn react on deal
	public void Blink()
	{
		
		// Example: a base scale of (1,1,1) grows to (1.2,1.2,1.2) over 0.2 s, and ScaleBack then
		// returns it to base over another 0.2 s.
		Vector3 new_scale = new Vector3();
		new_scale.x = base_scale.x * 1.2f;
		new_scale.y = base_scale.y * 1.2f;
		new_scale.z = base_scale.z * 1.2f;
		
		TweenScale ts = TweenScale.Begin(btn_go.gameObject, 0.2f, new_scale);
		ts.onFinished += ScaleBack;
		
	}
	
	private void ScaleBack(UITweener ui_tween)
	{
		// Unsubscribes so this handler runs once per Blink.
		ui_tween.onFinished -= ScaleBack;

		
		Vector3 new_scale = new Vector3();
		new_scale.x = base_scale.x ;
		new_scale.y = base_scale.y;
		new_scale.z = base_scale.z;

		TweenScale ts = TweenScale.Begin(btn_go.gameObject, 0.2f, new_scale);
		
}
	
}
