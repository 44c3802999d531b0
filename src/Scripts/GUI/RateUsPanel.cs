/*
 * Shows a localized rate-us prompt that slides in from the right. The rate button opens the
 * Android review dialog, records that the player rated and sends a stat. Either button then simply
 * deactivates the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RateUsPanel : MonoBehaviour {

	public UILabel title;
	public UILabel description;
	public ClickSender rateButton;
	public ClickSender  closeButton;
	
	void Start() {
		closeButton.MouseClick += new ClickSender.SendClick(CloseMe);
		rateButton.MouseClick += new ClickSender.SendClick(Rate);
		rateButton.SetLabel(TextUtil.Instance.GetText("Promo.RateUs"));
		
		title.text = TextUtil.Instance.GetText("label_rateUs");
		description.text = TextUtil.Instance.GetText("text_rateUs");
	}
	
	[HideInInspector]
	public PopUpsControllerGame pop_ups_controller;

	void Show() {
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE() {
		// Starts half a screen width to the right (screen pixels scaled into local units by
		// pixelSize), waits two frames, then tweens linearly to the centre over 0.3 seconds.
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -10f);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);	
		settings.Add("easetype", iTween.EaseType.linear);	
		iTween.MoveTo(gameObject, settings);
	}
	
	void Rate(ClickSenderEvent cse) {
		
		EtceteraAndroid.askForReviewNow(TextUtil.Instance.GetText("label_rateUs"), TextUtil.Instance.GetText ("text_rateUs"), false);

		// Set to 1 as soon as the review dialog is requested, before the player acts in it.
		PlayerModel.Instance.ratedUs = 1;
		
		AppModel.Instance.SendStats_rate_us();
		
		CloseMe(null);
	}
	
	void CloseMe(ClickSenderEvent cse) {
		NGUITools.SetActive(gameObject, false);
	}

}
