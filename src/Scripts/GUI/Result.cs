/*
 * Builds and animates the end-of-level dialog from the shared LevelModel and PlayerModel
 * singletons. Start wires the buttons and starts Init. Init waits two frames, pops the earned
 * stars, fills score, coins and button labels for a win or a loss, sends level stats, and lays out
 * one TaskResult row per level task, or a single row in blitz mode. ShowIE slides the dialog in
 * from the right and moves the friends list into place. Continue and InviteAll route to other
 * popups through PopUpsControllerGame, and CloseMe either opens the friend-passed popup or returns
 * to the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Result : MonoBehaviour {
	
	public GameObject pop_ups_controller_go;
	
	public UILabel label_go;
	
	public GameObject close_btn;
	public GameObject play_btn;
	public GameObject invite_all_btn;
	
	public UILabel failure_reason;
	public UILabel failure_help;
	
	public UILabel success_coins;
	public UILabel success_score;
	
	public GameObject successCharacter;
	public GameObject failCharacter;
	
	public UIPanel successPanel;
	public UIPanel failPanel;
	
	public UILabel score_value;
	public UILabel coins_value;
	
	public GameObject star_1_go;
	public GameObject star_2_go;
	public GameObject star_3_go;
	
	public UISprite photo;

	public GameObject tasksBlock;
	
	/// <summary>
	/// Switches between tablet and phone layouts: the invite label, task row spacing, blitz row
	/// width and how the friends list animates in.
	/// </summary>
	public bool tablet_mode;
	
	public GameObject friends_list_go;
	
	/// <summary>
	/// Set by CloseMe to the friend the player just overtook, before the friend-passed popup is
	/// requested.
	/// </summary>
	[HideInInspector]
	public UserVO passedFriend;
	
	/// <summary>
	/// Looked up in Start from pop_ups_controller_go. CloseMe and InviteAll call through it, so
	/// Start must have run before any click.
	/// </summary>
	private PopUpsControllerGame _pop_ups_controller;

	// Use this for initialization
	void Start () {
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		
		UILabel current_level_label = label_go.GetComponent<UILabel>();
		current_level_label.text = TextUtil.Instance.GetText("text_level") + " "+ LevelModel.Instance.current_level;
		
		ClickSender cs_close = close_btn.GetComponent<ClickSender>();
		cs_close.MouseClick += new ClickSender.SendClick(CloseMe);
		
		ClickSender cs_buy = play_btn.GetComponent<ClickSender>();
		cs_buy.MouseClick += new ClickSender.SendClick(Continue);
		
		// invite_all_btn is optional; when it is absent, no invite handler is wired.
		if(invite_all_btn != null) {
			ClickSender cs_invite_all = invite_all_btn.GetComponent<ClickSender>();
			if(tablet_mode) {
				cs_invite_all.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"));
			} else {
				cs_invite_all.SetLabel(TextUtil.Instance.GetText("text_invite"));
			}
			
			
			cs_invite_all.MouseClick += new ClickSender.SendClick(InviteAll);
		}
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// star_1_go's scale is captured before the stars are shrunk. It serves as the resting size
		// for all three stars in AnimateStar and AnimateStarStep2.
		_star_scale = star_1_go.transform.localScale;
		NGUITools.SetActive(star_1_go, false);
		NGUITools.SetActive(star_2_go, false);
		NGUITools.SetActive(star_3_go, false);
		
		int statsLevel = LevelModel.Instance.level.number;
		int stars = 0;
		
		// Stars are keyed by level number minus one. With no entry, stars stays 0, no star is
		// shown and 0 goes into the completion stat.
		if(PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1)) {
			
			stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1];
			
				// Each extra star starts 0.4 seconds after the previous one, e.g. 3 stars pop at
				// 0, 0.4 and 0.8 seconds.
				if(stars > 0) {
				NGUITools.SetActive(star_1_go, true);
				AnimateStar(star_1_go, 0f);
			}
			if(stars > 1) {
				NGUITools.SetActive(star_2_go, true);
				AnimateStar(star_2_go, 0.4f);
			}
			if(stars > 2) {
				NGUITools.SetActive(star_3_go, true);
				AnimateStar(star_3_go, 0.8f);
			}
		}
		
		if(LevelModel.Instance.won) {

			if(failPanel != null) {
				failPanel.enabled = false;
			}
			
			// The buyer flag is sent to the stat as 1 or 0.
			int stats_buyer = LevelModel.Instance.isBuyer ? 1 : 0;
			AppModel.Instance.SendStats_level_complete(statsLevel, stars, LevelModel.Instance.score,
			                                           LevelModel.Instance.cardsLeftInDeck, stats_buyer);
			
			if(photo != null) {
				photo.spriteName = "tablet_prelevel_photo";
				photo.enabled = true;
			}
			
			// Inserts one comma before the last three digits, e.g. 12345 gives length 5, end_index
			// 2 and "12,345". Scores of three digits or fewer are shown as they are.
			string temp_string = LevelModel.Instance.score.ToString();
			if(temp_string.Length>3) {
				int end_index = temp_string.Length-3;
				temp_string = temp_string.Substring(0, end_index) + "," + temp_string.Substring(end_index);
			}
			score_value.text = temp_string;		
			
			coins_value.text = LevelModel.Instance.gold_won.ToString();
			
			ClickSender cs_buy = play_btn.GetComponent<ClickSender>();
			
			// Facebook users get a share label and other users a continue label. Continue then
			// either posts the completion to Facebook or sets show_fb_login.
			if(AppModel.Instance.user_type == "fb") {
				cs_buy.SetLabel(TextUtil.Instance.GetText("btn_share"));
			} else {
				cs_buy.SetLabel(TextUtil.Instance.GetText("btn_continue"));
			}

			AppModel.Instance.GetLevelBackgroundIfNeeded(LevelModel.Instance.level.number, 0);
			
		} else {
			
			if(successPanel != null) {
				successPanel.enabled = false;
			}
			AppModel.Instance.SendStats_level_fail(statsLevel, "fail");
			
			if(photo != null) {
				photo.spriteName = "tablet_prelevel_photo_fail";
				photo.enabled = true;
			}
			
			// A lost level always shows 0 coins and the finish label.
			coins_value.text = "0";
			
			string temp_string = LevelModel.Instance.score.ToString();
			if(temp_string.Length>3) {
				int end_index = temp_string.Length-3;
				temp_string = temp_string.Substring(0, end_index) + "," + temp_string.Substring(end_index);
			}
			
			score_value.text = temp_string;	
			
			ClickSender cs_buy = play_btn.GetComponent<ClickSender>();
			cs_buy.SetLabel(TextUtil.Instance.GetText("btn_finish"));
		}
		
		// lost_reasons and task_icons are both indexed by the task type id stored in level.tasks,
		// the same id that builds the "task_"+id text key.
		string[] lost_reasons = new string[9];
		lost_reasons[0] = "no_goal";
		lost_reasons[1] = "no_card_deck";
		lost_reasons[2] = "no_time";
		lost_reasons[3] = "no_card_left";
		lost_reasons[4] = "no_streak";
		lost_reasons[5] = "no_joker";
		lost_reasons[6] = "no_points";
		lost_reasons[7] = "no_card_table";
		lost_reasons[8] = "no_star";
		
		List<string> task_icons = new List<string>(new string[] {"task_goal", "task_deck", "task_time", "task_table", "streak_icon", "nojoker_icon"});
		
		// Ensures only the first failed task is reported through SendStats_post_level_fail.
		bool failTaskSent = false;

		if(LevelModel.Instance.level != null && LevelModel.Instance.level.tasks != null) {
			
			for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
				
				// A task without a matching value is reported as an error, and its row is left
				// untouched.
				if(LevelModel.Instance.level.tasks_values == null || LevelModel.Instance.level.tasks_values.Count <= i) {
					AppModel.Instance.SendStats_error ("game", "LevelModel.Instance.level.tasks_values less than " + i);
					continue;
				}
				
				string[] label_params = new string[]{LevelModel.Instance.level.tasks_values[i].ToString()};
				
				// A missing result only logs a warning here; below it counts as a failed task.
				if(LevelModel.Instance.tasks_results.ContainsKey (LevelModel.Instance.level.tasks [i])) {
				} else {
					Debug.LogWarning("not exists");
				}

				tasks[i].TaskIcon(task_icons[LevelModel.Instance.level.tasks[i]]);
				
				if(LevelModel.Instance.tasks_results.ContainsKey (LevelModel.Instance.level.tasks[i]) && LevelModel.Instance.tasks_results[LevelModel.Instance.level.tasks[i]]) {
					tasks[i].Succes(TextUtil.Instance.GetText("task_"+LevelModel.Instance.level.tasks[i], label_params));
				} else {
					
					tasks[i].Fail(TextUtil.Instance.GetText("task_"+LevelModel.Instance.level.tasks[i], label_params));
					if(!failTaskSent) {
						failTaskSent = true;
						AppModel.Instance.SendStats_post_level_fail(lost_reasons[LevelModel.Instance.level.tasks[i]], LevelModel.Instance.current_level);
					}
				}
			
				Vector3 pos = tasks[i].transform.localPosition;
				if(tablet_mode) {
					// Rows are centred on zero: with 3 tasks on tablet, rows 0, 1 and 2 sit at y
					// 50, 0 and -50 (phone spacing is 52). The result is then scaled by
					// dialogsMulty.
					pos.y = 25*(LevelModel.Instance.level.tasks.Count-1) - 50*i;
				} else {
					pos.y = 26*(LevelModel.Instance.level.tasks.Count-1) - 52*i;
				}
				pos.y *= AppConfig.Instance.dialogsMulty;
				
				tasks[i].transform.localPosition = pos;
			}
		}
		
		// Blitz mode reuses only the first row to show the score and the rounded seconds left;
		// every other row is hidden.
		if(LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "blitz") {
			
			int i = 0;
			string[] label_params = new string[]{LevelModel.Instance.score.ToString(), Mathf.RoundToInt(LevelModel.Instance.totalLevelTimeLeft).ToString()};
			
			if(tablet_mode) {
				// On tablet, the row's text width is set to 260 units scaled by dialogsMulty.
				tasks[i].description.lineWidth = Mathf.RoundToInt(260f*AppConfig.Instance.dialogsMulty);
				tasks[i].description.MakePixelPerfect();
			}
			
			if(LevelModel.Instance.won) {
				tasks[i].Succes(TextUtil.Instance.GetText("task_blitz", label_params));
			} else {
				tasks[i].Fail(TextUtil.Instance.GetText("task_blitz", label_params));
			}
			
			Vector3 pos = tasks[i].transform.localPosition;
			// With i at 0 this is 20 times the task count minus 20, e.g. 2 tasks give y 20. It is
			// then scaled by dialogsMulty, and by a further 1.3 on phone.
			pos.y = -20-40*i + 20*LevelModel.Instance.level.tasks.Count;
			pos.y *= AppConfig.Instance.dialogsMulty;
			
			if(!tablet_mode) {
				pos.y *= 1.3f;
			}
			
			tasks[i].transform.localPosition = pos;
			
			for(i = i+1; i < tasks.Length; i++) {
				NGUITools.SetActive(tasks[i].gameObject, false);
			}
		} else {
			// Rows beyond the level's task count are hidden.
			for(int i = LevelModel.Instance.level.tasks.Count; i < tasks.Length; i++) {
				NGUITools.SetActive(tasks[i].gameObject, false);
			}
		}
		
		// The task block's panel is enabled only after every row has been filled and positioned.
		UIPanel panel = tasksBlock.GetComponent<UIPanel>();
		panel.enabled = true;
	}
	
	void Show() {
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE() {
		
		// The friends list panel is disabled while the list is moved into its starting place.
		UIPanel fr_panel = friends_list_go.GetComponent<UIPanel>();
		fr_panel.enabled = false;
		
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -20f);
		Vector3 fr_pos = Vector3.one;
		
		// On phone, the list is placed one screen height below, then 1.1 screen heights below a
		// frame later. After the dialog starts moving, it slides up to half a screen height below
		// with a 0.5 second delay.
		if(!tablet_mode) {
			fr_pos = friends_list_go.transform.localPosition;
			fr_pos.y = - Screen.height * AppConfig.Instance.pixelSize;
			
			friends_list_go.transform.localPosition = fr_pos;
			
			fr_panel.enabled = true;
		}
		
		yield return new WaitForEndOfFrame();
		
		if(!tablet_mode) {
			fr_pos.y = - Screen.height * 1.1f * AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -20f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);	
		settings.Add("easetype", iTween.EaseType.linear);	
		iTween.MoveTo(gameObject, settings);
		
		// On tablet, the list is offset sideways by 50 units times dialogsMulty. It slides back to
		// where it was starting 0.3 seconds later, as the dialog's own 0.3 second slide ends.
		if(tablet_mode) {
			fr_pos = friends_list_go.transform.localPosition;
			friends_list_go.transform.localPosition = new Vector3(50*AppConfig.Instance.dialogsMulty, fr_pos.y, fr_pos.z);
			
			fr_panel.enabled = true;
		
			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal", true);
			settings.Add("time", 0.3f);	
			settings.Add("easetype", iTween.EaseType.easeOutCirc);
			settings.Add("delay", 0.3f);
			iTween.MoveTo(friends_list_go, settings);
		} else {
			
			fr_pos.y = -Screen.height * 0.5f * AppConfig.Instance.pixelSize;
			
			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal", true);
			settings.Add("time", 0.3f);	
			settings.Add("easetype", iTween.EaseType.linear);	
			settings.Add("delay", 0.5f);
			iTween.MoveTo(friends_list_go, settings);
		}
	}
	
	/// <summary>
	/// Shrinks the star to 1% of the reference scale, then tweens it to 140% over 0.4 seconds after
	/// the given delay; AnimateStarStep2 finishes the pop.
	/// </summary>
	void AnimateStar(GameObject star_go, float delay) {
		Vector3 temp_scale = _star_scale*0.01f;
		star_go.transform.localScale = temp_scale;
		
		temp_scale = _star_scale*1.4f;
		
		TweenScale anim = TweenScale.Begin(star_go, 0.4f, temp_scale);
		anim.onFinished += AnimateStarStep2;
		anim.delay = delay;
	}
	
	/// <summary>
	/// Unsubscribes from the finished tween, then settles the same star back to the reference scale
	/// over 0.2 seconds.
	/// </summary>
	void AnimateStarStep2(UITweener ui_tween) {
		
		if(ui_tween != null) {
			ui_tween.onFinished -= AnimateStarStep2;

			TweenScale anim = TweenScale.Begin(ui_tween.gameObject, 0.2f, _star_scale);
			anim.delay = 0f;
		}
	}
	
	private Vector3 _star_scale;
	
	/// <summary>
	/// A win clears try_again and a loss sets it. The dialog then closes the same way as with the
	/// close button.
	/// </summary>
	void Continue(ClickSenderEvent cse) {
		if(LevelModel.Instance.won) {

			AppModel.Instance.try_again = false;
			
			if(AppModel.Instance.user_type == "fb") {
				int stars = 0;
				// Uses the same level-number-minus-one key as Init, sending 0 stars when there is
				// no entry.
				if(PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1)) {
					stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1];
				}
				FacebookController.Instance.DoCompleteLevelCall(LevelModel.Instance.level.number, LevelModel.Instance.score, stars);
			} else {
				AppModel.Instance.show_fb_login = true;
			}
			
		} else {
			AppModel.Instance.try_again = true;
		}
		
		CloseMe(null);
	}
	
	/// <summary>
	/// Guests are sent to the Facebook login popup and other users to the invite popup, reusing the
	/// click event with new ids.
	/// </summary>
	void InviteAll(ClickSenderEvent cse) {

		if(AppModel.Instance.user_type == "guest") {
			cse.panel_id = "facebook_login";
		} else {
			cse.panel_id = "invite";
			cse.id = "invite";
		}
		
		_pop_ups_controller.ShowPanel(cse);
	}
	
	public TaskResult[] tasks;
	
	void CloseMe(ClickSenderEvent cse) {

		// The click sound plays only if the controller has an audio source.
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		bool hasNewLevel = LevelModel.Instance.has_advanced_level;
		int maxLevel = PlayerModel.Instance.player.max_level;

		if(PlayerModel.Instance.friends != null) {
			foreach(KeyValuePair<string, UserVO> temp_vo in PlayerModel.Instance.friends) {
				
				// Only when the player has just advanced does this fire, for the first friend
				// whose max_level is exactly one below the player's, e.g. player max 12 and friend
				// max 11. That friend gets the friend-passed popup, the dialog hides, and the map
				// is not opened.
				if(hasNewLevel && maxLevel == temp_vo.Value.max_level + 1) {
					ClickSenderEvent temp_cse = new ClickSenderEvent();
					
					temp_cse.panel_id = "friendpassed";
					temp_cse.clicked_game_object = gameObject;
					
					passedFriend = temp_vo.Value;
					
					_pop_ups_controller.ShowPanel(temp_cse);
					
					NGUITools.SetActive(gameObject, false);
					
					return;
				}
			}
		}
		
		NGUITools.SetActive(gameObject, false);
		
		// The levels_tries counter is read here. When it is a positive multiple of
		// PROMO_LEVELS_DELTA (e.g. 10 with a delta of 5), it is reset to 0 and a promo is flagged
		// before going to the map.
		int levelTries = 0;
		if(PlayerPrefs.HasKey("levels_tries")) {
			levelTries = PlayerPrefs.GetInt("levels_tries");
		}
		
		if(levelTries > 0 && levelTries % AppConfig.Instance.PROMO_LEVELS_DELTA == 0) {
			PlayerPrefs.SetInt("levels_tries", 0);
			
			AppModel.Instance.show_promo = true;
		}
		
		_pop_ups_controller.GoToMap();
		
	}
	
	/// <summary>
	/// Forwards to the popup controller's GoToMap without the friend and promo checks done in
	/// CloseMe.
	/// </summary>
	void GoToMap() {
		_pop_ups_controller.GoToMap();
	}
}
