/*
 * Runs the in-game dialogs with the same lazy create-and-cache scheme as the map controller.
 * Prefabs are instantiated as NGUI children on first request, stored in createdDialogs by id, and
 * reactivated on later requests. String ids, click events and game events each have their own
 * ShowPanel overload, and game events also carry the data the end-booster dialog needs. HidePanel
 * deactivates only the waiting overlay and the result dialog, and ActivatedPopUps counts the
 * visible cached dialogs. GoToMap fades the waiting overlay in before loading the map scene. Awake
 * registers this controller with AppConfig.Instance, replacing any earlier one.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PopUpsControllerGame : PopUpsControllerBase
{
    public AudioClip booster_audio;
	public AudioClip match_card_audio;
	public AudioClip undo_audio;
	public AudioClip next_card_audio;
	public AudioClip joker_use_audio;
	public AudioClip dwarf_audio;
	public AudioClip elf_audio;
	public AudioClip goblin_audio;
	public AudioClip wizard_audio;
	public AudioClip goal_card_audio;
	public AudioClip dragon_audio;
	public AudioClip viking_audio;
	
    public GameObject result;
    public GameObject result_mobile;
    public GameObject end_booster;
    public GameObject game_paused;
    public GameObject end_game;
	public GameObject tutorial_go;
	public GameObject game_over_go;
	public GameObject completed_go;
	public GameObject settings_go;
	public GameObject task_panel_go;
	public GameObject wild_cards_go;
	public GameObject invite_go;
	public GameObject buy_coins;
	public GameObject buy_cash;
	public GameObject buy_life;
	public GameObject friendpassed;
	public GameObject facebook_login_go;
	public GameObject connectionProblemPanel;
	public TutorialPanelManager tutorialPanel;

	/// <summary>
	/// Built in Awake from the Inspector fields. In the shown code it is only checked for null, in
	/// ActivatedPopUps.
	/// </summary>
	GameObject[] _pop_ups;
	Dictionary<string, GameObject> createdDialogs;

    private void Awake()
    {
		createdDialogs = new Dictionary<string, GameObject>();
		
		AppConfig.Instance.popupsController = this;

        // Reading waiting.gameObject here makes the waiting field a precondition: if it is
        // unassigned, Awake throws before _pop_ups is set.
        _pop_ups = new[] { result, end_booster, game_paused, end_game, waiting.gameObject, game_over_go, completed_go, tutorial_go, task_panel_go, settings_go, buy_coins, buy_cash, buy_life };
    }
    
    void Start()
    {
    }

	public override void ShowPanel(string panel_id)
	{ 	
		GameObject createdPanel = null;

		// This overload accepts a cache that is still null. The click, game-event and additional
		// overloads read the cache without checking.
		if (createdDialogs == null)
		{
			createdDialogs = new Dictionary<string, GameObject>();
		}

		// Each branch follows one shape: create and cache on first use, otherwise reactivate, then
		// wire the back-reference and show the dialog.
		if (panel_id == "result")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{	
				// The variant is chosen only at creation. Later calls reuse the cached "result"
				// copy even if isTablet would now answer differently.
				if (AppConfig.Instance.isTablet())
				{
					createdPanel = NGUITools.AddChild(gameObject, result);
				}
				else
				{
					createdPanel = NGUITools.AddChild(gameObject, result_mobile);
				}
				
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			// Result takes the controller through pop_ups_controller_go, and the Show message
			// follows once that reference is set.
			Result resultPanel = createdDialogs[panel_id].GetComponent<Result>();
			resultPanel.pop_ups_controller_go = gameObject;
			
			createdDialogs[panel_id].SendMessage("Show");
		}
		else if (panel_id == "tutorial")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				createdPanel = NGUITools.AddChild(gameObject, tutorial_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			Tutorial dialog = createdDialogs[panel_id].GetComponent<Tutorial>();
			dialog.pop_ups_controller_go = gameObject;
			
			createdDialogs[panel_id].SendMessage("Show");
		}
		else if (panel_id == "game_over")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				
				createdPanel = NGUITools.AddChild(gameObject, game_over_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			// game_over and completed both use a GameOver component, and neither receives a Show
			// message from this method.
			GameOver gameOver = createdDialogs[panel_id].GetComponent<GameOver>();
			
			gameOver.pop_ups_controller_go = gameObject;
		}
		else if (panel_id == "completed")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				
				createdPanel = NGUITools.AddChild(gameObject, completed_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			GameOver gameOver = createdDialogs[panel_id].GetComponent<GameOver>();
			
			gameOver.pop_ups_controller_go = gameObject;
		}
		else if (panel_id == "task_panel")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				createdPanel = NGUITools.AddChild(gameObject, task_panel_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			TaskPanel taskPanel = createdDialogs[panel_id].GetComponent<TaskPanel>();
			
			taskPanel.pop_ups_controller_go = gameObject;
			
			createdDialogs[panel_id].SendMessage("Show");
		}
		else if (panel_id == "wild_cards")
		{
			// wild_cards is a scene object, not a prefab. It is switched on directly and never
			// cached, so ActivatedPopUps does not count it and DressMe always runs on the same
			// instance.
			NGUITools.SetActive(wild_cards_go, true);
			WildCardsPanel wc_panel = wild_cards_go.GetComponent<WildCardsPanel>();

			wc_panel.DressMe();
		}
		else if (panel_id == "facebook_login")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				createdPanel = NGUITools.AddChild(gameObject, facebook_login_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			createdDialogs[panel_id].SendMessage("Show");
		}
		
		// This is a new if rather than an else-if, but the ids are distinct, so at most one branch
		// runs for any panel_id.
		if (panel_id == "invite")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				createdPanel = NGUITools.AddChild(gameObject, invite_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			SelectFriendsDialog sfd = createdDialogs[panel_id].GetComponent<SelectFriendsDialog>();
			sfd.pop_ups_controller = this;
			
			// This path has no event id, so the invite dialog is dressed with an empty string and
			// forGift is left as it was.
			sfd.DressMe(string.Empty);
		}
		else if (panel_id == "connection_problem")
		{
			if (!createdDialogs.ContainsKey(panel_id))
			{
				createdPanel = NGUITools.AddChild(gameObject, connectionProblemPanel);
				ConnectionProblemPanel cPanel = createdPanel.GetComponent<ConnectionProblemPanel>();
				// The back-reference is wired only at creation; the cached instance keeps it
				// across reactivations.
				cPanel.pop_ups_controller = gameObject;
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			createdDialogs[panel_id].SendMessage("Show");
		}
		
		// Reached for every id, matched or not, so a "waiting" request plays the open sound
		// without showing anything.
		if (Audio_Source)
		{
			Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-open"));
		}
	}
	
	//show panels which could be shown at the same time
	public void ShowAdditionalPanel(string panel_name)
	{
		// Reads createdDialogs without a null check, so this method depends on Awake having run.
		GameObject createdPanel = null;

		if (panel_name == "coins")
		{
			if (!createdDialogs.ContainsKey(panel_name))
			{
				createdPanel = NGUITools.AddChild(gameObject, buy_coins);
				createdDialogs.Add(panel_name, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_name], true);
			}

			BuyCoins dialog = createdDialogs[panel_name].GetComponent<BuyCoins>();
			dialog.pop_ups_controller = gameObject;

			createdDialogs[panel_name].SendMessage("Show");
		}
		else if (panel_name == "cash")
		{
			if (!createdDialogs.ContainsKey(panel_name))
			{
				createdPanel = NGUITools.AddChild(gameObject, buy_cash);
				createdDialogs.Add(panel_name, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_name], true);
			}

			BuyCash dialog = createdDialogs[panel_name].GetComponent<BuyCash>();

			dialog.pop_ups_controller = gameObject;
			createdDialogs[panel_name].SendMessage("Show");
		}
		else if (panel_name == "life")
		{
			if (!createdDialogs.ContainsKey(panel_name))
			{
				createdPanel = NGUITools.AddChild(gameObject, buy_life);
				createdDialogs.Add(panel_name, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_name], true);
			}
			
			BuyLife l = createdDialogs[panel_name].GetComponent<BuyLife>();
			
			l.pop_ups_controller = gameObject;
			
			createdDialogs[panel_name].SendMessage("Show");
		}
		else if (panel_name == "permanent_booster")
		{
		}
		
		
		
		if (Audio_Source)
		{
			Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-open"));
		}
	}
    
    /// <summary>
    /// No dialogs are closed first here. The coins, cash and life entries share keys with
    /// ShowAdditionalPanel, so both methods reach the same instances.
    /// </summary>
    public override void ShowPanel(ClickSenderEvent c_s_e)
    {
     	GameObject created_panel = null;

		if (c_s_e.panel_id == "coins")
		{
			if (!createdDialogs.ContainsKey(c_s_e.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, buy_coins);
				createdDialogs.Add(c_s_e.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
			}

			BuyCoins dialog = createdDialogs[c_s_e.panel_id].GetComponent<BuyCoins>();
			dialog.pop_ups_controller = gameObject;

			createdDialogs[c_s_e.panel_id].SendMessage("Show");
		}
		else if (c_s_e.panel_id == "cash")
		{
			if (!createdDialogs.ContainsKey(c_s_e.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, buy_cash);
				createdDialogs.Add(c_s_e.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
			}

			BuyCash dialog = createdDialogs[c_s_e.panel_id].GetComponent<BuyCash>();
			
			dialog.pop_ups_controller = gameObject;
			
			createdDialogs[c_s_e.panel_id].SendMessage("Show");
		}
		else if (c_s_e.panel_id == "life")
		{
			if (!createdDialogs.ContainsKey(c_s_e.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, buy_life);
				createdDialogs.Add(c_s_e.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
			}
			
			BuyLife life = createdDialogs[c_s_e.panel_id].GetComponent<BuyLife>();
			
			life.pop_ups_controller = gameObject;
			
			createdDialogs[c_s_e.panel_id].SendMessage("Show");
		}
		else if (c_s_e.panel_id == "friendpassed")
		{
			if (!createdDialogs.ContainsKey(c_s_e.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, friendpassed);
				createdDialogs.Add(c_s_e.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
			}
			
			FriendPassedDialog fp = createdDialogs[c_s_e.panel_id].GetComponent<FriendPassedDialog>();
			
			// FriendPassedDialog is given the component (this), not the GameObject.
			fp.pop_ups_controller = this;
			fp.user1 = PlayerModel.Instance.player;
			// The clicked object must carry a Result component. Its passedFriend becomes user2,
			// while user1 is the local player from PlayerModel.
			Result rs = c_s_e.clicked_game_object.GetComponent<Result>();
			fp.user2 = rs.passedFriend;

			createdDialogs[c_s_e.panel_id].SendMessage("Show");
		}
		
		// Separate if blocks again. Since each id matches at most one of them, only one dialog
		// opens per call.
		if (c_s_e.panel_id == "facebook_login")
		{
			if (!createdDialogs.ContainsKey(c_s_e.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, facebook_login_go);
				createdDialogs.Add(c_s_e.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
			}
			
			FacebookLoginPanel fb = createdDialogs[c_s_e.panel_id].GetComponent<FacebookLoginPanel>();
			
			fb.pop_ups_controller = gameObject;
			
			createdDialogs[c_s_e.panel_id].SendMessage("Show");
		}
		
		if (c_s_e.panel_id == "invite")
		{
			if (!createdDialogs.ContainsKey(c_s_e.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, invite_go);
				createdDialogs.Add(c_s_e.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
			}
			
			SelectFriendsDialog sfd = createdDialogs[c_s_e.panel_id].GetComponent<SelectFriendsDialog>();
			sfd.forGift = c_s_e.id;
			sfd.pop_ups_controller = this;
			
			sfd.DressMe(c_s_e.id);
		}

		if (Audio_Source)
		{
			Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-open"));
		}
	}
	
	/// <summary>
	/// Game events carry type, resume and success values that only the end-booster dialog consumes,
	/// through DressMe. The pause and exit dialogs get a Show message instead.
	/// </summary>
	public override void ShowPanel(GameEventArgs gea)
	{
		GameObject created_panel = null;

		if (gea.panel_id == "end_booster")
		{
			if (!createdDialogs.ContainsKey(gea.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, end_booster);
				createdDialogs.Add(gea.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[gea.panel_id], true);
			}
			
			EndBoosterPopUp ebp_controller = createdDialogs[gea.panel_id].GetComponent<EndBoosterPopUp>();
			ebp_controller.pop_ups_controller_go = gameObject;
			ebp_controller.DressMe(gea.type, gea.resume, gea.game_succes);
		}
		else if (gea.panel_id == "game_paused")
		{
			if (!createdDialogs.ContainsKey(gea.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, game_paused);
				createdDialogs.Add(gea.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[gea.panel_id], true);
			}
			
			PauseGame pg = createdDialogs[gea.panel_id].GetComponent<PauseGame>();
			pg.pop_ups_controller_go = gameObject;

			createdDialogs[gea.panel_id].SendMessage("Show");
		}
		else if (gea.panel_id == "end_game")
		{
			if (!createdDialogs.ContainsKey(gea.panel_id))
			{
				created_panel = NGUITools.AddChild(gameObject, end_game);
				createdDialogs.Add(gea.panel_id, created_panel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[gea.panel_id], true);
			}
			
			ExitGame eg = createdDialogs[gea.panel_id].GetComponent<ExitGame>();
			eg.pop_ups_controller_go = gameObject;
			
			createdDialogs[gea.panel_id].SendMessage("Show");
		}
		
		if (Audio_Source)
		{
			Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-open"));
		}
	}

	/// <summary>
	/// Only the waiting overlay and a cached result dialog are deactivated. Any other id just plays
	/// the close sound, and "waiting" is hidden without a sound.
	/// </summary>
	public override void HidePanel(string panel_id)
	{
		if (panel_id == "waiting")
		{
			NGUITools.SetActive(waiting.gameObject, false);
		}

		if (panel_id == "result" && createdDialogs.ContainsKey(panel_id))
		{
            NGUITools.SetActive(createdDialogs[panel_id], false);
		}

		if (Audio_Source && panel_id != "waiting")
		{
			Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-close"));
		}
	}
	
	/// <summary>
	/// Counts cached dialogs that NGUI reports as active, skipping any whose GameObject is named
	/// "Waiting". Example: result and game_paused active with coins cached but inactive gives 2.
	/// Before Awake has set _pop_ups, it returns 0.
	/// </summary>
	public int ActivatedPopUps()
	{
		int count = 0;

		if (_pop_ups != null)
		{
			if (createdDialogs.Count > 0)
			{
				foreach (KeyValuePair<string, GameObject> item in createdDialogs)
				{
					if (NGUITools.GetActive(item.Value))
					{
						if (item.Value.name != "Waiting")
						{
							count++;
						}
					}
				}
			}
		}

		return count;
	}

	/// <summary>
	/// StartCoroutine needs this component's GameObject to be active, otherwise the map load never
	/// starts.
	/// </summary>
	public void GoToMap() { StartCoroutine(GoToMapDo()); }
	IEnumerator GoToMapDo()
	{
		NGUITools.SetActive(waiting.gameObject, true);
		// The overlay is activated before FadeIn so the fade is visible during the wait that
		// follows.
		waiting.FadeIn();
		
		// WaitForSeconds uses scaled time, so with Time.timeScale at 0 neither this wait nor the
		// scene load after it ever completes.
		yield return new WaitForSeconds(0.2f);
		
		Application.LoadLevel("MapScene");
		
		yield break;
	}

	/// <summary>
	/// Opens the cross-promo dialog of the map-side controller, which is found by the GameObject
	/// name "Pop ups panel". If no object has that name, Find returns null and the GetComponent
	/// call throws.
	/// </summary>
	public void GoToPromo()
	{
		GameObject popup_panel = GameObject.Find("Pop ups panel");
		PopUpsController p_u_c = popup_panel.GetComponent<PopUpsController>();

		p_u_c.ShowPanel("cross_promo");
	}

	IEnumerator GoToPromoDo()
	{
		NGUITools.SetActive(waiting.gameObject, true);
		waiting.FadeIn();
		
		yield return new WaitForSeconds(0.2f);
		
		Application.LoadLevel("Promo");
		
		yield break;
	}
}
