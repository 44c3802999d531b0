/*
 * Displays one received gift row. DressMe sets the texts and icon, and ShowPhoto stores an avatar
 * URL that is fetched a couple of frames after enabling. Update counts time_left down on the
 * label. When the countdown reaches zero, it clears the gift's timers in
 * PlayerModel.gifts_received and asks the owning Gifts panel to rebuild its list.
 */
using UnityEngine;
using System;
using System.Collections;

public class GiftSlot : MonoBehaviour {
	[HideInInspector]
    public GiftVO gift;
	[HideInInspector]
    public Gifts giftsPanel;

	public UITexture avatar;
	public UILabel title_txt;
    public UILabel info_txt;
    public UILabel time_txt;
	public GameObject accept_btn_go;
	public UISprite icon;
	public UISprite arrow;
	public PanelPositionInit panelInit;

	public ClickSender click_sender;

	private double _time_left;
	private float last_time_update;
	private float time_update_delta = 0.2f;//0.2
	private string _imageURL;

	private UITexture ui_texture;

	private float avatarSize = 48;

	/// <summary>
	/// The setter stamps last_time_update, so Update measures elapsed time from the moment a value
	/// is set; a value of zero or less still triggers the expiry step once the stamp is nonzero.
	/// </summary>
	public double time_left {
		get {
			return _time_left;
		}
		set {
			_time_left = value;
			last_time_update = Time.time;
		}
	}

	void OnEnable() {
		StartCoroutine(InitIconSize());
	}

    void Start()
    {
        
    }

	/// <summary>
	/// Waits for the end of the frame before pixel-perfecting, and keeps the avatar hidden until
	/// LoadImage has a usable texture.
	/// </summary>
	IEnumerator InitIconSize() {
		yield return new WaitForEndOfFrame();

		icon.MakePixelPerfect();

		avatar.enabled = false;
		StartCoroutine(InitAvatar());

		title_txt.MakePixelPerfect();
		info_txt.MakePixelPerfect();
		time_txt.MakePixelPerfect();
	}

	public void DressMe(string gift_type, string time, string title) {
        gift_type = gift_type.ToLower();
        
		// Lock reads this click_sender, which is taken from the accept button here.
		click_sender = accept_btn_go.GetComponent<ClickSender>();

		time_txt.text = time;
		title_txt.text = title;

        // gift_type was lowercased, so this matches only when GIFT_LIFE is lower case; any other
        // type keeps the current sprite.
        if (gift_type == AppConfig.Instance.GIFT_LIFE)
        {
            icon.spriteName = "received_life_icon";
        }

		panelInit.enabled = true;
	}

	IEnumerator InitAvatar() {
		yield return new WaitForEndOfFrame();
		StartCoroutine(LoadImage());
	}

	public void Lock(bool b) {
		click_sender.is_locked = b;
		if (b) {
			TweenColor tA = TweenColor.Begin(click_sender.colliding_sprite, 0.01f, Color.gray);
			TweenColor tL = TweenColor.Begin(click_sender.label_go, 0.01f, Color.gray);
		}
		else {
			TweenColor tA = TweenColor.Begin(click_sender.colliding_sprite, 0.01f, Color.white);
			TweenColor tL = TweenColor.Begin(click_sender.label_go, 0.01f, Color.white);
		}
	}

	void Update() {
		// Recomputes at most every 0.2 s. Example: 3725 s gives m = 62, h = 1, then m = 2 and s =
		// 5, shown as 1:02:05; without hours the label reads mm:ss.
		if (_time_left > 0 && (Time.time - last_time_update) > time_update_delta) {
			_time_left = _time_left - (Time.time - last_time_update) ;
			last_time_update = Time.time;
			int time_left_s = (int)_time_left;
            
			int m = time_left_s/60;
			int h = m/60;
			m -= h * 60;
			int s = time_left_s - (m*60 + h*60*60);

			string s_ss = s.ToString();
			if (s_ss.Length == 1) { s_ss = "0" + s_ss; }
			string s_ms = m.ToString();
			if (s_ms.Length == 1) { s_ms = "0" + s_ms; }
			string s_t = string.Empty;
			if (h > 0) { s_t = s_t + h.ToString() + ":"; }
			s_t = s_t + s_ms + ":" + s_ss;

			time_txt.text = s_t;
		}

		// Resetting last_time_update to 0 makes this expiry step run only once per countdown.
		if (_time_left <= 0 && last_time_update != 0) {
			last_time_update = 0;

            PlayerModel.Instance.gifts_received[gift.label].timestamp = 0.0f;
            PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish = 0.0f;
            time_txt.text = string.Empty;
			giftsPanel.RefreshGiftsList();
		}
	}

	public void ShowPhoto(string photo_url) {
		_imageURL = photo_url;
	}

	private IEnumerator LoadImage()
	{
		// _imageURL is read only when the coroutine starts, so ShowPhoto must be called before
		// then for the avatar to load.
		if (!string.IsNullOrEmpty(_imageURL))
		{
			WWW loadingImage = null;
			try
			{
				loadingImage = new WWW(_imageURL);
			}
			catch (Exception err)
			{
				throw err;
			}
			if (loadingImage != null)
			{
				yield return loadingImage;
				if (loadingImage.error == null)
				{
					// Images of 10 pixels or less on a side are ignored; otherwise the avatar is
					// scaled to avatarSize times dialogsMulty, for example 48 × 2 = 96.
					if (loadingImage.texture.width > 10 && loadingImage.texture.height > 10) {
						avatar.material = null;
						avatar.mainTexture = loadingImage.texture;
						avatar.shader = Shader.Find("Unlit/Transparent Colored");
						avatar.mainTexture.wrapMode = TextureWrapMode.Clamp;
						avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1f);
						avatar.enabled = true;
					}
				}

				//Destroy the downloaded texture.
				loadingImage.Dispose();
				loadingImage = null;
			}
		}
		yield return 0;
	}
}
