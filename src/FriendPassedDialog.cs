/*
 * Tells the player they passed a friend and shows both avatars. Start sets the texts using user2's
 * first name, hooks up share and close, and hides both avatars until InitAvatars runs two frames
 * later. Each avatar uses its user's cached texture or is downloaded from photo_Path. Both buttons
 * end in CloseMe, which may flag a promo, returns to the map through pop_ups_controller and hides
 * the dialog; user1, user2 and pop_ups_controller must be set before Start.
 */
using UnityEngine;
using System.Collections;

public class FriendPassedDialog : MonoBehaviour
{
	public UILabel title;
	public UILabel description;
	public ClickSender shareButton;
	public ClickSender closeButton;
	
	public UITexture avatar1;
	public UITexture avatar2;
	
	[HideInInspector]
	public PopUpsControllerGame pop_ups_controller;
	public UserVO user1;
	public UserVO user2;
	public Console debug_temp_console;
	/// <summary>
	/// Side length of each square avatar before scaling by dialogsMulty.
	/// </summary>
	float avatarSize = 80;
	
	
	void Start ()
	{
		closeButton.MouseClick += CloseMe;
		shareButton.MouseClick += Share;
		
		shareButton.SetLabel(TextUtil.Instance.GetText("btn_share"), string.Empty);
		
		title.text = TextUtil.Instance.GetText("label_friendPassed");
		description.text = TextUtil.Instance.GetText("info_friendPassed", new string[]{user2.FirstName()});
		Debug.Log("[FriendPassedDialog] [Start] description=" + description.text);
		
		avatar1.enabled = false;
		avatar2.enabled = false;

		StartCoroutine(InitAvatars());
	}
	
	void Show ()
	{
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE()
	{
		// Places the dialog half a screen width to the right at depth -10, waits two frames, then
		// tweens it linearly to the centre in 0.3 seconds.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -10);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);	
	}
	
	IEnumerator InitAvatars()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		avatar1.enabled = true;
		avatar2.enabled = true;
		
		// Both avatars get their size here, and SetAvatar or LoadAvatar sets it again when
		// applying a texture.
		Vector3 size = new Vector3(avatarSize, avatarSize, 1) * AppConfig.Instance.dialogsMulty;
		avatar1.transform.localScale = size;
		avatar2.transform.localScale = size;
		
		
		if (user1.avatar != null) 
			SetAvatar(avatar1, user1.avatar);
		else
			StartCoroutine(LoadAvatar(user1, avatar1));
		
		if (user2.avatar != null) 
			SetAvatar(avatar2, user2.avatar);
		else
			StartCoroutine(LoadAvatar(user2, avatar2));
	}	
	
	public void SetAvatar(UITexture avatar, Texture2D texture)
	{
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		
		if (shader == null)
		{
			AppModel.Instance.SendStats_error("avatar", "[FriendPassedDialog] [SetAvatar] Shader not found");
			return;
		}
		
		// Each call creates a new material, so the two avatars never share one.
		Material _material = new Material(shader);	
		_material.name = "ForAvatar";
		
		avatar.material = _material;
		avatar.material.mainTexture = texture;
		avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
	}
	
	IEnumerator LoadAvatar(UserVO user, UITexture avatar)
	{
		string _imageURL = user.photo_Path;
		
		// An empty or null photo_Path leaves the avatar unchanged.
		if (!string.IsNullOrEmpty(_imageURL)) {	
			WWW loadingImage = null;
			
			try
			{
				loadingImage = new WWW(_imageURL);
				Debug.Log("[FriendPassedDialog] [LoadImage] _imageURL = " + _imageURL);
			}
			catch (System.Exception err)
			{
				throw err;
			}		
			
			if (loadingImage != null)
			{
				yield return loadingImage;
				if (loadingImage.error == null) {
					Texture2D texture = loadingImage.texture;
					Debug.LogWarning("loadingImage.texture.width = " + texture.width);
					// Images of 10 pixels or less on a side are logged and ignored; for example, a
					// 64 by 64 image is used and a 1 by 1 image is not.
					if (texture.width > 10 && texture.height > 10)
					{
						avatar.material = null;
						avatar.mainTexture = texture;
						
						avatar.shader = Shader.Find("Unlit/Transparent Colored");
						avatar.mainTexture.wrapMode = TextureWrapMode.Clamp;
						avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 1) * AppConfig.Instance.dialogsMulty;
					}
					else
					{
						Debug.Log("[FriendPassedDialog] Avatar:: Texture.width=" + texture.width);
					}
				}
				else
				{
					Debug.Log("[FriendPassedDialog] Avatar:: loadingImage.error=" + loadingImage.error);
				}
				
				
				
				loadingImage.Dispose();
				loadingImage = null;
			} else {
				Debug.Log("[FriendPassedDialog] Avatar:: loadingImage is NULL! url=" + _imageURL);
			}
		}
		yield break;
	}
	
	void Share(ClickSenderEvent cse)
	{
		// Posts using user2's id and user1's max_level minus one, then closes at once without
		// waiting for a result.
		FacebookController.Instance.DoFriendPassedCall(user2.user_id, (user1.max_level - 1));
		CloseMe(null);
	}

	void ShareDone()
	{
		CloseMe(null);
	}
	
	void CloseMe (ClickSenderEvent cse)
	{
		// For example, with PROMO_LEVELS_DELTA 5, max_level 11 and current_level 10, both 10 % 5
		// and 10 % 5 are 0, so show_promo is set unless try_again is true.
		if (AppModel.Instance.try_again == false && (PlayerModel.Instance.player.max_level - 1) % AppConfig.Instance.PROMO_LEVELS_DELTA == 0 && LevelModel.Instance.current_level % AppConfig.Instance.PROMO_LEVELS_DELTA == 0)
		{
					AppModel.Instance.show_promo = true;
		}		
		pop_ups_controller.GoToMap();
		NGUITools.SetActive(gameObject, false);
	}
}
