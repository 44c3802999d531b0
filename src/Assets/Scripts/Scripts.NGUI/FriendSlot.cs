/*
 * Shows one numbered slot of a friends list in one of four modes: invite, friend (send a life),
 * player (own entry) or deactivated. Each mode fills the labels and icons and first removes both
 * click handlers, so at most one is attached afterwards. The avatar starts as a hidden default
 * texture; ReinitAvatar later rescales and shows it and re-enables the panel that Awake disabled.
 * ShowPhoto asks the UserVO for the friend's texture, and OnPlayerInitialized applies it and
 * detaches itself. Each click action locks the slot after it runs once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendSlot : MonoBehaviour
{
    public UISprite heart_go, plus_go;
    public GameObject number_txt_go, up_txt_go, down_txt_go;
    public Texture def_avatar;
    public UISprite number_holder;
    public UITexture avatar;
    public Texture friendTexture;

    /// <summary>
    /// When set, the avatar size drops from 56 to 40 units.
    /// </summary>
    public bool tabletSize = false;

    private string _imageURL;
    private UITexture ui_texture;
    private UserVO _friend;
    private UIPanel panelController = null;
    private EventHandlerFriend avatarCallback;
    /// <summary>
    /// Changed only to 40 in OnEnable and never set back.
    /// </summary>
    private int avatarSize = 56;

    private void OnEnable()
    {
        avatar.mainTexture = def_avatar;
        if (tabletSize)
            avatarSize = 40;
        if (avatar != null && avatar.gameObject != null)
        {
            avatar.enabled = false;
            StartCoroutine(ReinitAvatar());
        }
    }

    private void Awake()
    {
        panelController = gameObject.GetComponent<UIPanel>();
        if (panelController != null)
        {
            // The panel stays disabled until ReinitAvatar has finished scaling the avatar.
            panelController.enabled = false;
        }
    }

    private IEnumerator ReinitAvatar()
    {
        yield return new WaitForEndOfFrame();

        if (number_holder != null)
        {
            // For example, dialogsMulty 1.5 gives a 48 by 48 number holder.
            number_holder.transform.localScale = new Vector3(32, 32, 1) * AppConfig.Instance.dialogsMulty;
        }
        // The avatar is resized one frame after the number holder.
        yield return new WaitForEndOfFrame();
        avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
        avatar.enabled = true;
        if (panelController != null)
        {
            panelController.enabled = true;
        }
    }

    public void InviteMode(UserVO friend, int number)
    {
        _friend = friend;

        ClickSender cs = gameObject.GetComponent<ClickSender>();
        // Removing a handler that is not subscribed does nothing in C#, so repeated mode calls
        // never stack handlers.
        cs.MouseClick -= InviteFriend;
        cs.MouseClick -= SendLife;
        cs.is_locked = false;
        cs.MouseClick += InviteFriend;       

        UILabel up_lab = up_txt_go.GetComponent<UILabel>();
        up_lab.text = TextUtil.Instance.GetText("text_invite");

        up_lab = number_txt_go.GetComponent<UILabel>();
        // number is zero-based; the label shows number + 1.
        up_lab.text = "" + (number + 1);

        up_lab = down_txt_go.GetComponent<UILabel>();
        up_lab.text = friend.FirstName();

        heart_go.enabled = false;
        plus_go.enabled = true;

        _imageURL = friend.photo_Path;
        ShowPhoto(true);
    }

    public void FriendMode(UserVO friend, int number)
    {
        _friend = friend;

        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.MouseClick -= InviteFriend;
        cs.MouseClick -= SendLife;
        cs.is_locked = false;
        cs.MouseClick += SendLife;

        UILabel up_lab = up_txt_go.GetComponent<UILabel>();
        up_lab.text = friend.FirstName();

        up_lab = number_txt_go.GetComponent<UILabel>();
        up_lab.text = "" + (number + 1);

        up_lab = down_txt_go.GetComponent<UILabel>();
        // Scores are keyed by current_level - 1, so level 3 reads key 2; a missing score shows 0.
        if (friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1))
        {
            up_lab.text = friend.hi_scores[LevelModel.Instance.current_level - 1].ToString();
        }
        else
        {
            up_lab.text = "0";
        }

        // The heart is shown and clickable only when gifting is allowed and the cooldown check
        // passes; otherwise the slot is locked.
        if (AppConfig.Instance.GIFT_LIFE_ALLOWED == true && PlayerModel.Instance.CheckGiftCooldown(_friend.user_id, AppConfig.Instance.GIFT_LIFE))
        {
            heart_go.enabled = true;
        }
        else
        {
            heart_go.enabled = false;
            cs.is_locked = true;
        }
        plus_go.enabled = false;

        _imageURL = friend.photo_Path;
        ShowPhoto(true);
    }

    public void PlayerMode(UserVO friend, int number)
    {
        _friend = friend;

        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.MouseClick -= InviteFriend;
        cs.MouseClick -= SendLife;
        // The player's own entry stays locked and has no click handler.
        cs.is_locked = true;

        UILabel up_lab = up_txt_go.GetComponent<UILabel>();
        // An empty first name falls back to the localized guest text.
        if (friend.FirstName().Length > 0)
        {
            up_lab.text = friend.FirstName();
        }
        else
        {
            up_lab.text = TextUtil.Instance.GetText("Prelevel.Guest");
        }

        up_lab = number_txt_go.GetComponent<UILabel>();
        up_lab.text = "" + (number + 1);

        up_lab = down_txt_go.GetComponent<UILabel>();
        if (friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1))
        {
            up_lab.text = "" + friend.hi_scores[LevelModel.Instance.current_level - 1];
        }
        else
        {
            up_lab.text = "0";
        }

        heart_go.enabled = false;
        plus_go.enabled = false;

        _imageURL = friend.photo_Path;
        ShowPhoto(true);
    }

    /// <summary>
    /// Keeps the number, clears both texts and locks the slot; the avatar and any subscribed
    /// handler stay in place.
    /// </summary>
    public void Deactivate(int number)
    {
        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.is_locked = true;

        UILabel up_lab = up_txt_go.GetComponent<UILabel>();
        up_lab.text = "";

        up_lab = number_txt_go.GetComponent<UILabel>();
        up_lab.text = "" + (number + 1);

        up_lab = down_txt_go.GetComponent<UILabel>();
        up_lab.text = "";

        heart_go.enabled = false;
        plus_go.enabled = false;
    }

    public void ShowPhoto(bool b)
    {
        StartCoroutine(ShowPhotoIE(b));
    }

    private IEnumerator ShowPhotoIE(bool b)
    {
        yield return new WaitForEndOfFrame();

        // Runs only when the friend has a photo path; otherwise the current avatar stays.
        if (b && !string.IsNullOrEmpty(_friend.photo_Path))
        {
            // friendTexture stands in on the avatar until the callback supplies the real texture.
            avatar.material = null;
            avatar.mainTexture = friendTexture;
            avatar.shader = Shader.Find("Unlit/Transparent Colored");
            // One delegate instance is kept so the same object can later be passed to
            // RemoveListener.
            if (avatarCallback == null)
            {
                avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
            }
            _friend.GetFriendsTexture(avatarCallback);
            _friend.Refresh(); 
        }
        
    }

    /// <summary>
    /// Receives the UserVO through the callback, reads its texture with the parameterless overload
    /// and then detaches the listener.
    /// </summary>
    private void OnPlayerInitialized(UserVO fr)
    {
        // Unity's object test is false once the avatar has been destroyed.
        if (avatar)
        {
            avatar.mainTexture = fr.GetFriendsTexture();
        }
        if (avatarCallback != null)
        {
            _friend.RemoveListener(avatarCallback);
        }
    }

    /// <summary>
    /// Builds a new material for each call; if the shader is not found it reports a stats error and
    /// leaves the avatar unchanged.
    /// </summary>
    public void SetAvatar(Texture2D _texture)
    {
        Shader shader = Shader.Find("Unlit/Transparent Colored");
        if (shader == null)
        {
            AppModel.Instance.SendStats_error("avatar", "[FriendSlot] [SetAvatar] Shader not found");
            return;
        }
        Material m = new Material(shader);
        m.name = "ForAvatar";
        avatar.material = m;
        avatar.material.mainTexture = _texture;

        avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
    }

    /// <summary>
    /// Downloads _imageURL, caches the texture on _friend.avatar and applies it through SetAvatar,
    /// skipping images of 10 pixels or fewer on a side.
    /// </summary>
    private IEnumerator LoadImage()
    {
        if (!string.IsNullOrEmpty(_imageURL))
        {
            WWW loadingImage = null;
            try
            {
                loadingImage = new WWW(_imageURL);
            }
            catch (System.Exception err)
            {
                throw err;
            }
            if (loadingImage != null)
            {
                yield return loadingImage;
                if (loadingImage.error == null)
                {
                    if (loadingImage.texture.width > 10 && loadingImage.texture.height > 10)
                    {
                        _friend.avatar = loadingImage.texture;

                        SetAvatar(loadingImage.texture);
                    }
                }
                loadingImage.Dispose();
                loadingImage = null;
            }
        }
        yield return 0;
    }

    /// <summary>
    /// Unsubscribing and locking make the invite a one-shot action.
    /// </summary>
    private void InviteFriend(ClickSenderEvent cse)
    {
        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.MouseClick -= InviteFriend;
        cs.is_locked = true;

        FacebookController.Instance.InviteGivenFriend(_friend.user_id);
        heart_go.enabled = false;
        plus_go.enabled = false;
    }

    private void SendLife(ClickSenderEvent cse)
    {
        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.MouseClick -= SendLife;
        cs.is_locked = true;

        // Records the gift cooldown that FriendMode later consults through CheckGiftCooldown.
        FacebookController.Instance.SendGift(_friend.user_id, AppConfig.Instance.GIFT_LIFE);
        PlayerModel.Instance.SaveGiftCooldown(_friend.user_id, AppConfig.Instance.GIFT_LIFE);
        heart_go.enabled = false;
        plus_go.enabled = false;
    }
}
