using System.Collections.Generic;
using UnityEngine;
using System;
using Amf;
using TableWithCardsBlitz = TableWithCards;

public class HUDGameBlitz : MonoBehaviour
{
    public GameObject viking_anim_pf;
    public GameObject dragon_anim_pf;
    public GameObject pop_ups_controller;
    public GameObject cash_txt;
    public GameObject coins_txt;
    public GameObject life_txt;
    public GameObject life_time_txt;
    public GameObject life_label_txt;
    public GameObject score_label_txt;
    public GameObject score_txt;
    public GameObject add_cash;
    public GameObject add_coins;
    public GameObject add_life;
    public GameObject bg;
    public GameObject pause_btn_go;
    public GameObject exit_btn_go;
    public GameObject music_btn_go;
    public GameObject sound_btn_go;
    public GameObject settings_go;
    public GameObject settings_toggle_btn_go;
    public GameObject setting_container_go;
    public GameObject dragon;
    public GameObject viking;
    public GameObject table_with_cards;
    public GameObject game_go;

    private PopUpsControllerGame _pop_ups_controller_cs;
    private UILabel _cash_txt;
    private UILabel _coins_txt;
    private UILabel _life_txt;
    private UILabel _life_time_txt;
    private UILabel _life_label_txt;
    private UILabel _score_txt;
    private ClickSender _add_cash_btn;
    private ClickSender _add_coins_btn;
    private ClickSender _add_life_btn;
    private RemoteManager _remote_manager;
    private ItemVO _selected_booster;

    private void Start()
    {
        _pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();
        _cash_txt = cash_txt.GetComponent<UILabel>();
        _coins_txt = coins_txt.GetComponent<UILabel>();
        _life_txt = life_txt.GetComponent<UILabel>();
        _life_time_txt = life_time_txt.GetComponent<UILabel>();
        _life_label_txt = life_label_txt.GetComponent<UILabel>();
        _score_txt = score_txt.GetComponent<UILabel>();
        _add_cash_btn = add_cash.GetComponent<ClickSender>();
        _add_coins_btn = add_coins.GetComponent<ClickSender>();
        _add_life_btn = add_life.GetComponent<ClickSender>();

        _add_cash_btn.click_sender_event = new ClickSenderEvent();
        _add_cash_btn.click_sender_event.panel_id = "cash";

        _add_coins_btn.click_sender_event = new ClickSenderEvent();
        _add_coins_btn.click_sender_event.panel_id = "coins";

        _add_life_btn.click_sender_event = new ClickSenderEvent();
        _add_life_btn.click_sender_event.panel_id = "life";

        _add_cash_btn.SetHitArea(new Vector3(70f, 100f, 0), new Vector3(0, 0, 0));
        _add_coins_btn.SetHitArea(new Vector3(140f, 50f, 0), new Vector3(-54f, 5f, 0));
        _add_life_btn.SetHitArea(new Vector3(170f, 50f, 0), new Vector3(-64f, 5f, 0));

        _add_cash_btn.MouseClick += ShowPanel;
        _add_coins_btn.MouseClick += ShowPanel;
        _add_life_btn.MouseClick += ShowPanel;

        ClickSender click_sender_cs;
        click_sender_cs = pause_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick += PauseGame;

        click_sender_cs = exit_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick += ExitGame;

        click_sender_cs = sound_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick += SoundToggle;

        click_sender_cs = music_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick += MusicToggle;

        click_sender_cs = settings_toggle_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick += SettingsToggle;
		
		
		sound_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
		music_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
		
		AudioSource audio_source = gameObject.GetComponent<AudioSource>();
        if( !AppModel.Instance.Music )
            audio_source.Pause();
        else
            audio_source.Play();
		
        _pop_ups_controller_cs.Audio_Source.mute = !AppModel.Instance.Sound;

        PlayerModel.Instance.DataUpdate += PlayerDataUpdate;
        AppModel.Instance.DataUpdate += AppDataUpdate;
        ChronoModel.Instance.Tick += OnTickHandler;

        _life_label_txt.text = TextUtil.Instance.GetText("text_nextLifeIn");

        PlayerDataUpdate();
		
		Vector3 cached_transform = dragon.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y - AppConfig.Instance.delta_y);
		dragon.transform.localPosition = cached_transform;
		
		cached_transform = viking.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y - AppConfig.Instance.delta_y);
		viking.transform.localPosition = cached_transform;
		
		cached_transform = add_cash.transform.localPosition;
		cached_transform.x = -(Mathf.FloorToInt(Screen.width / 2 * AppConfig.Instance.pixelSize) - 34);
		cached_transform.y = (Mathf.FloorToInt(Screen.height / 2 * AppConfig.Instance.pixelSize) - 53);
		add_cash.transform.localPosition = cached_transform;
		
		cached_transform = settings_go.transform.localPosition;
		cached_transform.x = (Mathf.FloorToInt(Screen.width / 2 * AppConfig.Instance.pixelSize) - 36);
		cached_transform.y = (Mathf.FloorToInt(Screen.height / 2 * AppConfig.Instance.pixelSize) - 33);
		settings_go.transform.localPosition = cached_transform;
		
		cached_transform = coins_txt.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		coins_txt.transform.localPosition = cached_transform;
		
		cached_transform = life_txt.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		life_txt.transform.localPosition = cached_transform;
		
		cached_transform = life_time_txt.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		life_time_txt.transform.localPosition = cached_transform;
		
		cached_transform = life_label_txt.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		life_label_txt.transform.localPosition = cached_transform;
		
		cached_transform = score_label_txt.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		score_label_txt.transform.localPosition = cached_transform;
		
		cached_transform = score_txt.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		score_txt.transform.localPosition = cached_transform;
		
		cached_transform = add_coins.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		add_coins.transform.localPosition = cached_transform;
		
		cached_transform = add_life.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		add_life.transform.localPosition = cached_transform;
		
		cached_transform = bg.transform.localPosition;
		cached_transform.y = Mathf.FloorToInt(cached_transform.y + AppConfig.Instance.delta_y);
		bg.transform.localPosition = cached_transform;
		
		ClickSender dragon_btn = dragon.GetComponent<ClickSender>();
        dragon_btn.MouseClick += BoosterDragon;

        dragon_btn = viking.GetComponent<ClickSender>();
        dragon_btn.MouseClick += BoosterViking;

        UpdateBoostersView();
    }

    private void SettingsToggle(ClickSenderEvent cse)
    {
        Vector3 translate = setting_container_go.transform.localPosition;

        if (translate.y == 0)
            translate.y = 270;
        else
            translate.y = 0;

        TweenPosition.Begin(setting_container_go, 0.5f, translate);
    }
	
	private void MusicToggle(ClickSenderEvent cse)
    {
		AudioSource audio_source = gameObject.GetComponent<AudioSource>();
        if( AppModel.Instance.Music )
            audio_source.Pause();
        else
            audio_source.Play();

        AppModel.Instance.Music = !AppModel.Instance.Music;
		
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
    }

    private void SoundToggle(ClickSenderEvent cse)
    {
        _pop_ups_controller_cs.Audio_Source.mute = AppModel.Instance.Sound;

        AppModel.Instance.Sound = !AppModel.Instance.Sound;
		
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
    }

    private void PauseGame(ClickSenderEvent cse)
    {
        Boolean current_state = !LevelModel.Instance.is_paused;
        LevelModel.Instance.PauseLevel(current_state);

        GameEventArgs gea = new GameEventArgs();
        gea.panel_id = "game_paused";

        _pop_ups_controller_cs.ShowPanel(gea);
    }

    private void ExitGame(ClickSenderEvent cse)
    {
        Boolean current_state = !LevelModel.Instance.is_paused;
        LevelModel.Instance.PauseLevel(current_state);

        GameEventArgs gea = new GameEventArgs();
        gea.panel_id = "end_game";

        _pop_ups_controller_cs.ShowPanel(gea);
    }

    private void PlayerDataUpdate()
    {
        _cash_txt.text = string.Empty + PlayerModel.Instance.player.cash;
        _coins_txt.text = string.Empty + PlayerModel.Instance.player.coins;
        _score_txt.text = string.Empty + PlayerModel.Instance.player.overall_score;

        if (ChronoModel.Instance.unlimited_lifes_time < 0)
        {
            _life_label_txt.text = TextUtil.Instance.GetText("text_nextLifeIn");
            _life_txt.text = string.Empty + PlayerModel.Instance.player.lives;
            NGUITools.SetActive(add_life, true);
        }
        else
        {
            _life_label_txt.text = TextUtil.Instance.GetText("text_unlimitedLives");
            _life_txt.text = string.Empty;
            NGUITools.SetActive(add_life, false);
        }
    }

    private void AppDataUpdate(GameEventArgs gea)
    {

    }

    private void OnTickHandler()
    {
        string value_to_set = ChronoModel.Instance.lives_time;
        if( ChronoModel.Instance.locale_name != string.Empty )
            value_to_set = TextUtil.Instance.GetText(ChronoModel.Instance.locale_name, ChronoModel.Instance.lives_time);

        _life_time_txt.text = value_to_set;
    }

    private void ShowPanel(ClickSenderEvent cse)
    {
        _pop_ups_controller_cs.ShowPanel(cse);
    }

    private void UpdateBoostersView()
    {
        OnDemandBooster cashed_booster_cs;

        cashed_booster_cs = dragon.GetComponent<OnDemandBooster>();
        cashed_booster_cs.ItemName = AppConfig.BOOST_VERTICAL_EXPLOSIVES;
        cashed_booster_cs.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES].quantity);

        cashed_booster_cs = viking.GetComponent<OnDemandBooster>();
        cashed_booster_cs.ItemName = AppConfig.BOOST_HORIZONTAL_EXPLOSIVES;
        cashed_booster_cs.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES].quantity);
    }

    private void BoosterDragon(ClickSenderEvent cse)
    {
        if (LevelModel.Instance.is_paused == true)
            return;

        _selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES];
        BoosterAction();
    }

    private void BoosterViking(ClickSenderEvent cse)
    {
        if (LevelModel.Instance.is_paused == true)
            return;

        _selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES];
        BoosterAction();
    }

    private void BoosterAction()
    {
         int quantity = 1;
		if( _selected_booster.quantity > 0 )
        {
            BoosterActionCore(_selected_booster.name);
            _selected_booster.quantity--;
            UpdateBoostersView();
        }
        else if (PlayerModel.Instance.player.coins >= _selected_booster.price)
        {
            if (_remote_manager == null)
            {
                _remote_manager = gameObject.GetComponent<RemoteManager>();
                _remote_manager.AddHeader("Content-Type", "application/x-amf");
                _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
                _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
            }

           
            Amf3Array params_array = new Amf3Array();
            Amf3Array params_array_third = new Amf3Array();
			
			_selected_booster.quantity = 1;
            params_array_third.AssociativeArray.Add(_selected_booster.name, _selected_booster.quantity);
            params_array.DenseArray.Add(params_array_third);
			params_array.DenseArray.Add(false);

            AMFRequest amf_in_request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PAY_FOR_ITEMS_METHOD, params_array);
            amf_in_request.successHandler += new OnResponseDelegate(OnSuccess);
            amf_in_request.failHandler += new OnResponseDelegate(OnFail);
            _remote_manager.Call(amf_in_request);

            BoosterActionCore(_selected_booster.name);
        }
        else
        {

        }
    }

    private void BoosterActionCore(String booster_name)
    {
        Game game_cs = game_go.GetComponent<Game>();
        TableWithCardsBlitz table_with_cards_cs = table_with_cards.GetComponent<TableWithCardsBlitz>();
        List<Card> list_cm;
         
        if (_selected_booster.name == AppConfig.BOOST_VERTICAL_EXPLOSIVES)
        {
            list_cm = table_with_cards_cs.AddExplosivesVertical();
            Card card_cm = list_cm[0];

            GameObject anim_go = NGUITools.AddChild(gameObject, dragon_anim_pf);
            AnimContainer ac = anim_go.GetComponent<AnimContainer>();
            
            Vector3 local_scale = anim_go.gameObject.transform.localPosition;
            local_scale.z = -2;
            local_scale.x = table_with_cards.transform.localPosition.x + (card_cm.transform.localPosition.x);
            anim_go.transform.localPosition = local_scale;

            local_scale = anim_go.transform.localScale;
            local_scale.y = local_scale.y * 2f;
            anim_go.transform.localScale = local_scale;

            ac.game_event_args.list_card = list_cm;
            ac.AnimCompleted += ExecuteDragonBoost;
        }
        else if (_selected_booster.name == AppConfig.BOOST_HORIZONTAL_EXPLOSIVES)
        {
            list_cm = table_with_cards_cs.AddExplosivesHorizontal();
            Card card_cm = list_cm[0];

            GameObject anim_go = NGUITools.AddChild(gameObject, viking_anim_pf);
            AnimContainer ac = anim_go.GetComponent<AnimContainer>();

            Vector3 local_scale = anim_go.gameObject.transform.localPosition;
            local_scale.z = -2;
            local_scale.y = card_cm.transform.localPosition.y - ac.anim.transform.localScale.y;
            anim_go.transform.localPosition = local_scale;

            ac.AnimCompleted += ExecuteVikingBoost;
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(_pop_ups_controller_cs.wizard_audio);
        }
    }

    private void OnSuccess(object data)
    {
        PlayerModel.Instance.player.cash -= _selected_booster.price;
        PlayerModel.Instance.Updated();
        _selected_booster.quantity = 0;
    }

    private void OnRemoveSuccess(object data)
    {

    }

    private void OnFail(object data)
    {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    private void ExecuteVikingBoost(GameEventArgs gae)
    {
        Game game_cs = game_go.GetComponent<Game>();
        TableWithCardsBlitz table_with_cards_cs = table_with_cards.GetComponent<TableWithCardsBlitz>();
        List<Card> list_cm = table_with_cards_cs.AddExplosivesHorizontal();
        for (int i = 0; i < list_cm.Count; i++)
        {
            game_cs.KillCardBlitz(list_cm[i]);
        }
        game_cs.CheckTimeLine();
    }

    private void ExecuteDragonBoost(GameEventArgs gae)
    {
        Game game_cs = game_go.GetComponent<Game>();
        List<Card> list_cm = gae.list_card;
        for (int i = 0; i < list_cm.Count; i++)
        {
            game_cs.KillCardBlitz(list_cm[i]);
        }
        game_cs.CheckTimeLine();
    }

    private void OnDestroy()
    {
        _add_cash_btn.MouseClick -= ShowPanel;
        _add_coins_btn.MouseClick -= ShowPanel;
        _add_life_btn.MouseClick -= ShowPanel;

        ClickSender click_sender_cs;
        click_sender_cs = pause_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick -= PauseGame;

        click_sender_cs = exit_btn_go.GetComponent<ClickSender>();
        click_sender_cs.MouseClick -= ExitGame;

        PlayerModel.Instance.DataUpdate -= PlayerDataUpdate;
        AppModel.Instance.DataUpdate -= AppDataUpdate;
        ChronoModel.Instance.Tick -= OnTickHandler;

        ClickSender dragon_btn = dragon.GetComponent<ClickSender>();
        dragon_btn.MouseClick -= BoosterDragon;

        dragon_btn = viking.GetComponent<ClickSender>();
        dragon_btn.MouseClick -= BoosterViking;
    }
}
