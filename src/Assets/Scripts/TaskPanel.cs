/*
 * Shows the task briefing before a non-blitz level. Start builds one row per level task, made of a
 * text label, the icon picked by the task id and a row background, stacks the rows 70 units apart
 * around y 0, then grows the panel background and shifts the play button and characters by half
 * the extra height. Pressing play plays a click, hides the dialog and tweens each task icon to a
 * half-size column in the top-left corner. Half a second later TweenFinished updates the on-screen
 * task info, hides the panel and resumes the level. ShowIE slides the panel down from the top.
 */
using UnityEngine;
using System.Collections;

public class TaskPanel : MonoBehaviour {

	public GameObject pop_ups_controller_go;
	public GameObject info_1_go;
	public GameObject info_2_go;
	public GameObject info_3_go;
	public GameObject info_4_go;
	public GameObject t_goal_go;
	public GameObject t_deck_go;
	public GameObject t_time_go;
	public GameObject t_table_go;
	public GameObject t_streak_go;
    public GameObject t_no_joker_go;
	public GameObject play_btn_go;
    public GameObject task_bg_go;
    public GameObject bg_1_go;
    public GameObject character_go;
    public GameObject character2_go;
    public UISprite bg_full;

    public GameObject task_1_bg_go;
    public GameObject task_2_bg_go;
    public GameObject task_3_bg_go;
    public GameObject task_4_bg_go;

    private int[] _bg_heights;
	private GameObject[] _infos;
	private GameObject[] _icons;
    private GameObject[] _task_bgs;

    private PopUpsControllerGame _pop_ups_controller;
	
	private void Start(){
		// Blitz levels return before any setup, so the arrays and controller stay unset and the
		// play button gets no handler.
		if(LevelModel.Instance.level.mode == "blitz"){
			return;
		}
		
        // start is the background height for one task; each further task adds step.
        int start = 310;
        int step = 70;

		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();

        // Heights 310, 380, 450 and 520; indexing by tasks.Count - 1 allows one to four tasks.
        _bg_heights = new int[] { start, start + step, start + 2 * step, start + 3 * step };

		_infos = new GameObject[] {info_1_go, info_2_go, info_3_go, info_4_go};
		// Task ids index this array directly: 0 goal, 1 deck, 2 time, 3 table, 4 streak, 5 no
		// joker.
		_icons = new GameObject[] {t_goal_go, t_deck_go, t_time_go, t_table_go, t_streak_go, t_no_joker_go};
        _task_bgs = new GameObject[] { task_1_bg_go, task_2_bg_go, task_3_bg_go, task_4_bg_go };

        Vector3 bg_scale = task_bg_go.transform.localScale;
        bg_scale.y = _bg_heights[LevelModel.Instance.level.tasks.Count - 1];
        task_bg_go.transform.localScale = bg_scale;

        float offset = (bg_scale.y - _bg_heights[0]) * 0.5f;

        Vector3 play_pos = play_btn_go.transform.localPosition;
        // Half of the extra height: with 3 tasks the button moves 70 units down.
        play_pos.y -= (LevelModel.Instance.level.tasks.Count - 1) * step * 0.5f;
        play_btn_go.transform.localPosition = play_pos;
        
        
        ClickSender play_sender = play_btn_go.GetComponent<ClickSender>();
        play_sender.SetLabel(TextUtil.Instance.GetText("btn_play", new string[]{}), "");
        
		play_sender.MouseClick += CloseMe;	
		
		int i;
		for (i = 0; i < LevelModel.Instance.level.tasks.Count; i++){
			
			NGUITools.SetActive(_infos[i],true);
			
			string[] task_value_text = new string[]{"" + LevelModel.Instance.level.tasks_values[i]};
			UILabel info_label = _infos[i].GetComponent<UILabel>();
			info_label.text = TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], task_value_text);
			
			Vector3 pos = _infos[i].transform.localPosition;
			// Rows are centred on 0: with 3 tasks, 105 - i*70 - 35 gives 70, 0 and -70.
			pos.y = (LevelModel.Instance.level.tasks.Count * 0.5f) * step - i * step - step * 0.5f;
			_infos[i].transform.localPosition = pos;
			
			
			GameObject temp = _icons[LevelModel.Instance.level.tasks[i]];
			NGUITools.SetActive(temp,true);
			
			pos = temp.transform.localPosition;
			pos.y = (LevelModel.Instance.level.tasks.Count * 0.5f) * step - i * step - step * 0.5f;
			temp.transform.localPosition = pos;
			
			// The icon also shows the same task value as the row text.
			temp.GetComponent<TaskIcon>().LabelValue(task_value_text[0]);


            NGUITools.SetActive(_task_bgs[i], true);
            pos = _task_bgs[i].transform.localPosition;
            // Each row background sits at its label's height.
            pos.y = _infos[i].transform.localPosition.y;
            _task_bgs[i].transform.localPosition = pos;
		}


        // Characters move up by the same half-growth that moved the play button down; a single
        // task needs no shift.
        if (character_go != null && LevelModel.Instance.level.tasks.Count > 1)
        {
            Vector3 character_pos = character_go.transform.localPosition;
            character_pos.y += (LevelModel.Instance.level.tasks.Count - 1) * step * 0.5f;
            character_go.transform.localPosition = character_pos;
        }
        
        if (character2_go != null && LevelModel.Instance.level.tasks.Count > 1)
        {
            Vector3 character_pos = character2_go.transform.localPosition;
            character_pos.y += (LevelModel.Instance.level.tasks.Count - 1) * step * 0.5f;
            character2_go.transform.localPosition = character_pos;
        }
		
		// PanelPositionInit is enabled one frame after this layout, and the full background is
		// stretched a frame later still.
		StartCoroutine(InitPanelPosition());
        
		
	}
	
	private void Show(){
		StartCoroutine(ShowIE());
	}	
		
	IEnumerator ShowIE (){		
		// Starts half a screen above centre and moves to the centre at z -15 over 0.3 seconds.
		transform.localPosition = new Vector3(0.0f, Screen.height * 0.5f * AppConfig.Instance.pixelSize, -10.0f);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
  		settings.Add("position", new Vector3(0.0f, 0.0f, -15.0f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
		
		AppConfig.Instance.ShowTimeLog();
	}
	
	IEnumerator InitPanelPosition(){
		
		yield return new WaitForEndOfFrame();
		
		PanelPositionInit pi = gameObject.GetComponent<PanelPositionInit>();
		pi.enabled = true;
		
		yield return new WaitForEndOfFrame();
		
		// The backdrop is scaled well past the screen size (1.5 times the width, 2.5 times the
		// height).
		bg_full.transform.localScale = new Vector3(Screen.width * 1.5f, Screen.height * 2.5f, 1.0f);
		
	}
	
	private void CloseMe(ClickSenderEvent cse = null){
		
        // The click plays only when the controller has an audio source.
        if (_pop_ups_controller.Audio_Source) { _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click")); }


       
        
        for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++){
            NGUITools.SetActive(_infos[i], false);
            NGUITools.SetActive(_task_bgs[i], false);

            GameObject temp = _icons[LevelModel.Instance.level.tasks[i]];

            Vector3 tmp_pos = temp.transform.localPosition;
            // The icon target is 30 scaled units right of the left edge, floored, and the column
            // starts 120 scaled units below the top edge, 95 apart: row 1 lands 215 scaled units
            // down.
            float x = (-Screen.width / 2) * AppConfig.Instance.pixelSize + 30.0f * AppConfig.Instance.dialogsMulty;
            tmp_pos.x = Mathf.FloorToInt(x);
            tmp_pos.y = (Screen.height / 2) * AppConfig.Instance.pixelSize - i * 95 * AppConfig.Instance.dialogsMulty - 120.0f * AppConfig.Instance.dialogsMulty;

            Vector3 tmp_scale = temp.transform.localScale;
            // Icons shrink to half size while they move.
            tmp_scale.x = tmp_scale.x / 2.0f;
            tmp_scale.y = tmp_scale.y / 2.0f;

            TweenPosition pos_tw = TweenPosition.Begin(temp, 0.5f, tmp_pos);
            TweenScale scale_tw = TweenScale.Begin(temp, 0.5f, tmp_scale);


        }
		
		NGUITools.SetActive(play_btn_go, false);
        NGUITools.SetActive(task_bg_go, false);
        NGUITools.SetActive(bg_1_go, false);
        
        NGUITools.SetActive(character_go, false);
        NGUITools.SetActive(character2_go, false);
		NGUITools.SetActive(bg_full.gameObject, false);
		
		
		// The delay equals the 0.5 second icon tweens, so the panel hides after they land.
		Invoke("TweenFinished", 0.5f);
	}
	
	private void TweenFinished(){
        // Looks up the object named "Task_info", sets its first description to the active goal
        // card count, then hides this panel and unpauses the level.
        GameObject task_info = GameObject.Find("Task_info");
        TaskInfo script = task_info.GetComponent<TaskInfo>();
        
        
        script.UpdateDescription(0, LevelModel.Instance.active_goal_cards.ToString());
        
        NGUITools.SetActive(gameObject, false);
		LevelModel.Instance.PauseLevel(false);
	}
}
