/*
 * Shows a one-per-level offer where a random friend gives extra cards. Start only proceeds when
 * the level's has_friend_helped flag is clear and the player has random friends; otherwise it
 * destroys itself. The first accept click adds the cards through the deck. A second click invites
 * the friend and closes the panel. The panel also closes on its own after 30 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FerryFriendHelper : MonoBehaviour {

	public UILabel quantity;
	public GameObject accept_btn_go;

	public UITexture avatar;
	public UILabel friendName;

	public GameObject gift;
	public GameObject flash;

	[HideInInspector]
	public Deck deck;

	private string _imageURL;
	private UserVO _friend;

	/// <summary>
	/// The first click grants the cards, and any later click sends back an invite.
	/// </summary>
	private bool _cards_get = false;
	private int _cards_qty;

	/// <summary>
	/// Base avatar edge in local units, multiplied by dialogsMulty. For example, 48 × 1.5 gives 72.
	/// </summary>
	private float avatarSize = 48f;

	// Use this for initialization
	private void Start () {
		_cards_qty = 2;

		ClickSender accept_btn_cs = accept_btn_go.GetComponent<ClickSender>();
		accept_btn_cs.SetLabel(TextUtil.Instance.GetText("btn_suggested_receive"));
		accept_btn_cs.MouseClick += OnGetCard;

		quantity.text = "+" + _cards_qty.ToString();

		if (!LevelModel.Instance.has_friend_helped && 
		    PlayerModel.Instance.random_friends.Count > 0) {

			// Set at once so later helpers in the same level take the else branch and destroy
			// themselves.
			LevelModel.Instance.has_friend_helped = true;

			transform.localPosition = new Vector3(-380f * AppConfig.Instance.dialogsMulty, -290f * AppConfig.Instance.dialogsMulty, -20f);

			Vector3 pos = gameObject.transform.localPosition;
			pos.y = 160f * AppConfig.Instance.dialogsMulty;
			// Slides up from y -290·multy to 160·multy over one second.
			TweenPosition tp = TweenPosition.Begin(gameObject, 1f, pos);

			// Skips the player's own entry. Each eligible friend replaces the previous choice, and
			// Random.Range(0, 100) > 70 hits 71..99, so the loop stops there 29% of the time.
			// Otherwise the last eligible friend wins, and if none is eligible _friend stays null.
			foreach(KeyValuePair<string, UserVO> item in PlayerModel.Instance.random_friends) {
				if(item.Value.user_id != PlayerModel.Instance.player.user_id) {
					_friend = item.Value;
					if(Random.Range(0, 100) > 70)
						break;
				}
			}

			ShowUser();

			// Auto-close after 30 seconds; the second click cancels this through CancelInvoke.
			Invoke("TimeOut", 30f);

			StartCoroutine(ReinitAvatar());
		}
		else {
			// Unsubscribes before destroying so the button no longer points at this helper.
			accept_btn_cs = accept_btn_go.GetComponent<ClickSender>();
			accept_btn_cs.MouseClick -= OnGetCard;

			Destroy(gameObject);
			Destroy(this);
		}
	}

	/// <summary>
	/// Reapplies the avatar scale after the frame ends, once layout has run.
	/// </summary>
	private IEnumerator ReinitAvatar() {
		yield return new WaitForEndOfFrame();
		avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 1f) * AppConfig.Instance.dialogsMulty;
	}

	private void TimeOut() {
		ClickSender accept_btn_cs = accept_btn_go.GetComponent<ClickSender>();
		accept_btn_cs.MouseClick -= OnGetCard;

		Destroy(gameObject);
		Destroy(this);
	}

	private void OnGetCard(ClickSenderEvent cse) {

		if(!_cards_get) {
			_cards_get = true;

			ClickSender accept_btn_cs = accept_btn_go.GetComponent<ClickSender>();
			accept_btn_cs.SetLabel(TextUtil.Instance.GetText("btn_suggested_send_back"));

			Destroy(gift);

			// Sets the first incidental-booster strength to _cards_qty (2). The deck must have
			// been assigned before this click.
			LevelModel.Instance.level.i_b_strength[0] = _cards_qty;

			// Cards fly from a point offset (60, -35) from the panel, scaled by dialogsMulty.
			deck.IBAddRemoveCards(gameObject.transform.localPosition + new Vector3(60f, -35f, 0f) * AppConfig.Instance.dialogsMulty, true);
		}
		else {
			if(_friend != null)
				FacebookController.Instance.InviteGivenFriend(_friend.user_id);
			// Cancels the pending 30-second TimeOut before closing the panel now.
			CancelInvoke();
			TimeOut();
		}

	}

	/// <summary>
	/// With no friend chosen, _imageURL stays unset, so LoadImage loads nothing and the avatar
	/// keeps its current texture.
	/// </summary>
	public void ShowUser() {
		if(_friend != null) {
			_imageURL = _friend.photo_Path;
			if(friendName != null)
				friendName.text = _friend.FirstName();
		}

		avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 1f) * AppConfig.Instance.dialogsMulty;
		StartCoroutine(LoadImage());
	}

	private IEnumerator LoadImage() {
		if (!string.IsNullOrEmpty(_imageURL)) {
			WWW loadingImage = null;
			try {
				loadingImage = new WWW(_imageURL);
			} catch (System.Exception e) {
				throw e;
			}
			if (loadingImage != null) {
				yield return loadingImage;
				if (loadingImage.error == null) {
					TextureLoadManager textureLoadManager = TextureLoadManager.FindTextureLoadManager();
					TextureLoadManager.TextureUnwrapper textureUnwrapper = textureLoadManager.CreateTextureUnwrapper(loadingImage);
					yield return StartCoroutine(textureUnwrapper.WaitForUnwrapCompletion());
					// Accepts the downloaded texture only if it is wider and taller than 10
					// pixels; otherwise the avatar keeps its current texture.
					if(textureUnwrapper.Texture.width > 10 && textureUnwrapper.Texture.height > 10) {
						avatar.material.mainTexture = textureUnwrapper.Texture;
						avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 1f) * AppConfig.Instance.dialogsMulty;
					}
				}
				loadingImage.Dispose();
				loadingImage = null;
			}
		}
		yield return 0;
	}

	private void Update() {

	}
}
