/*
 * Daily bonus pop-up. Start wires both the close and collect buttons to CollectAndClose, caps the
 * consecutive-day count at 5, greys the slots past that count, shows each slot's coin amount, and
 * sends the reward to the store service at once. Collecting locks both buttons and flies three
 * coin sprites to the top left; when the last lands, FinishCoinsFly adds the total to the player's
 * cash, calls the player model's Updated and hides the panel.
 */
using UnityEngine;
using System.Collections;
using System;
using Amf;

public class BonusDaily : MonoBehaviour {

	public GameObject pop_ups_controller_go;
	public GameObject label_txt_go;
	public GameObject close_btn_go;
	public GameObject collect_btn_go;
	public GameObject slot_1_go;
	public GameObject slot_2_go;
	public GameObject slot_3_go;
	public GameObject slot_4_go;
	public GameObject slot_5_go;
	public GameObject doub_daily_go;
	
	/// <summary>
	/// Resolved from pop_ups_controller_go on the first Show.
	/// </summary>
	private PopUpsControllerBase _pop_ups_controller;
	private UILabel _label_txt;
	/// <summary>
	/// Days in a row, capped at 5 in Start to match the five slots.
	/// </summary>
	private int _consecutive_days;
	
	/// <summary>
	/// The five slots in day order; index i-1 holds day i.
	/// </summary>
	private GameObject[] _slotes;
	
	private int _total_cash;
	private int _total_coins;
	
	/// <summary>
	/// Created on the first AddCashCoins call, which also sets its AMF headers and gateway URL
	/// once.
	/// </summary>
	private RemoteManager _remote_manager;
	
	// Use this for initialization
	void Start () 
	{
		_label_txt = label_txt_go.GetComponent<UILabel>();
		
		_slotes = new GameObject[] { slot_1_go, slot_2_go, slot_3_go, slot_4_go, slot_5_go };

		ClickSender close_btn_cs = close_btn_go.GetComponent<ClickSender>();
		close_btn_cs.MouseClick += new ClickSender.SendClick(CollectAndClose);
		
		ClickSender collect_btn_cs = collect_btn_go.GetComponent<ClickSender>();
		collect_btn_cs.MouseClick += new ClickSender.SendClick(CollectAndClose);
		
		_label_txt.text = TextUtil.Instance.GetText("label_bonus");
		_label_txt.MakePixelPerfect();	
		
		collect_btn_cs.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"), "");

		_consecutive_days = AppModel.Instance.consecutive_days;
		
		if(_consecutive_days >= 5)
		{
			_consecutive_days = 5;
		}
		
		// Day i shows DAY_COINS_BONUS * i; reached days stay coloured and the last reached day
		// sets the total, e.g. bonus 50 and 3 days gives slots 50 to 250 and a total of 150, not a
		// sum.
		for(int i = 1; i < 6; ++i)
		{
			DailyBonusSlot slot_script = _slotes[i - 1].GetComponent<DailyBonusSlot>();
			
			UILabel label_3_txt = slot_script.label_3_txt_go.GetComponent<UILabel>();
			label_3_txt.text = "" + (AppConfig.Instance.DAY_COINS_BONUS * i);
			
			if(i > _consecutive_days)
			{
				slot_script.GrayMe(true);
			}
			else
			{
				slot_script.GrayMe(false);
				_total_coins = AppConfig.Instance.DAY_COINS_BONUS * i;
			}
		}
		
		// Set total coins to giving
		collect_btn_cs.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"), "" + _total_coins);

		// The grant request goes out as soon as the panel starts, before any button is pressed.
		AddCashCoins(_total_cash, _total_coins);
	}

	private void Show()
	{
		if(_pop_ups_controller == null)
		{
			_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerBase>();
		}

		StartCoroutine(ShowIE());
	}

	IEnumerator ShowIE()
	{
		// Starts the panel half a screen width to the right, waits one frame, then slides it to
		// the centre over 0.3 s.
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -15);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -15));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(this.gameObject, settings);
	}

	void AddCashCoins(int cash, int coins)
	{
		if(this._remote_manager == null)
		{
			this._remote_manager = this.gameObject.GetComponent<RemoteManager>();
			this._remote_manager.AddHeader("Content-Type", "application/x-amf");
			this._remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			this._remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}

		// Only the coin amount goes into the argument list.
		Amf3Array arglist = new Amf3Array();
		arglist.DenseArray.Add(coins);
		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.ADD_CASH_COINS_METHOD, arglist );
		request.successHandler += new OnResponseDelegate( OnAddCoinsSuccess );    
		request.failHandler += new OnResponseDelegate( OnAddCoinsFail );
		this._remote_manager.Call( request );
	}
	
	private void OnAddCoinsSuccess( object data )
	{
		// A null response ends the handler without reading the body.
		if( null == data )
		{
			return;
		}
		object response = ((AMFResponse)data).body.Content;
	}
	
	private void OnAddCoinsFail( object data )
	{
		
		Debug.Log("[BonusDaily] [OnAddCoinsFail] data = " + data);
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}

	void OnBuy(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		_pop_ups_controller.ShowPanel(cse);
	}

	public GameObject coinPrefab;

	void CollectAndClose(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		
		ClickSender collect_btn_cs = collect_btn_go.GetComponent<ClickSender>();
		// Locking both buttons keeps a second click from spawning more coins and running
		// FinishCoinsFly again.
		collect_btn_cs.is_locked = true;
		close_btn_go.GetComponent<ClickSender>().is_locked = true;

		Vector3 start_point = collect_btn_go.transform.localPosition;
		start_point.z = -50f;

		// The target is half a screen width left and 0.7 of its height up, converted by pixelSize.
		Vector3 end_point = new Vector3(-Screen.width * 0.5f, Screen.height * 0.7f, 0) * AppConfig.Instance.pixelSize;
		end_point.z = -50f;


		Hashtable settings;
		GameObject go;

		// 1
		go = NGUITools.AddChild(this.transform.parent.gameObject, this.coinPrefab);
		go.GetComponent<UISprite>().MakePixelPerfect();
		go.transform.localPosition = start_point;

		settings = new Hashtable();
		settings.Add("position", end_point);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);

		iTween.MoveTo(go, settings);

		// 2
		go = NGUITools.AddChild(this.transform.parent.gameObject, this.coinPrefab);
		go.GetComponent<UISprite>().MakePixelPerfect();
		go.transform.localPosition = start_point;

		settings = new Hashtable();
		settings.Add("position", end_point);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		settings.Add("delay", 0.1f);

		iTween.MoveTo(go, settings);

		// 3
		go = NGUITools.AddChild(this.transform.parent.gameObject, this.coinPrefab);
		go.GetComponent<UISprite>().MakePixelPerfect();
		go.transform.localPosition = start_point;

		settings = new Hashtable();
		settings.Add("position", end_point);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		settings.Add("delay", 0.2f);
		settings.Add("oncomplete", "FinishCoinsFly");
		settings.Add("oncompletetarget", this.gameObject);

		iTween.MoveTo(go, settings);
	}

	void FinishCoinsFly() 
	{
		// The total is added to cash, not to coins.
		PlayerModel.Instance.player.cash += _total_coins;
		PlayerModel.Instance.Updated();
		NGUITools.SetActive(this.gameObject, false);
	}
}
