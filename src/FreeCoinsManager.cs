/*
 * Drives the free-coins countdown widget and a coin fly-in effect. Start registers the object in
 * AppConfig and measures the bar one frame later. While AppConfig's timer runs, the mm:ss text and
 * fill are redrawn from it every 0.3 s. ShowAddCoins moves the coin panel in two iTween legs, and
 * the last leg ends in CoinIconMoveFinish, which hides the panel again.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;




using GAF;


public class FreeCoinsManager : MonoBehaviour
{
	public UISprite counterLine;
	public UISprite counterBack;
	public UILabel counterText;
	public UIPanel animateCoin;
	
	float lastTimerUpdate = 0;
	int fullSize = 0;
	
	// Use this for initialization
	void Start ()
	{
		
		AppConfig.freeCoinsManager = this;
		
		StartCoroutine(InitBaseSize());
	}
	
	IEnumerator InitBaseSize()
	{
		// Waiting to the end of the first frame lets the background's scale settle before its x is
		// taken as the full bar width; until then fullSize is 0 and ShowCounter skips the bar.
		yield return new WaitForEndOfFrame();
		
		fullSize = (int)counterBack.transform.localScale.x;
		
		ShowCounter();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if(AppConfig.isFreeCoinsTimerActive && Time.time - lastTimerUpdate >= 0.3f){
			
			ShowCounter();
		}
	}
	
	void ShowCounter(){
		
		lastTimerUpdate = Time.time;
		
		float val = AppConfig.currentFreeCoinsTimer;
		// The cast applies before the division, e.g. 125.7 s gives 125, so 2 min and 5 s, shown as
		// 2:05.
		int min = (int)val/60;
		int sec = (int)val-(min*60);
		
		string minAsText = min.ToString();
		string secAsText = sec.ToString();
		if(secAsText.Length==1){
			secAsText = "0"+secAsText;
		}
		counterText.text = minAsText+":"+secAsText;
		
		
		if(fullSize>0){
			// The fill snaps to whole steps of the bar width, e.g. width 200 with 90 of 300 s left
			// gives 60, so a fill of 0.3.
			int lineSize = Mathf.RoundToInt( fullSize * AppConfig.currentFreeCoinsTimer / AppConfig.free_coins_timer );
			counterLine.fillAmount = (float)lineSize/(float)fullSize;
		}
		
	}
	
	public void ShowPopup(){
		
	}
	
	public void ShowAddCoins(){
		NGUITools.SetActive(animateCoin.gameObject, true);
		animateCoin.enabled = true;
		animateCoin.transform.localPosition = new Vector3(30f, -25f, 1f) * AppConfig.Instance.dialogsMulty;
		
		Vector3 pos = new Vector3(50f * AppConfig.Instance.dialogsMulty, -90f * AppConfig.Instance.dialogsMulty, animateCoin.transform.localPosition.z);
		
		Hashtable settings = new Hashtable();
		settings.Add("position", pos);
		settings.Add("islocal",  true);
		settings.Add("time", 0.4f);
		settings.Add("easetype",  iTween.EaseType.easeInOutCirc);
		
		iTween.MoveTo(animateCoin.gameObject, settings);
		
		
		
		// The second leg starts at 0.5 s, just after the 0.4 s first tween has ended.
		Invoke("FinalCoinAnim", 0.5f);
	}
	
	void FinalCoinAnim(){
		Vector3 pos = new Vector3(-20f, -10f, 1f) * AppConfig.Instance.dialogsMulty;
		
		Hashtable settings = new Hashtable();
		settings.Add("position", pos);
		settings.Add("islocal",  true);
		settings.Add("time", 0.4f);
		settings.Add("easetype",  iTween.EaseType.easeInOutCirc);
		
		settings.Add("oncompletetarget", this.gameObject);
		settings.Add("oncomplete", "CoinIconMoveFinish");
		settings.Add("oncompleteparams", animateCoin.gameObject);
		
		iTween.MoveTo(animateCoin.gameObject, settings);
	}
	
	void CoinIconMoveFinish(GameObject go)
	{
		animateCoin.enabled = false;
		NGUITools.SetActive(animateCoin.gameObject, false);
	}
	
	public void DisableCounter()
	{
		counterText.color = Color.red;
		counterLine.color = Color.red;
		counterLine.alpha = 0.3f;
	}
	
	public void EnableCounter()
	{
		counterText.color = Color.white;
		counterLine.color = Color.white;
		counterLine.alpha = 1.0f;
	}
	
}
