/*
 * Shows one friend entry with a name, a checkbox and an avatar. The avatar stays hidden for two
 * frames and then appears at 75 units scaled by dialogsMulty. Init needs friendData set first: it
 * shows the first name cut to 8 characters with a placeholder texture, asks friendData for the
 * friend's picture, and swaps the picture in when the callback arrives.
 */
using UnityEngine;
using System.Collections;

public class FriendBoxManager : MonoBehaviour
{
	public UILabel name;
	public UITexture avatar;
	public Material defMaterial;
	public UICheckbox checkbox;
	public Texture friendTexture;
	
	[HideInInspector]
	public UserVO friendData;	
	Vector3 avatarSize;
	EventHandlerFriend avatarCallback;
	
	
	void Start()
	{
		NGUITools.SetActive(avatar.gameObject, false);
		StartCoroutine(ReturnAvatar());
	}
	
	IEnumerator ReturnAvatar()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		avatarSize = new Vector3(75, 75, 1);
		avatarSize *= AppConfig.Instance.dialogsMulty;
		avatar.transform.localScale = avatarSize;
		
		NGUITools.SetActive(avatar.gameObject, true);	
	}
	
	public void Init()
	{
		name.text = Common.StringMaxLength(friendData.FirstName(), 8);
		
		avatar.material = null;
		avatar.mainTexture = friendTexture;
		avatar.shader = Shader.Find("Unlit/Transparent Colored");
		
		// The delegate is created once and kept, so RemoveListener later receives the same
		// instance that was registered.
		if (avatarCallback == null)
		{
			avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
		}		
		friendData.GetFriendsTexture(avatarCallback);
		friendData.Refresh();
	}
	
	void OnPlayerInitialized(UserVO fr)
	{	
		// Unity's null test skips the texture change if the avatar has been destroyed in the
		// meantime.
		if (avatar) {
			avatar.mainTexture = fr.GetFriendsTexture();
		}
								
		if (avatarCallback != null)
		{
			friendData.RemoveListener(avatarCallback);
		}
	}
}
