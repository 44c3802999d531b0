/*
 * Opens the dialogs of the map screen. The first time an id is requested, its prefab is
 * instantiated as an NGUI child of this GameObject and cached in createdDialogs under that id.
 * Later requests for the same id only reactivate that copy. After creating or reactivating a
 * dialog, each branch points it back at this controller and then either sends it the Show message
 * or calls its DressMe, and the open sound is played last. All three entry points share one cache,
 * so an id such as "life" maps to a single instance whichever method opens it. Awake must run
 * before any of them, since it builds the cache and registers the controller with
 * AppConfig.Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpsController : PopUpsControllerBase
{
    /// <summary>
    /// Prefab templates assigned in the Inspector. Each one is read only when its dialog is first
    /// created, and it is the instantiated copies, not these prefabs, that get shown.
    /// </summary>
    public GameObject buy_coins;
    public GameObject buy_cash;
    public GameObject buy_life;
    public GameObject pre_level_puzzle_tablet;
    public GameObject pre_level_puzzle;
    public GameObject rate_us_go;
    public GameObject unlock_area;
    public GameObject permanent_booster_panel;
    public GameObject gifts_go;
    public GameObject invite_go;
    public GameObject bonus_daily_go;
    public GameObject language_go;
    public GameObject settings_go;
    public GameObject facebook_login_go;
    public GameObject simple_message_go;
    public GameObject connectionProblemPanel;
    public GameObject selectLanguagePanel;
    public GameObject crossPromoPanel;
    public PreLevelTutorialPanelManager tutorialPanel;
    /// <summary>
    /// Instantiated dialogs keyed by panel id. Entries are only ever added, so an id stays bound to
    /// its first instance for the life of this controller. ShowPanel and ShowAdditionalPanel must
    /// use the same key strings to reach the same copy.
    /// </summary>
    Dictionary<string, GameObject> createdDialogs;

    private void Awake()
    {
        createdDialogs = new Dictionary<string, GameObject>();

        // Makes this the app-wide popups controller. PopUpsControllerGame.Awake writes the same
        // field, so whichever Awake runs last owns it.
        AppConfig.Instance.popupsController = this;
    }

    /// <summary>
    /// Matches panel_id exactly and case-sensitively against each branch. An unmatched id creates
    /// nothing but still reaches the open sound at the end; "waiting", which has no branch, behaves
    /// the same way.
    /// </summary>
    public override void ShowPanel(string panel_id)
    {
        if (panel_id != "waiting")
        {
            DisableAll();
        }

        GameObject createdPanel = null;

        // The tablet and phone puzzles use different keys, so each variant gets its own cached
        // instance and both can exist at once.
        if (panel_id == "pre_level_puzzle_tablet")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                // AddChild instantiates the prefab under this GameObject. Caching the copy right
                // away sends every later call for this id down the reactivate path.
                createdPanel = NGUITools.AddChild(gameObject, pre_level_puzzle_tablet);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }

            // Runs for both new and reactivated instances. The prefab must carry a PreLevelPuzzle,
            // or GetComponent returns null and the assignment below throws.
            PreLevelPuzzle preLevelPuzzle = createdDialogs[panel_id].GetComponent<PreLevelPuzzle>();

            preLevelPuzzle.pop_ups_controller = gameObject;
            preLevelPuzzle.wManager = waiting;

            // The puzzle is filled through DressMe instead of a Show message, and only after both
            // the controller GameObject and the base class's WaitingManager have been set.
            preLevelPuzzle.DressMe();
        }
        else if (panel_id == "pre_level_puzzle")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, pre_level_puzzle);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }
            
            PreLevelPuzzle preLevelPuzzle = createdDialogs[panel_id].GetComponent<PreLevelPuzzle>();

            preLevelPuzzle.pop_ups_controller = gameObject;
            preLevelPuzzle.wManager = waiting;

            preLevelPuzzle.DressMe();
        }
        else if (panel_id == "life")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, buy_life);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }
            
            // The life dialog is wired and shown the same way here, in ShowAdditionalPanel and in
            // the click overload, and all three go through the one "life" cache entry.
            BuyLife life = createdDialogs[panel_id].GetComponent<BuyLife>();
            
            life.pop_ups_controller = gameObject;
            
            // SendMessage calls Show on every component of the dialog that defines it. With
            // Unity's default options, a dialog that has no Show method logs an error.
            createdDialogs[panel_id].SendMessage("Show");
        }
        else if (panel_id == "bonus_daily")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, bonus_daily_go);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }
            
            BonusDaily bonusDaily = createdDialogs[panel_id].GetComponent<BonusDaily>();
        			
            // BonusDaily receives the controller through a field named pop_ups_controller_go
            // rather than pop_ups_controller.
            bonusDaily.pop_ups_controller_go = gameObject;
            
            createdDialogs[panel_id].SendMessage("Show");
        }
        else if (panel_id == "connection_problem")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, connectionProblemPanel);
                // Here the back-reference is set only when the dialog is created. The cached
                // instance keeps it, so reactivation needs no wiring, unlike the branches that
                // reassign it on every call.
                ConnectionProblemPanel cPanel = createdPanel.GetComponent<ConnectionProblemPanel>();
                cPanel.pop_ups_controller = gameObject;
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }
            
            createdDialogs[panel_id].SendMessage("Show");
        }
        else if (panel_id == "settings")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, settings_go);
				createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }
            
			createdDialogs[panel_id].SendMessage("Show");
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
        else if (panel_id == "simple_message")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, simple_message_go);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }
            
            createdDialogs[panel_id].SendMessage("Show");
        }
        else if (panel_id == "rate_us")
        {
            if (!createdDialogs.ContainsKey(panel_id))
			{
				createdPanel = NGUITools.AddChild(gameObject, rate_us_go);
				createdDialogs.Add(panel_id, createdPanel);
			}
			else
			{
				NGUITools.SetActive(createdDialogs[panel_id], true);
			}
			
			createdDialogs[panel_id].SendMessage("Show");
        }
        else if (panel_id == "select_language")
        {
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, selectLanguagePanel);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }

            createdDialogs[panel_id].SendMessage("Show");
        }
        else if (panel_id == "cross_promo")
        {
            // This id is also requested from the game scene: PopUpsControllerGame.GoToPromo looks
            // this controller up by name and asks for it.
            if (!createdDialogs.ContainsKey(panel_id))
            {
                createdPanel = NGUITools.AddChild(gameObject, crossPromoPanel);
                createdDialogs.Add(panel_id, createdPanel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[panel_id], true);
            }

            createdDialogs[panel_id].SendMessage("Show");   
        }
        else if (panel_id == "language")
        {
            if (!createdDialogs.ContainsKey(panel_id))
                createdDialogs.Add(panel_id, NGUITools.AddChild(gameObject, language_go));
            else
                NGUITools.SetActive(createdDialogs[panel_id], true);
        }
        // Each read of Audio_Source advances the base class's burst counter, so the null check
        // plus the PlayOneShot call count as two plays.
        if (Audio_Source)
        {
            Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-open"));
        }
    }

    //show panels which could be shown at the same time
    public void ShowAdditionalPanel(string panel_name)
    {
        // Unlike ShowPanel, nothing is disabled first. Only coins, cash and life are handled, and
        // they share keys with the other overloads, so "life" opened here is the same object that
        // ShowPanel opened.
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
            // The buy dialogs are given this GameObject, not the component, as their controller
            // reference.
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



        // This sound plays even when panel_name matched none of the branches above.
        if (Audio_Source)
        {
            Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-open"));
        }
    }
    
    /// <summary>
    /// Click-driven form of ShowPanel. The event's panel_id picks the dialog, and its id field
    /// carries the extra value that the booster and invite dialogs need.
    /// </summary>
    public override void ShowPanel(ClickSenderEvent c_s_e)
    {
        //disabling all disablable extra panels
        if (c_s_e.panel_id != "waiting" && c_s_e.panel_id != "permanent_booster" && c_s_e.panel_id != "invite")
            DisableAll();
        
        // created_panel is only a temporary. The rest of each branch reads the dictionary entry,
        // which holds the same object on first creation.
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
        else if (c_s_e.panel_id == "permanent_booster")
        {
            if (!createdDialogs.ContainsKey(c_s_e.panel_id))
            {
                created_panel = NGUITools.AddChild(gameObject, permanent_booster_panel);
                createdDialogs.Add(c_s_e.panel_id, created_panel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
            }

            PermanentBoosterPanel pmPanel = createdDialogs[c_s_e.panel_id].GetComponent<PermanentBoosterPanel>();
            pmPanel.pop_ups_controller = gameObject;

            // The booster panel is filled by DressMe with the clicked item's id instead of
            // receiving a Show message.
            pmPanel.DressMe(c_s_e.id);
        }
        else if (c_s_e.panel_id == "gifts")
        {
            if (!createdDialogs.ContainsKey(c_s_e.panel_id))
            {
                created_panel = NGUITools.AddChild(gameObject, gifts_go);
                createdDialogs.Add(c_s_e.panel_id, created_panel);
            }
            else
            {
                NGUITools.SetActive(createdDialogs[c_s_e.panel_id], true);
            }
            
            Gifts gifts = createdDialogs[c_s_e.panel_id].GetComponent<Gifts>();
            
            gifts.pop_ups_controller = gameObject;
            
            createdDialogs[c_s_e.panel_id].SendMessage("Show");
        }
        else if (c_s_e.panel_id == "facebook_login")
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
        else if (c_s_e.panel_id == "invite")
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
            
            // The invite dialog is given the component itself (this), and the same c_s_e.id
            // becomes both forGift and the DressMe argument.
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
    /// Deactivates nothing; it only plays the close sound when an AudioSource is found, so cached
    /// dialogs keep whatever active state they already have.
    /// </summary>
    public override void HidePanel(string panel_id)
    {
        if (Audio_Source)
        {
            Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("panel-close"));
        }
    }

    void DisableAll()
    {
    }
}
