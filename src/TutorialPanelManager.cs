/*
 * Runs in-level tutorial overlays that highlight a HUD booster, a cure button or a task element,
 * then perform that element's action when the highlight is clicked. Each StartTutorial coroutine
 * follows the same order: disarm both click paths with "none", wait, place the circle, arrow and
 * text panel next to the target, wait again, then arm the circle's actionStep with an action name
 * and OnClickAction with the pulse help. BoxClicked maps such an action name by string to a
 * StepAction method that calls into HUDGame, JokerContainer or the task info and then hides this
 * panel. OnClick handles clicks on the panel itself and usually only pulses the circle. The
 * StartTutorial methods are iterators, so they do nothing unless run through StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;


/// <summary>
/// The highlight circle, arrow and text panel are child objects set in the inspector. Hiding this
/// GameObject at the end of each action takes them out of view together.
/// </summary>
public class TutorialPanelManager : MonoBehaviour {

	/// <summary>
	/// Targets of the tutorial actions: hud supplies button positions and booster and cure calls,
	/// game supplies the task info and level timer, and joker receives AddJoker.
	/// </summary>
	public HUDGame hud;
	public Game game;
	public JokerContainer joker;

	/// <summary>
	/// Arrow placed 100 units (scaled) past the circle; only the task tutorials rotate it.
	/// </summary>
	public Transform arrow;
	public TutorialTextPanelManager textPanel;
	public UISprite background;
	public TutorialCircleManagerInLevel tutorialCircle;
	public TutorialBoxesManager tutorial1Boxes;

	/// <summary>
	/// Circle scale saved before each punch so that an interrupted punch can be undone; despite its
	/// name it holds the circle's scale, not the boxes'.
	/// </summary>
	private Vector3 tutorial1BoxesSize;
	/// <summary>
	/// Key that OnClick switches on: "none", "close" or "Tutorial7Step1Help". Every StartTutorial
	/// shown sets it to "none" during setup and to "Tutorial7Step1Help" once armed.
	/// </summary>
	private string OnClickAction;

	/// <summary>
	/// Puts the panel at its parent's origin with z -48; the circle, arrow and text panel are all
	/// given z -10.
	/// </summary>
	void Start () {
		this.transform.localPosition = new Vector3(0, 0, -48);
	}

	/// <summary>
	/// Handles a click on the panel itself rather than on the circle.
	/// </summary>
	void OnClick () {

		// Runs before the switch, so PauseLevel(false) is called even for "none" and for unknown
		// actions.
		LevelModel.Instance.PauseLevel(false);

		// The case labels must match the strings assigned to OnClickAction exactly; any other
		// value only logs a warning.
		switch(this.OnClickAction){

		case "none" :

			break;

		case "close" :

			NGUITools.SetActive(this.gameObject, false);

			break;

		case "Tutorial7Step1Help" :

			this.Tutorial7Step1Help();

			break;

		default :

			Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);

			break;

		}

	}

	/// <summary>
	/// Entry point for the armed tutorial step: actionName selects the StepAction to run, and an
	/// unmatched name only logs a warning. Each case label must match an actionStep string set in a
	/// StartTutorial method, or a click on the highlight does nothing but warn.
	/// </summary>
	public void BoxClicked(int targetField, string actionName, string targetType = "box"){
		
		// Called before dispatch, like in OnClick, so it also runs for "none".
		LevelModel.Instance.PauseLevel(false);

		switch(actionName){
			
		case "none" :
			
			break;
			
		case "Tutorial7Step1Action" :
			
			this.Tutorial7Step1Action();
			
			break;

		case "Tutorial15Step1Action" :
			
			this.Tutorial15Step1Action();
			
			break;

		case "Tutorial17Step1Action" :
			
			this.Tutorial17Step1Action();
			
			break;

		case "Tutorial22Step1Action" :
			
			this.Tutorial22Step1Action();
			
			break;

		case "Tutorial19Step1Action" :
			
			this.Tutorial19Step1Action();
			
			break;

		case "Tutorial28Step1Action" :
			
			this.Tutorial28Step1Action();
			
			break;

		case "Tutorial47Step1Action" :
			
			this.Tutorial47Step1Action();
			
			break;

		case "Tutorial58Step1Action" :
			
			this.Tutorial58Step1Action();
			
			break;

		case "Tutorial67Step1Action" :
			
			this.Tutorial67Step1Action();
			
			break;

		case "Tutorial262Step1Action" :
			
			this.Tutorial262Step1Action();
			
			break;

		case "Tutorial25Step1Action" :
			
			this.Tutorial25Step1Action();
			
			break;

		case "Tutorial14Step1Action" :
			
			this.Tutorial14Step1Action();
			
			break;

		case "Tutorial40Step1Action" :
			
			this.Tutorial40Step1Action();
			
			break;

		case "Tutorial50Step1Action" :
			
			this.Tutorial50Step1Action();
			
			break;

		default :
			
			Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
			
			break;

		}
		
	}

	/// <summary>
	/// Highlights the reshuffle button. The text panel is placed to the left of the circle because
	/// the button sits toward the right of the HUD row.
	/// </summary>
	public IEnumerator StartTutorial7 () {

		// Disarming both paths first means a click during the 0.1 s setup delays runs nothing.
		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		// Offset of 49 units above the button, scaled by dialogsMulty like every layout offset in
		// this class.
		Vector3 tutPos = this.hud.reshuffle_btn_go.transform.localPosition + new Vector3(0, 49f, 0) * AppConfig.Instance.dialogsMulty;
		// Moves y down by half the screen height in UI units. Example with a 1080-pixel screen,
		// pixelSize 1, dialogsMulty 1 and the button at (100, 50): y = 50 + 49 - 540 = -441, so
		// tutPos = (100, -441, -10).
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		// Continuing the example with dialogsMulty 2: the circle's scale is 1.32 and its collider
		// is 600 by 600.
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		// Second delay before arming, so the circle is active and in place before clicks on it are
		// acted on.
		yield return new WaitForSeconds(0.1f);

		// targetField -1 is what every StartTutorial shown here sets before arming.
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial7Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		// Arrow 100 units above the circle; in the example it lands at y -341.
		arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		// Text panel 200 units left and 80 units above the circle; in the example at (-100, -361).
		textPanel.transform.localPosition = new Vector3(tutPos.x - 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_change_open_card"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_change_open_card"));
	}

	/// <summary>
	/// Pulses the circle to show the player where to tap. A repeated click while a punch is still
	/// running first restores the scale saved before that punch, so the base scale does not drift.
	/// </summary>
	void Tutorial7Step1Help () {

		iTween iTw = this.tutorialCircle.gameObject.GetComponent<iTween>();
		// An iTween component on the circle means an earlier punch is still in progress.
		if(iTw != null) {
			GameObject.Destroy(iTw);
			this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
		}
		// Saved here so the next interrupted punch can return to this scale.
		this.tutorial1BoxesSize = this.tutorialCircle.transform.localScale;
		Hashtable args = new Hashtable();
		// Punch strength is 0.66 of the current scale on each axis, for example 0.436 for a 0.66
		// scale, played in local space over 0.5 s.
		args.Add("amount", this.tutorialCircle.transform.localScale * 0.66f);                      
		args.Add("islocal", true);                   
		args.Add("time", 0.5f);                   
		
		iTween.PunchScale(this.tutorialCircle.gameObject, args);


	}

	/// <summary>
	/// Uses the reshuffle booster for the player, then closes the tutorial.
	/// </summary>
	void Tutorial7Step1Action () {

		// tutorialMode is true only during the BoosterWizard call and is reset right after it.
		// Only what BoosterWizard does before returning sees the flag.
		this.hud.tutorialMode = true;
		this.hud.BoosterWizard(null);
		this.hud.tutorialMode = false;
		// Hiding the panel also hides the circle, arrow and text.
		NGUITools.SetActive(this.gameObject, false);

	}

	/// <summary>
	/// Same layout as StartTutorial7, targeting the goblin booster with the text panel to the right
	/// of the circle.
	/// </summary>
	public IEnumerator StartTutorial15 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		// Offset (-140, 60), so the circle sits left of and above the goblin's origin.
		Vector3 tutPos = this.hud.goblin.transform.localPosition + new Vector3(-140f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial15Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_show_x_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_show_x_cards"));
	}

	/// <summary>
	/// Runs the goblin booster in tutorial mode and closes the tutorial, mirroring
	/// Tutorial7Step1Action.
	/// </summary>
	void Tutorial15Step1Action () {
		
		this.hud.tutorialMode = true;
		this.hud.BoosterGoblin(null);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Same as StartTutorial15, targeting the dwarf booster.
	/// </summary>
	public IEnumerator StartTutorial17 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		// Uses the same (-140, 60) offset as the goblin booster.
		Vector3 tutPos = this.hud.dwarf.transform.localPosition + new Vector3(-140f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial17Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_strike_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_strike_cards"));
	}

	void Tutorial17Step1Action () {
		
		this.hud.tutorialMode = true;
		this.hud.BoosterDwarf(null);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Highlights whichever cure button holds the sand cure, found through CureButton.
	/// </summary>
	public IEnumerator StartTutorial22 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		// The -302 horizontal offset puts the circle well to the left of the cure button's origin,
		// and it is used for all cure buttons found through CureButton.
		Vector3 tutPos = this.CureButton(AppConfig.BOOST_CURE_ALL_SAND).transform.localPosition + new Vector3(-302f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial22Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_sand"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_sand"));
	}

	/// <summary>
	/// Applies the sand cure as a click on its cure button would: the event carries the cure id and
	/// the button found by CureButton.
	/// </summary>
	void Tutorial22Step1Action () {
		
		this.hud.tutorialMode = true;
		// Both the id and the button are filled in because CureAction receives only this event.
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_SAND;
		// The same lookup the layout used, so the action runs on the button that was highlighted.
		cse.clicked_game_object = this.CureButton(cse.id);
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Highlights the button holding the cobweb cure.
	/// </summary>
	public IEnumerator StartTutorial32 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		Vector3 tutPos = this.CureButton(AppConfig.BOOST_CURE_ALL_COBEWEB).transform.localPosition + new Vector3(-302f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		// The name armed here dispatches to Tutorial19Step1Action, which applies the cobweb cure
		// highlighted by this coroutine.
		this.tutorialCircle.actionStep = "Tutorial19Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_unravel_double_play_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_unravel_double_play_cards"));
	}

	// the cure button HUDGame.SetCures gave this cure (cure_1..3 in the order of the level's obstacles)
	GameObject CureButton (string cure) {
		// Checks cure_2 and then cure_3 and returns the first whose CureBtn type equals the
		// string.
		foreach (GameObject go in new GameObject[] { this.hud.cure_2, this.hud.cure_3 })
			if (go.GetComponent<CureBtn>()._cure_type == cure) return go;
		// cure_1 is returned without checking its type. It is the result whenever neither other
		// button matches, including for a cure no button holds.
		return this.hud.cure_1;
	}

	/// <summary>
	/// Applies the cobweb cure through its cure button, paired with StartTutorial32.
	/// </summary>
	void Tutorial19Step1Action () {
		
		this.hud.tutorialMode = true;
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_COBEWEB;
		cse.clicked_game_object = this.CureButton(cse.id);
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Highlights the button holding the wax cure; the action armed is Tutorial28Step1Action.
	/// </summary>
	public IEnumerator StartTutorial52 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		Vector3 tutPos = this.CureButton(AppConfig.BOOST_CURE_ALL_WAX).transform.localPosition + new Vector3(-302f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		// Dispatches to Tutorial28Step1Action, which applies the wax cure.
		this.tutorialCircle.actionStep = "Tutorial28Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_unlock_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_unlock_cards"));
	}

	/// <summary>
	/// Applies the wax cure through its cure button, paired with StartTutorial52.
	/// </summary>
	void Tutorial28Step1Action () {
		
		this.hud.tutorialMode = true;
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_WAX;
		cse.clicked_game_object = this.CureButton(cse.id);
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Highlights the button holding the frozen cure; the action armed is Tutorial47Step1Action.
	/// </summary>
	public IEnumerator StartTutorial62 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		Vector3 tutPos = this.CureButton(AppConfig.BOOST_CURE_ALL_FROZEN).transform.localPosition + new Vector3(-302f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		// Dispatches to Tutorial47Step1Action, which applies the frozen cure.
		this.tutorialCircle.actionStep = "Tutorial47Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_frozen"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_frozen"));
	}

	/// <summary>
	/// Applies the frozen cure through its cure button, paired with StartTutorial62.
	/// </summary>
	void Tutorial47Step1Action () {
		
		this.hud.tutorialMode = true;
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_FROZEN;
		cse.clicked_game_object = this.CureButton(cse.id);
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Highlights the button holding the infected cure; the action armed is Tutorial58Step1Action.
	/// </summary>
	public IEnumerator StartTutorial72 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		Vector3 tutPos = this.CureButton(AppConfig.BOOST_CURE_ALL_INFECTED).transform.localPosition + new Vector3(-302f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		// Dispatches to Tutorial58Step1Action, which applies the infected cure.
		this.tutorialCircle.actionStep = "Tutorial58Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_infected"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_infected"));
	}

	/// <summary>
	/// Applies the infected cure through its cure button, paired with StartTutorial72.
	/// </summary>
	void Tutorial58Step1Action () {
		
		this.hud.tutorialMode = true;
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_INFECTED;
		cse.clicked_game_object = this.CureButton(cse.id);
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Points at a spot offset from cure_1 rather than looking up a button by cure type, and shows
	/// the infected-cure texts.
	/// </summary>
	public IEnumerator StartTutorial67 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		// Offset (334, 97) puts the circle to the right of and above cure_1. This is why the text
		// panel goes to the left here.
		Vector3 tutPos = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + this.hud.cure_1.transform.localPosition;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial67Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		// Text panel to the left of the circle, as in StartTutorial7.
		textPanel.transform.localPosition = new Vector3(tutPos.x - 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_infected"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_infected"));
	}

	/// <summary>
	/// Sends the infected cure with cure_1 as the clicked button directly, matching the spot
	/// StartTutorial67 highlighted, without CureButton's lookup.
	/// </summary>
	void Tutorial67Step1Action () {
		
		this.hud.tutorialMode = true;
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_INFECTED;
		// Not resolved through CureButton, so this uses cure_1 even when another button holds the
		// infected cure.
		cse.clicked_game_object = this.hud.cure_1;
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Highlights the button holding the wood cure; the action armed is Tutorial262Step1Action.
	/// </summary>
	public IEnumerator StartTutorial92 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		Vector3 tutPos = this.CureButton(AppConfig.BOOST_CURE_ALL_WOOD).transform.localPosition + new Vector3(-302f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		tutPos.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.66f, 0.66f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		// Dispatches to Tutorial262Step1Action, which applies the wood cure.
		this.tutorialCircle.actionStep = "Tutorial262Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		this.arrow.localPosition = new Vector3(tutPos.x, tutPos.y + 100f * AppConfig.Instance.dialogsMulty, -10);
		NGUITools.SetActive(this.arrow.gameObject, true);

		textPanel.transform.localPosition = new Vector3(tutPos.x + 200f * AppConfig.Instance.dialogsMulty, tutPos.y + 80f * AppConfig.Instance.dialogsMulty, -10);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_wood"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_wood"));
	}

	/// <summary>
	/// Applies the wood cure through its cure button, paired with StartTutorial92.
	/// </summary>
	void Tutorial262Step1Action () {
		
		this.hud.tutorialMode = true;
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id = AppConfig.BOOST_CURE_ALL_WOOD;
		cse.clicked_game_object = this.CureButton(cse.id);
		this.hud.CureAction(cse);
		this.hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
		
	}

	/// <summary>
	/// Adds one joker and closes the tutorial. It does not set hud.tutorialMode, unlike the booster
	/// and cure actions.
	/// </summary>
	void Tutorial25Step1Action () {

		this.joker.AddJoker();
		NGUITools.SetActive(this.gameObject, false);

	}

	/// <summary>
	/// Highlights the task cards table. It uses a smaller circle, a sideways arrow and no text
	/// panel.
	/// </summary>
	public IEnumerator StartTutorial14 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);

		// Combined offset is (40, -150) scaled, added to the table's local position.
		Vector3 tutPos = new Vector3(40f, -40f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, -110f, 0f) * AppConfig.Instance.dialogsMulty + this.game._task_info_cs.task_cards_table.transform.localPosition;
		// Shifts x left by half the screen width and y up by half the height, plus 7 scaled units.
		// Example with a 1920 by 1080 screen, pixelSize 1, dialogsMulty 1 and the table at (200,
		// -300): (240, -450) becomes (-720, 97).
		tutPos.x += -Screen.width * AppConfig.Instance.pixelSize * 0.5f;
		// The extra 7 units are scaled by dialogsMulty like the other offsets.
		tutPos.y += Screen.height * 0.5f * AppConfig.Instance.pixelSize + 7 * AppConfig.Instance.dialogsMulty;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		// Scale 0.45 and a 200 by 200 collider, against 0.66 and 300 for the booster and cure
		// tutorials.
		this.tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial14Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";

		// Arrow 100 units right of the circle; in the example at (-620, 97).
		this.arrow.localPosition = new Vector3(tutPos.x + 100f * AppConfig.Instance.dialogsMulty, tutPos.y, -10);
		// Rotated -90 degrees about z so the arrow points sideways toward the circle.
		this.arrow.localRotation = Quaternion.Euler(0,0,-90f);
		NGUITools.SetActive(this.arrow.gameObject, true);

		// This tutorial shows no title or description.
		NGUITools.SetActive(this.textPanel.gameObject, false);
	}

	/// <summary>
	/// Opens the task hint, then closes the tutorial.
	/// </summary>
	void Tutorial14Step1Action () {

		ClickSenderEvent cse = new ClickSenderEvent();
		// id_int selects the hint: 3 here, 4 in Tutorial40Step1Action and 2 in
		// Tutorial50Step1Action.
		cse.id_int = 3;
		cse.clicked_game_object = this.gameObject;
		this.game._task_info_cs.ShowHint(cse);
		NGUITools.SetActive(this.gameObject, false);
	}

	/// <summary>
	/// Same layout as StartTutorial14, anchored on the task streak element with a -120 vertical
	/// offset instead of -110.
	/// </summary>
	public IEnumerator StartTutorial40 () {

		this.OnClickAction = "none";
		
		this.tutorialCircle.actionStep = "none";        	
		
		yield return new WaitForSeconds(0.1f);
		
		// Combined offset is (40, -160) scaled, added to the streak's local position.
		Vector3 tutPos = new Vector3(40f, -40f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, -120f, 0f) * AppConfig.Instance.dialogsMulty + this.game._task_info_cs.task_streak.transform.localPosition;
		tutPos.x += -Screen.width * AppConfig.Instance.pixelSize * 0.5f;
		tutPos.y += Screen.height * 0.5f * AppConfig.Instance.pixelSize + 7 * AppConfig.Instance.dialogsMulty;
		tutPos.z = -10;
		this.tutorialCircle.transform.localPosition = tutPos;
		this.tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1.0f) * AppConfig.Instance.dialogsMulty;
		this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1.0f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorialCircle.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "Tutorial40Step1Action";
		this.OnClickAction = "Tutorial7Step1Help";
		
		this.arrow.localPosition = new Vector3(tutPos.x + 100f * AppConfig.Instance.dialogsMulty, tutPos.y, -10);
		this.arrow.localRotation = Quaternion.Euler(0,0,-90f);
		NGUITools.SetActive(this.arrow.gameObject, true);
		
		NGUITools.SetActive(this.textPanel.gameObject, false);
	}
	
	/// <summary>
	/// Opens task hint 4, then closes the tutorial.
	/// </summary>
	void Tutorial40Step1Action () {
		
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 4;
		cse.clicked_game_object = this.gameObject;
		this.game._task_info_cs.ShowHint(cse);
		NGUITools.SetActive(this.gameObject, false);
	}

	/// <summary>
	/// Opens task hint 2, resumes the level timer, then closes the tutorial.
	/// </summary>
	void Tutorial50Step1Action () {
		
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 2;
		cse.clicked_game_object = this.gameObject;
		this.game._task_info_cs.ShowHint(cse);
		// Of the StepActions here, only this one calls Resume on the level timer.
		this.game._level_time_cs.Resume();
		NGUITools.SetActive(this.gameObject, false);
	}

}
