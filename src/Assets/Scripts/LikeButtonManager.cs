/*
 * Labels the button from Promo.LikeUs and, on click, opens the Facebook page whose id is
 * AppConfig's FACEBOOK_PAGE_ID.
 */
using UnityEngine;

public class LikeButtonManager : MonoBehaviour {

	public UILabel label;

	void Start () {
		label.text = TextUtil.Instance.GetText("Promo.LikeUs");
	}

	public void DisableButton() {
		NGUITools.SetActive(this.gameObject, false);
	}

	void OnClick()
	{
		string fbPageId = AppConfig.Instance.FACEBOOK_PAGE_ID;
		Application.OpenURL("https://www.facebook.com/" + fbPageId);
	}

}
