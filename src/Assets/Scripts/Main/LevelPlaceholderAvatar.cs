/*
 * Shows a friend's avatar beside a level placeholder. For anyone but the local player it also
 * shows a gift button that sends a life. Init sets a default texture and requests the friend
 * texture through a callback. Two frames later, ReturnAvatar sizes the photo, places it left,
 * right or below the placeholder, and decides on the gift. Gift and collider switch together: both
 * are on only when life gifts are allowed and the cooldown check passes, re-checked on each
 * PlayerModel update for this user.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelPlaceholderAvatar : MonoBehaviour
{
	public UITexture avatarPhoto;
	public UISprite avatarHolder;
	public UISprite gift;
	public BoxCollider collider;
	public Texture friendTexture;
	
	[HideInInspector]public LevelPlaceholder levelPlaceholder;
	
	/// <summary>
	/// Base photo size before dialogsMulty; the collider uses 1.5 times it, 69 at a multiplier of
	/// 1.
	/// </summary>
	private int avatarSize = 46;
	/// <summary>
	/// Offset of the avatar from the placeholder centre, before dialogsMulty.
	/// </summary>
	private int avatarDistance = 60;
	
	private string _photo_path;
	
	private UserVO _user;

	private Vector3 avatarVSize;

	private EventHandlerFriend avatarCallback;
	
	void Start()
	{
		// Paired with the removal in OnDestroy so PlayerModel keeps no handler for a destroyed
		// avatar.
		PlayerModel.Instance.FriendDataUpdate += FriendDataUpdate;
	}
	
	void OnDestroy()
	{
		PlayerModel.Instance.FriendDataUpdate -= FriendDataUpdate;
	}
	
	public void Init(string photo_path, UserVO user)
	{		
		if (user == null) return;
		
		_photo_path = photo_path;
		_user = user;
		// An inactive object keeps the user and path but skips the visual setup, since Unity
		// cannot start a coroutine on it.
		if (!this.gameObject.activeInHierarchy) return;
		
		avatarPhoto.material = null;
		avatarPhoto.mainTexture = friendTexture;
		avatarPhoto.shader = Shader.Find("Unlit/Transparent Colored");

		// The delegate is created once and reused so the same instance can be passed to
		// RemoveListener later.
		if (avatarCallback == null)
			avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
		_user.GetFriendsTexture(avatarCallback);
		
		_user.Refresh();

		collider.size = new Vector3(avatarSize * 1.5f * AppConfig.Instance.dialogsMulty, avatarSize * 1.5f * AppConfig.Instance.dialogsMulty, 1f);
		collider.center = new Vector3(0f, 0f, -5f);
		// Stays off until ReturnAvatar decides whether the gift can be sent.
		collider.enabled = false;
		
		if (_user != null && PlayerModel.Instance.player != null && _user.user_id != PlayerModel.Instance.player.user_id)
		{
			gift.MakePixelPerfect();
			// Places the gift at the lower left, e.g. (-23, -18.4) at a multiplier of 1, hidden
			// until ReturnAvatar runs.
			gift.transform.localPosition = new Vector3(-avatarSize * 0.5f * AppConfig.Instance.dialogsMulty, -avatarSize * 0.4f * AppConfig.Instance.dialogsMulty, -2f);
			gift.transform.localScale *= 1.5f;
			NGUITools.SetActive(gift.gameObject, false);
		}
		StartCoroutine(ReturnAvatar());
	}
	
	IEnumerator ReturnAvatar()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		avatarPhoto.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		avatarHolder.transform.localScale *= AppConfig.Instance.dialogsMulty;
		
		NGUITools.SetActive(avatarPhoto.gameObject, true);
		NGUITools.SetActive(avatarHolder.gameObject, true);
		
		Vector3 avatarPos = Vector3.zero;
		
		// Left by default (-60 at multiplier 1); Right mirrors it to +60, and Bottom moves it to
		// (0, -60).
		avatarPos.x = -avatarDistance * AppConfig.Instance.dialogsMulty;
		if (levelPlaceholder != null)
		{

			if (levelPlaceholder.avatarPosition == AvatarPosition.Right)
			{
				avatarPos.x *= -1;
			}
			if (levelPlaceholder.avatarPosition == AvatarPosition.Bottom)
			{
				avatarPos.x = 0;
				avatarPos.y = -avatarDistance * AppConfig.Instance.dialogsMulty;
			}
		}
		
		avatarPos.z = -1;
		this.transform.localPosition = avatarPos;
		// For the local player this block is skipped, so the collider stays disabled and no gift
		// shows.
		if (_user != null && PlayerModel.Instance.player != null && _user.user_id != PlayerModel.Instance.player.user_id)
		{
			collider.enabled = true;
			// A depth of 9999 draws the gift above the other widgets.
			gift.depth = 9999;
			if (AppConfig.Instance.GIFT_LIFE_ALLOWED && PlayerModel.Instance.CheckGiftCooldown(_user.user_id, AppConfig.Instance.GIFT_LIFE))
			{
				NGUITools.SetActive(gift.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(gift.gameObject, false);
				collider.enabled = false;
			}
		}
	}

	private void OnPlayerInitialized(UserVO fr)
	{
		// The check skips a photo that Unity has already destroyed. The listener is then removed
		// after the first delivery.
		if(avatarPhoto)
			avatarPhoto.mainTexture = fr.GetFriendsTexture();
		
		if (avatarCallback != null)
			_user.RemoveListener(avatarCallback);
	}
	
	
	void OnClick()
	{
		// Disabling the collider and hiding the gift first stops further taps before the gift is
		// sent and the cooldown saved.
		collider.enabled = false;
		NGUITools.SetActive(gift.gameObject, false);
		FacebookController.Instance.SendGift(_user.user_id, AppConfig.Instance.GIFT_LIFE);
		PlayerModel.Instance.SaveGiftCooldown(_user.user_id, AppConfig.Instance.GIFT_LIFE);
	}

	public void SetAvatar(Texture2D _texture)
	{	
		// If the shader is missing, an error stat is sent and the avatar is left unchanged.
		Shader _s = Shader.Find("Unlit/Transparent Colored");
		if (_s == null)
		{
			AppModel.Instance.SendStats_error("map", "[LevelPlaceholderAvatar] [SetAvatar] Shader not found");
			return;
		}
		
		NGUITools.SetActive(avatarHolder.gameObject, true);
		NGUITools.SetActive(avatarPhoto.gameObject, true);
		
		// A fresh material per call carries the texture; the placement below repeats
		// ReturnAvatar's rules.
		Material m = new Material(_s);
		m.name = "ForAvatar";
		avatarPhoto.material = m;
		avatarPhoto.material.mainTexture = _texture;
		
		avatarPhoto.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		
		avatarHolder.transform.localScale *= AppConfig.Instance.dialogsMulty;
		
		Vector3 avatarPos = Vector3.zero;
		
		avatarPos.x = -avatarDistance * AppConfig.Instance.dialogsMulty;
		if (levelPlaceholder != null)
		{
			if (levelPlaceholder.avatarPosition == AvatarPosition.Right)
			{
				avatarPos.x *= -1;
			}
			if (levelPlaceholder.avatarPosition == AvatarPosition.Bottom)
			{
				avatarPos.x = 0;
				avatarPos.y = -avatarDistance * AppConfig.Instance.dialogsMulty;
			}
		}
		
		avatarPos.z = -1;
		this.transform.localPosition = avatarPos;
		if (_user != null && PlayerModel.Instance.player != null && _user.user_id != PlayerModel.Instance.player.user_id)
		{
			collider.enabled = true;
			gift.depth = 9999;
			if (AppConfig.Instance.GIFT_LIFE_ALLOWED && PlayerModel.Instance.CheckGiftCooldown(_user.user_id, AppConfig.Instance.GIFT_LIFE))
			{
				NGUITools.SetActive(gift.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(gift.gameObject, false);
				collider.enabled = false;
			}
		}
	}
	
	IEnumerator LoadImage()
	{
		yield return new WaitForEndOfFrame();
		
		if (_photo_path != "" && _photo_path != null)
		{
			WWW loadingImage = null;
			
			try { loadingImage = new WWW(_photo_path); }
			catch(Exception e) { throw e; };
			
			if (loadingImage != null)
			{
				yield return loadingImage;
				if (loadingImage.error == null)
				{
					Texture2D texture = loadingImage.texture;
					if (texture.width > 10 && texture.height > 10)
					{
						if (_user != null) _user.avatar = texture;
						else PlayerModel.Instance.player.avatar = texture;
						
						SetAvatar(texture);
					}					
				}
				else
				{
					Debug.LogError("Avatar:: loadingImage.error=" + loadingImage.error);
				}
				
				loadingImage.Dispose();
				loadingImage = null;
			}
			else
			{
				Debug.LogWarning("Avatar:: loadingImage is NULL! url=" + _photo_path);
			}
			
		}
	}


	private void FriendDataUpdate(string userId)
	{
		// Updates for other users are ignored. For this user, gift and collider are switched
		// together by the same rule as in ReturnAvatar.
		if(_user  != null && _user.user_id == userId)
		{
			//logic for gift
			if (AppConfig.Instance.GIFT_LIFE_ALLOWED && PlayerModel.Instance.CheckGiftCooldown(_user.user_id, AppConfig.Instance.GIFT_LIFE))
			{
				NGUITools.SetActive(gift.gameObject, true);
				collider.enabled = true;
			}
			else
			{
				NGUITools.SetActive(gift.gameObject, false);
				collider.enabled = false;
			}
		}
	}
}
