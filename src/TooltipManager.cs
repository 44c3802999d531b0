/*
 * Short-lived item tooltip: Init fills the title, price and description, picks a cash or coin
 * icon, places the tooltip near the given transform and starts a 4 s lifetime, after which Update
 * destroys it. A frame after Init, the background is scaled by dialogsMulty and short prices are
 * shifted right.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;






public class TooltipManager : MonoBehaviour {
	
	public UILabel title;
	public UISprite icon;
	public UILabel price;
	public UILabel description;
	public UISprite background;
	
	float toolTipStarted = 0;
	float toolTipTimeToShow = 4;
	
	Vector3 backgroundSize;
	
	public void Init(Transform go, string title, string type, string price, string description, float xDist = 0, float yDist = 0){
		
		this.title.text = title;
		this.price.text = price;
		this.description.text = description;
		
		if(type=="cash"){
			this.icon.spriteName = "cash_icon_small";
		} else {
			this.icon.spriteName = "coin_icon_small";
		}
		
		Vector3 newpos = go.localPosition + new Vector3(xDist*AppConfig.Instance.dialogsMulty, yDist*AppConfig.Instance.dialogsMulty, -15.0f);
		this.transform.localPosition = newpos;
		toolTipStarted = Time.time;
		
		StartCoroutine(InitBackground());
	}
	
	void Awake()
	{
		// The unscaled background size is captured here, before InitBackground multiplies it.
		backgroundSize = background.transform.localScale;
	}
	
	IEnumerator InitBackground()
	{
		yield return new WaitForEndOfFrame();
		background.transform.localScale = backgroundSize * AppConfig.Instance.dialogsMulty;
		
		// The two shifts stack: a one-character price moves 34 scaled units, a two-character price
		// moves 11, and longer prices stay put.
		if(price.text.Length<2){
			price.transform.localPosition += new Vector3(23f,0.0f,0.0f)*AppConfig.Instance.dialogsMulty;
			icon.transform.localPosition += new Vector3(23f,0.0f,0.0f)*AppConfig.Instance.dialogsMulty;
		}
		if(price.text.Length<3){
			price.transform.localPosition += new Vector3(11f,0.0f,0.0f)*AppConfig.Instance.dialogsMulty;
			icon.transform.localPosition += new Vector3(11f,0.0f,0.0f)*AppConfig.Instance.dialogsMulty;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// toolTipStarted is 0 until Init runs, so Init has to come before the first Update, or a
		// tooltip created after the 4 s mark is destroyed at once.
		if(Time.time - toolTipStarted >= toolTipTimeToShow){
			GameObject.Destroy(this.gameObject);
		}
		
	}
	
}
