/*
 * Sets the button label from the Promo.ContactUs text. On click it opens an Android email composer
 * to the configured support address, with an empty body and a subject naming the player and the
 * device.
 */
using UnityEngine;

public class ContactUsButtonManager : MonoBehaviour {

	public UILabel label;

	void Start () {		
		label.text = TextUtil.Instance.GetText("Promo.ContactUs");
	}
	
	void OnClick()
	{
		string subject = "Mobile App feedback from ";
		if (!string.IsNullOrEmpty(PlayerModel.Instance.player.user_id)) {
			subject = subject + PlayerModel.Instance.player.username + " (" + PlayerModel.Instance.player.user_id + ") ";
		}
		subject = subject + "[" + SystemInfo.operatingSystem + ", " + SystemInfo.deviceModel + "]";

		EtceteraAndroid.showEmailComposer(AppConfig.Instance.SUPPORT_EMAIL, subject, string.Empty, false);
	}

}
