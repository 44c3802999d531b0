/*
 * Shows a tutorial popup for levels that have an entry in AppConfig.TUTORIALS. Awake starts
 * InitImages, which waits a frame, reads the tutorial id, fills the texts, wires close and play to
 * CloseMe and, on level 1 only, bounces a pointer arrow. ShowIE slides the popup in and adds a
 * demo card. For ids above 1 it then loops forever, removing and reapplying the card effect that
 * CureCard and InfectCard choose from _tut_id. CloseMe opens the task panel and hides the
 * tutorial.
 */
using UnityEngine;
using System.Collections;

public class Tutorial : MonoBehaviour {
	
	public GameObject pop_ups_controller_go;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject play_btn;
	public GameObject tut_1_txt_go;
	public GameObject arrow_go;
	public GameObject cardContainer;
    public GameObject cardPrefab;

    private PopUpsControllerGame _pop_ups_controller;
	private string _imageURL;
	private UITexture ui_texture;
    /// <summary>
    /// Wood pieces left on the demo card in tutorial 7; it counts down as pieces are removed and is
    /// reset to 4 each cycle.
    /// </summary>
    private int woodCardPieces = 4;

    private int _img_counter;
    private int _tut_id;

    /// <summary>
    /// Arrow step for each tween; its sign flips after every leg.
    /// </summary>
    private float _move;
	
	private void Awake(){
		StartCoroutine(InitImages());
	}
	
	private void Show(){
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE (){		
		// Starts half a screen to the right and slides to the centre in 0.3 seconds.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 10.0f * AppConfig.Instance.dialogsMulty, -20.0f);
		yield return new WaitForEndOfFrame();

		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0.0f, 10.0f * AppConfig.Instance.dialogsMulty, -20.0f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);


        // ------------- Card -------------- //

        cardContainer.transform.localScale *= 2;

        // The container's scale was just doubled, and it doubles again on each Show call.
        GameObject card_go = NGUITools.AddChild(cardContainer, cardPrefab);
        card_go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        card_go.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

        Card temp_card = card_go.GetComponent<Card>();
        // The card starts unkilled, at the origin, with its front shown and active.
        temp_card.killed = false;
        temp_card.iks = 0.0f;
        temp_card.igrek = 0.0f;
        temp_card.card_front_pf.depth = -10;
        temp_card.AddCardFace("color_karo");
        temp_card.ShowFace(false, true, false);
        temp_card.Activate();

        // Applies the effect for _tut_id; an id with no matching branch leaves the card plain.
        InfectCard(temp_card);


        if (!temp_card.gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(temp_card.gameObject, true);
        }
        
        // Id 1 keeps a static goal card; the other loops never end on their own and stop only when
        // the coroutine stops.
        if (_tut_id > 1)
        {
            if(_tut_id == 7)
            {
                // Wood cycle: wait 2 s, remove pieces 4, 3, 2, 1 at 0.75 s intervals, wait 2.5 s,
                // then restore all four.
                while (true)
                {
                    yield return new WaitForSeconds(2.0f);
                    while (woodCardPieces > 0)
                    {
                        CureCard(temp_card);
                        yield return new WaitForSeconds(0.75f);
                        woodCardPieces -= 1; 
                    }
                    yield return new WaitForSeconds(2.5f);
                    woodCardPieces = 4;
                    temp_card.AddWood(1);
                    temp_card.AddWood(2);
                    temp_card.AddWood(3);
                    temp_card.AddWood(4);
                }
            }
            else if (_tut_id == 4)
            {
                // Wax stays visible 4 s before it is reapplied, where the other effects stay 3 s.
                while (true)
                {
                    yield return new WaitForSeconds(1.5f);
                    CureCard(temp_card);
                    yield return new WaitForSeconds(4.0f);
                    InfectCard(temp_card);
                }
            }
            else
            {
                while (true)
                {

                    yield return new WaitForSeconds(1.5f);
                    CureCard(temp_card);
                    yield return new WaitForSeconds(3.0f);
                    InfectCard(temp_card);
                }
            }
        }
	}

    void CureCard(Card temp_card)
    {
        // No cure exists for id 1, so the goal card is never cleared here.
        if (_tut_id == 2) 
        { 
            temp_card.CureSand(); 
        }
        else if (_tut_id == 3)
        {
            temp_card.CureCobweb();
        }
        else if (_tut_id == 4)
        {
            temp_card.CureWax();
        }
        else if (_tut_id == 5)
        {
            temp_card.CureIce("all", true);
        }
        else if (_tut_id == 6)
        {
            temp_card.CureInfected();
        }
        else if (_tut_id == 7)
        {
            // Passes the current count, so the first call removes piece 4 before the caller
            // decrements.
            temp_card.CureWood(woodCardPieces);
        }
    }

    void InfectCard(Card temp_card)
    {
        if(_tut_id == 1)
        {
            temp_card.turnGoal(true);
        }
        else if (_tut_id == 2)
        {
            temp_card.TurnSand(true);
        }
        else if (_tut_id == 3)
        {
            temp_card.TurnCobweb(true);
        }
        else if (_tut_id == 4)
        {
            temp_card.TurnWax(true);
        }
        else if (_tut_id == 5)
        {
            temp_card.TurnIce(true);
        }
        else if (_tut_id == 6)
        {
            temp_card.TurnInfected(true);
        }
        else if (_tut_id == 7)
        {
            temp_card.TurnWood(woodCardPieces, true);
        }
    }
	
	private IEnumerator InitImages(){		
		yield return new WaitForEndOfFrame();
	
	    // A level without an entry leaves _tut_id at 0, sets no texts and wires no buttons.
	    if (AppConfig.Instance.TUTORIALS.ContainsKey(LevelModel.Instance.current_level))
	    {
	        _tut_id = AppConfig.Instance.TUTORIALS[LevelModel.Instance.current_level];


	        _pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();

	        UILabel ui_label = label_txt.GetComponent<UILabel>();
	        ui_label.text = TextUtil.Instance.GetText("label_tut_" + _tut_id, new string[] {});

	        ui_label = tut_1_txt_go.GetComponent<UILabel>();
	        // Text keys are built from the id, e.g. "tut_3_1" for tutorial 3.
	        ui_label.text = TextUtil.Instance.GetText("tut_" + _tut_id + "_1", new string[] {});

	        ClickSender click_sender = close_btn.GetComponent<ClickSender>();
	        click_sender.MouseClick += CloseMe;

	        click_sender = play_btn.GetComponent<ClickSender>();
	        click_sender.SetLabel(TextUtil.Instance.GetText("btn_play", new string[] {}), "");
	        click_sender.MouseClick += CloseMe;

	        // Level 1 only: the arrow is nudged 35 scaled units right, then tweened back 35 units
	        // over 1 s; Move keeps it swinging.
	        if (LevelModel.Instance.current_level == 1)
	        {
	            _move = -35.0f * AppConfig.Instance.dialogsMulty;
	            Vector3 vec_3 = arrow_go.transform.localPosition;
	            vec_3.x += 35.0f * AppConfig.Instance.dialogsMulty;
	            arrow_go.transform.localPosition = vec_3;

	            vec_3.x += _move;
	            TweenPosition tween_position = TweenPosition.Begin(arrow_go, 1.0f, vec_3);
	            tween_position.onFinished += Move;
	        }
	        else
	        {
	            NGUITools.SetActive(arrow_go, false);
	        }
	    }
	}
	
	private void Move (UITweener ui_tweener){
		if(ui_tweener != null){
			
			ui_tweener.onFinished -= Move;
			// Flipping the sign reverses the next leg (-35, then +35, and so on), so the arrow
			// swings between two points.
			_move = -1.0f * _move;
			Vector3 vec_3 = arrow_go.transform.localPosition;
			vec_3.x += _move;
		    TweenPosition tween_position = TweenPosition.Begin(arrow_go, 1.0f, vec_3);
			tween_position.onFinished += Move;
			
		}
	}
	
	private void CloseMe (ClickSenderEvent cse = null){
		// Opens the task panel, plays the click if audio exists, then hides the tutorial.
		_pop_ups_controller.ShowPanel("task_panel");
		
		if (_pop_ups_controller.Audio_Source) { _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click")); }
		
		NGUITools.SetActive(gameObject, false);
	}
}
