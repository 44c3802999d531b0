/*
 * Shows a connection error popup with a reload button that loads the "Start" scene, and a close
 * button that only hides the popup. Start sets the texts from the localization table when it has
 * entries, or from built-in English strings when it is empty. Show fetches the popup controller,
 * which the button handlers use for their click sound, and slides the panel in.
 */
using UnityEngine;
using System.Collections;

public class ConnectionProblemPanel : MonoBehaviour {
	public 	GameObject 		 pop_ups_controller;
	public  UILabel			 title;
	public 	GameObject 		 close_btn;
	public 	GameObject 		 reload_btn;
	public  UILabel			 description;
	
	private PopUpsControllerBase _pop_ups_controller;
	
	void Start() {
		// lang
		if (TextUtil.Instance.lang.Count > 0) {
			title.text       = TextUtil.Instance.GetText("connection_problem_title");
			description.text = TextUtil.Instance.GetText("connection_problem_description");
			
			ClickSender cs_reload   = reload_btn.GetComponent<ClickSender>();
			cs_reload.SetLabel(TextUtil.Instance.GetText("btn_reload"), string.Empty);
			cs_reload.MouseClick   += Reload;
		} else {
			title.text            = "Connection Problem";
			description.text      = "There was a problem connecting.";
			
			ClickSender cs_reload   = reload_btn.GetComponent<ClickSender>();
			cs_reload.SetLabel("Reload", string.Empty);
			cs_reload.MouseClick   += Reload;
		}
		close_btn.GetComponent<ClickSender>().MouseClick += CloseMe;
	}
	
	private void Show() {
		// init
		if (_pop_ups_controller == null) 	_pop_ups_controller	 = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE() {
		// Starts half a screen width to the right and after one frame slides to the local origin
		// at z -60 over 0.3 s.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -60);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -60));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
	}
	
	private void CloseMe(ClickSenderEvent cse) {
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		NGUITools.SetActive(gameObject, false);
	}
	
	private void Reload(ClickSenderEvent cse) {
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		// Reloading the "Start" scene restarts the game flow instead of retrying a single request.
		Application.LoadLevel("Start");
	}
}
