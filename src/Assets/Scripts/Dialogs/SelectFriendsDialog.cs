/*
 * Shows a pop-up list of friends who can get a gift or an invite, lets the player tick some or all
 * of them, and sends to the ticked ids. DressMe starts the slide-in coroutine and sets the labels.
 * After the coroutine's first yield, it builds friendstoShow from PlayerModel and starts
 * ShowFriends, which rebuilds the grid from copies of defFriendBox. While search mode is on,
 * Update reads the touch keyboard each frame and calls UpdateFriendsList to refilter and rebuild.
 * searchClickAllowed is false while a rebuild runs, which holds back both keyboard handling and
 * the search toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SelectFriendsDialog : MonoBehaviour
{
	public PopUpsControllerBase pop_ups_controller;
	public UILabel title;
	public UILabel description;
	public UILabel searchText;
	public UILabel searchTextTitle;
	public GameObject scrollBar;
	public GameObject friendsListArea;
	public UIGrid grid;
	public UICheckbox selectAllCheckbox;
	public UILabel selectAllLabel;
	
	public ClickSender closeButton;
	public ClickSender sendButton;

	public FriendBoxManager defFriendBox;
	/// <summary>
	/// Set once so the grid cell size is multiplied by dialogsMulty only on the first ShowFriends;
	/// without it every reopen would scale the cells again.
	/// </summary>
	private bool gridInited = false;
	/// <summary>
	/// One entry per box currently in the grid; CleanFriendsList replaces it with an empty list, so
	/// after the first build it is never null.
	/// </summary>
	private List<FriendBoxManager> friendsBoxes;

	public GameObject topArrow;
	public GameObject bottomArrow;
	
	/// <summary>
	/// Gift key passed to SendGift and to the cooldown calls. It also picks which friend set is
	/// listed: empty or "invite" lists random_friends, and any other value lists friends.
	/// </summary>
	[HideInInspector]
	public string forGift;
	
	/// <summary>
	/// When true, the next finished ShowFriends ticks select-all and every friend box, then clears
	/// it; ShowIE and CloseMe set it back to true.
	/// </summary>
	[HideInInspector]
	public bool autoselectAll = false;

	private bool searchMode = false;	
	/// <summary>
	/// False while ShowFriends is building the grid; until it turns true, DoAction ignores
	/// StartSearch and Update ignores keyboard input.
	/// </summary>
	private bool searchClickAllowed = false;

	/// <summary>
	/// Text last read from the keyboard, shown in searchText with the blinking cursor postfix
	/// appended.
	/// </summary>
	private string originalSearchText = "";
	private string searchPostfix = string.Empty;
	
	/// <summary>
	/// Update flips searchPostfix between "|" and empty once more than searchPostfixChangeDelta
	/// seconds have passed since this time, so the cursor blinks every 0.5 s.
	/// </summary>
	private float searchLastTimePostfixChange = 0.0f;
	private float searchPostfixChangeDelta = 0.5f;
	
	private TouchScreenKeyboard keyboard = null;
	
	/// <summary>
	/// Cap on boxes built; a longer friendstoShow is shuffled and cut to this size in ShowFriends.
	/// </summary>
	private int maxFriends = 50;	
	/// <summary>
	/// Keys into PlayerModel.facebook_friends for the boxes to build, filled by SetAllFriendsToShow
	/// or by a search in UpdateFriendsList.
	/// </summary>
	private List<string> friendstoShow;
	
	/// <summary>
	/// Set by DressMe; any value other than empty or "invite" switches the labels to gift texts and
	/// hides friends whose gift cooldown check fails.
	/// </summary>
	private string _gift_type;	
	

	public void Start()
	{
		selectAllLabel.text = TextUtil.Instance.GetText("text_selectAll");

		closeButton.MouseClick += CloseMe;
		sendButton.MouseClick += Send;
		
		InitSpecialElements();
	}
	
	private void OnEnable() {}

    private IEnumerator ShowIE()
    {
		// Starts half a screen width to the right in UI units, then after one frame tweens back to
		// the local origin over 0.2 s.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -30);		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0f, 0f, -30));
		settings.Add("islocal", true);
		settings.Add("time", 0.2f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
		
		// Runs after the yield above, so it sees the _gift_type that DressMe assigns after
		// starting this coroutine.
		SetAllFriendsToShow();

		searchText.text = TextUtil.Instance.GetText("text_searchBox");		
		// Reset here so every opening ticks all listed friends once ShowFriends finishes.
		autoselectAll = true;

		// With no friends loaded, the grid is left as it was and ShowFriends is not started.
		if((PlayerModel.Instance.facebook_friends != null) && (PlayerModel.Instance.facebook_friends.Count > 0))
		{
			if (this.friendsBoxes != null && this.friendsBoxes.Count > 0)
			{
				this.CleanFriendsList();	
			}		
	        StartCoroutine(ShowFriends());			
		}
		
		selectAllLabel.MakePixelPerfect();
    }
	
	public void DressMe(string gift_type = "")
    {
		// The coroutine runs only up to its first yield here; its list building happens later,
		// after gift_type is stored below.
		StartCoroutine( ShowIE() );

		this._gift_type = gift_type;		
		// Any value other than empty or "invite" counts as a gift; the default empty value gives
		// the invite texts.
		if(_gift_type != string.Empty && _gift_type != "invite")
		{
			if(title != null)
				title.text = TextUtil.Instance.GetText("label_sendGift");
				
			if(description != null)
				description.text = TextUtil.Instance.GetText("info_sendGift");
			
			if(sendButton != null)
				sendButton.SetLabel(TextUtil.Instance.GetText("btn_sendToAll"), string.Empty);
		}
		else
		{
			if(title != null)
				title.text = TextUtil.Instance.GetText("label_invite");
				
			if(description != null)
			{
				description.text = TextUtil.Instance.GetText("info_invite");
			}
			
			if(sendButton != null)
				sendButton.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"), string.Empty);		
		}
				
		if(searchText != null)
			searchText.text = TextUtil.Instance.GetText("text_searchBox");		
	}
	
	private void Send(ClickSenderEvent cse)
	{
		DoAction("Send");
	}
		
	/// <summary>
	/// "Send" sends to the ticked friends, and "StartSearch" toggles search mode when no rebuild is
	/// running; any other name does nothing.
	/// </summary>
	public void DoAction(string actionType= "")
	{
		if(actionType == "Send")
		{
			if (this.friendsBoxes == null || this.friendsBoxes.Count == 0)
			{
				Debug.LogWarning("[SelectFriendsDialog] [DoAction] this.initedFriends NOT inited or COUNT = 0");	
				return;
			}		
			
			// Boxes without a checkbox are skipped, so only ticked boxes contribute their user_id.
			List<string> selectedIds = new List<string>();		
			foreach(FriendBoxManager man in this.friendsBoxes)
			{
				if(man.checkbox != null && man.checkbox.isChecked)
				{
					selectedIds.Add(man.friendData.user_id);
				}
			}		
			
			if(selectedIds.Count > 0)
			{
				this.SendToFriends(selectedIds);
			}
			else
			{
				Debug.LogWarning("Select at least one friend");	
			}
		}
	
		if(actionType == "StartSearch" && this.searchClickAllowed == true)
		{
			if(this.searchMode == false)
			{
				this.searchMode = true;
				this.EnableSearchMode();	
			}
			else
			{
				this.searchMode = false;
				this.DisableSearchMode();	
			}
			// Each toggle unticks select-all, but the friend boxes keep their own ticks.
			selectAllCheckbox.isChecked = false;
		}		
	}
			
	private void SendToFriends(List<string> ids)
	{
		// The ids go out as one comma-joined string, so "11" and "42" become "11,42". A cooldown
		// is then saved per id for the same gift key before the dialog closes.
		FacebookController.Instance.SendGift(string.Join(",", ids.ToArray() ), this.forGift);

		// Cooldowns
		for(int i = 0; i < ids.Count; i++)
			PlayerModel.Instance.SaveGiftCooldown(ids[i], this.forGift);

		CloseMe(null);	
	} 
    
    private void CloseMe(ClickSenderEvent cse = null)
    {		
		// Plays the click sound only when a controller with an audio source is assigned, then
		// hides the dialog and unpauses the level; autoselectAll is re-armed for the next opening.
		if (pop_ups_controller != null && pop_ups_controller.Audio_Source)
  		{
         	pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
  		} 
		
    	autoselectAll = true;
        NGUITools.SetActive(this.gameObject, false);
        LevelModel.Instance.PauseLevel(false);
    }
    
    /// <summary>
    /// Rebuilds the grid from friendstoShow over several frames, creating boxes in batches of six
    /// with a reposition and one frame wait after each batch. For 20 friends, the waits come after
    /// the 6th, 12th and 18th box, plus one after the loop. The scroll bar panel stays at alpha 0
    /// during the build and then fades in over five frames at 0.2, 0.4, 0.6, 0.8 and 1.0.
    /// </summary>
    private IEnumerator ShowFriends()
    {
		this.searchClickAllowed = false;		
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();		
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();		
		barPanel.alpha = 0;
		
		// The template itself stays inactive; only the instantiated copies are shown.
		NGUITools.SetActive(defFriendBox.gameObject, false);		
		
		if(!gridInited)
		{
			gridInited = true;
			grid.cellWidth *= AppConfig.Instance.dialogsMulty;
			grid.cellHeight *= AppConfig.Instance.dialogsMulty;
		}
		
		// Above maxFriends the list is shuffled and cut; an exception there is logged and the
		// build goes on with the list as it stands.
		if(this.friendstoShow.Count > this.maxFriends)
		{
			try
			{
				this.RandomizeFriendsList();	
			}
			catch(System.Exception e)
			{
				Debug.LogError("[RandomizeFriendsList] Exception " + e.Message);
			}
		}
		
		yield return new WaitForEndOfFrame();		
		
		// Clears boxes left by an earlier build before new ones are added.
		this.CleanFriendsList();						
		this.friendsBoxes = new List<FriendBoxManager>();
		
		int counter = 0;
		for (int i = 0; i < this.friendstoShow.Count; i++)
		{
			GameObject go = GameObject.Instantiate(defFriendBox.gameObject) as GameObject;
			go.transform.parent = grid.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;									

			FriendBoxManager man = go.GetComponent<FriendBoxManager>();
			// Each key comes from this map's own keys, so the lookup finds an entry unless the map
			// changed since the list was built.
			man.friendData = PlayerModel.Instance.facebook_friends[this.friendstoShow[i]];
			man.Init();
			this.friendsBoxes.Add(man);
			
			NGUITools.SetActive(go, true);	
			
			counter ++;
			if (counter >= 6)
			{										
				grid.repositionNow = true;
				bar.scrollValue = 0.001f;
				yield return new WaitForEndOfFrame();		
				
				counter = 0;						
			}							
		}
		
		grid.repositionNow = true;
		bar.scrollValue = 0.001f;
		yield return new WaitForEndOfFrame();
		
		for (int i = 1; i <= 5; i++)
		{
			barPanel.alpha = i / 5.0f;
			yield return new WaitForEndOfFrame();
		}
		
		// Done after the fade so all boxes exist when they are ticked; clearing the flag keeps
		// later search rebuilds from ticking everything again.
		if(autoselectAll)
		{
			selectAllCheckbox.isChecked = true;	
			OnSelectAll();
			autoselectAll = false;
		}
		
		// The scroll arrows show only with 11 or more entries.
		if(friendstoShow.Count < 11)
		{
			NGUITools.SetActive(this.topArrow, false);
			NGUITools.SetActive(this.bottomArrow, false);	
		}
		else
		{
			NGUITools.SetActive(this.topArrow, true);
			NGUITools.SetActive(this.bottomArrow, true);	
		}
		
		this.searchClickAllowed = true;
	}
	
	
	/// <summary>
	/// Empty text inside search mode only empties the grid; outside search mode it restores the
	/// full list and rebuilds. Other text keeps friends whose first name starts with it, ignoring
	/// case: "an" keeps "Anna" but not "Joanna", where IndexOf returns 2.
	/// </summary>
	private void UpdateFriendsList(string searchText)
	{
		if(string.IsNullOrEmpty(searchText))
		{
			if(searchMode == true)
			{
				this.CleanFriendsList();	
			}
			else
			{
				this.SetAllFriendsToShow();
				this.CleanFriendsList();
				StartCoroutine( ShowFriends() );					
			}	
		}
		else
		{
			this.friendstoShow = new List<string>();
			
			// isInvite is true only when forGift names a gift. In that case only ids in
			// PlayerModel.friends survive; otherwise ids in PlayerModel.friends are dropped.
			bool isInvite = true;
			if(string.IsNullOrEmpty(this.forGift) || this.forGift == "invite")
				isInvite = false;			
			
			foreach(KeyValuePair<string, UserVO> pair in PlayerModel.Instance.facebook_friends)
			{
				bool show = false;
				string friendName = pair.Value.FirstName();
				if(friendName != null && friendName.IndexOf(searchText, System.StringComparison.OrdinalIgnoreCase) == 0)
				{
					show = true;	
				}
				
				if(show == true && isInvite == true && 
				   PlayerModel.Instance.friends.ContainsKey(pair.Key) == false)
				{
					show = false;	
					continue;
				}
				
				if(show == true && isInvite == false && 
				   PlayerModel.Instance.friends.ContainsKey(pair.Key) == true)
				{
					show = false;	
					continue;
				}
				
				// For gift dialogs, a friend whose cooldown check fails is dropped even on a name
				// match.
				if(this._gift_type != string.Empty && 
				   this._gift_type != "invite" && 
				   !PlayerModel.Instance.CheckGiftCooldown(pair.Key, forGift))
				{
					show = false;
				}

				if(show)
				{
					this.friendstoShow.Add(pair.Key); 	
				}		
			}
			
			this.CleanFriendsList();
			StartCoroutine( this.ShowFriends() );	
		}
	}

	/// <summary>
	/// Destroys the tracked boxes, then sweeps any FriendBoxManager children still under the grid.
	/// DestroyImmediate removes them at once, so the sweep finds only untracked boxes and the grid
	/// is empty before the next reposition.
	/// </summary>
	private void CleanFriendsList()
	{
		if (this.friendsBoxes != null)
		{
			for (int i = 0; i < this.friendsBoxes.Count; i ++)
			{
				GameObject.DestroyImmediate(this.friendsBoxes[i].gameObject);	
			}
		}
		
		if(grid != null)
		{
			try
			{
				FriendBoxManager[] child = grid.transform.GetComponentsInChildren<FriendBoxManager>();
				
				foreach(FriendBoxManager man in child)
				{
					GameObject.DestroyImmediate(man.gameObject);	
				}	
				
				
			}
			catch(System.Exception e)
			{
				Debug.LogError("[CleanFriendsList] Exeption " + e.Message);	
			}
		}
		this.friendsBoxes = new List<FriendBoxManager>();
	}
	
	//Optional functions

	protected void InitSpecialElements()
	{
		// Stretches the scroll bar background height and every component of the list panel's clip
		// range by dialogsMulty; with a factor of 2, a clip of (0, 0, 400, 300) becomes (0, 0,
		// 800, 600).
		float multyScale = AppConfig.Instance.dialogsMulty;

		// Scroll Bar
		UIScrollBar bar = this.scrollBar.GetComponent<UIScrollBar>();						
		Vector3 barScale = bar.background.transform.localScale;
		barScale.y = barScale.y * multyScale;
		bar.background.transform.localScale = barScale;		
	
		// List				
		UIPanel friendsListPanel = this.friendsListArea.GetComponent<UIPanel>();
		Vector4 clip = friendsListPanel.clipRange;
		clip *= multyScale;
		friendsListPanel.clipRange = clip;
	}
	
	private void OnSelectAll()
	{
		// Resets the send button to its select-all text, then copies the select-all tick onto
		// every friend box.
		sendButton.SetLabel(TextUtil.Instance.GetText(_gift_type != string.Empty && _gift_type != "invite" ? "btn_sendToAll" : "btn_inviteAll"), string.Empty);
		if (this.selectAllCheckbox.isChecked)
		{
			this.SelectAll(true);
			
		}
		else
		{
			this.SelectAll(false);	
		}
	}
	
	private void SelectAll(bool action)
	{
		// Does nothing before any boxes exist.
		if (this.friendsBoxes == null || this.friendsBoxes.Count == 0)
		{
			return;	
		}
		
		for (int i = 0; i < this.friendsBoxes.Count; i ++)
		{
			if (this.friendsBoxes[i].checkbox != null)
			{
				this.friendsBoxes[i].checkbox.isChecked = action;
			}
		}
	}
	
	/// <summary>
	/// Opens the touch keyboard with empty text; Update then watches it every frame.
	/// </summary>
	private void EnableSearchMode()
	{
		this.searchText.text = string.Empty;
		this.originalSearchText = "";
		this.keyboard = TouchScreenKeyboard.Open(string.Empty);	
	}
	
	private void DisableSearchMode()
	{
		// Labels are restored only when searchTextTitle is assigned.
		if (this.searchTextTitle != null)
		{
			sendButton.SetLabel(TextUtil.Instance.GetText(_gift_type != string.Empty && _gift_type != "invite" ? "btn_sendToAll" : "btn_inviteAll"), string.Empty);
			
			if(_gift_type != string.Empty && _gift_type != "invite")
			{
				this.searchTextTitle.text = TextUtil.Instance.GetText("info_sendGift");
				this.description.text = TextUtil.Instance.GetText("info_sendGift");
			}
			else
			{
				this.searchTextTitle.text = TextUtil.Instance.GetText("info_invite");
				this.description.text = TextUtil.Instance.GetText("info_invite");
			}
		}
		
		try
		{
			// Only the reference is dropped, which ends Update's keyboard handling.
			if (this.keyboard != null)
			{
				this.keyboard = null;
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError("DisableSearchMode Exception " + e.Message);	
		}
		
		this.searchMode = false;
	}
	
	/// <summary>
	/// In search mode, blinks the cursor and reacts to the keyboard. Blink example: with the last
	/// change at 9.4 s, the check at 10.0 s passes because 9.9 &lt; 10.0, so the cursor flips and
	/// the timer restarts at 10.0.
	/// </summary>
	private void Update()
	{
		if(this.searchMode)
		{
			if(this.searchLastTimePostfixChange + this.searchPostfixChangeDelta < Time.time)
			{				
				this.searchLastTimePostfixChange = Time.time;
				
				if(string.IsNullOrEmpty(this.searchPostfix))
				{
					this.searchPostfix = "|";
				}
				else
				{
					this.searchPostfix = string.Empty;	
				}
				
				this.searchText.text = this.originalSearchText + this.searchPostfix;
			}
			
			// Input is read only when no rebuild is running; text typed during a build is picked
			// up on a later frame, because originalSearchText still differs from it.
			if(this.keyboard != null && this.searchClickAllowed == true)
			{
				// Обработка ввода
				if (this.keyboard.wasCanceled == true)
				{
					// A cancelled keyboard restores the placeholder, leaves search mode and
					// rebuilds the full list.
					selectAllCheckbox.isChecked = false;
					this.searchText.text = TextUtil.Instance.GetText("text_searchBox");															
					this.searchMode = false;
					this.DisableSearchMode();
					this.UpdateFriendsList(string.Empty);
				}
				else if (this.originalSearchText != this.keyboard.text)
				{
					selectAllCheckbox.isChecked = false;
					// When the keyboard text became empty, the label shows only the cursor and the
					// list is not refiltered.
					this.originalSearchText = string.Empty;
					
					if(this.keyboard != null && string.IsNullOrEmpty(this.keyboard.text) == false)
					{
						this.originalSearchText = this.keyboard.text;	
					}
					
					this.searchText.text = this.originalSearchText + this.searchPostfix;															

					if(!string.IsNullOrEmpty(this.originalSearchText))
					{
						this.UpdateFriendsList(this.originalSearchText);	
					}
				}

				// Завершение ввода нажали на кнопку
				if (this.keyboard != null && this.keyboard.done == true)
				{
					// Pressing done leaves search mode but keeps the filtered list when text was
					// typed; with no text it restores the placeholder and the full list.
					selectAllCheckbox.isChecked = false;
					this.searchText.text = this.originalSearchText;
					this.searchMode = false;
					
					if(string.IsNullOrEmpty(this.originalSearchText))
					{
						this.searchText.text = TextUtil.Instance.GetText("text_searchBox");																	
						selectAllCheckbox.isChecked = false;						
						this.DisableSearchMode();
						this.UpdateFriendsList(string.Empty);
					}
				}
			}
		}				
	}
	
		
	/// <summary>
	/// Builds the default list from facebook_friends. Gift dialogs skip friends on cooldown. Each
	/// remaining key is kept if it is in random_friends when forGift is empty or "invite", or in
	/// friends otherwise.
	/// </summary>
	private void SetAllFriendsToShow()
	{		
		this.friendstoShow = new List<string>();
			
		bool isInvite = true;
		if(string.IsNullOrEmpty(this.forGift) || this.forGift == "invite")
			isInvite = false;
		
		foreach(KeyValuePair<string, UserVO> pair in PlayerModel.Instance.facebook_friends)
		{
			if(this._gift_type != string.Empty && 
			   this._gift_type != "invite" && 
			   !PlayerModel.Instance.CheckGiftCooldown(pair.Key, this.forGift))
			{
				continue;
			}
			
			if(!isInvite)
			{
				if(PlayerModel.Instance.random_friends.ContainsKey(pair.Key))
				{	
					this.friendstoShow.Add(pair.Key); 	
				}
			}
			else
			{
				if(PlayerModel.Instance.friends.ContainsKey(pair.Key))
				{
					this.friendstoShow.Add(pair.Key);
				}
			}
		}		
	}
	
	/// <summary>
	/// Swaps each position with a random index from 0 to Count-1, then cuts the list to maxFriends;
	/// with 80 ids, RemoveRange(50, 30) leaves 50.
	/// </summary>
	private void RandomizeFriendsList()
	{
		int swapIndexBTo;
		string itemAbuffer;
		string itemBbuffer;
		
		for(int i = 0; i < friendstoShow.Count; i++)
		{
			itemAbuffer = friendstoShow[i];
			swapIndexBTo = UnityEngine.Random.Range(0, friendstoShow.Count);
			itemBbuffer = friendstoShow[swapIndexBTo];
			
			friendstoShow[i] = itemBbuffer;
			friendstoShow[swapIndexBTo] = itemAbuffer;
		}
		
		int originalCount = friendstoShow.Count;
		
		if(originalCount >= maxFriends)
			friendstoShow.RemoveRange(maxFriends, originalCount - maxFriends);		
	}
}
