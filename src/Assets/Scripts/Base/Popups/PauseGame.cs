/*
 * Start localizes the pause popup's texts and wires both close and resume to CloseMe, which hides
 * the popup and unpauses the level.
 */
using UnityEngine;
using System.Collections;

public class PauseGame : MonoBehaviour {
	
	#region Inspector
	
	public GameObject pop_ups_controller_go; 
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject resume_btn;
	public GameObject description_txt_go;
	
	#endregion
	
	#region Private properties
	
	private PopUpsControllerGame _pop_ups_controller;
	
	#endregion
	
	#region MonoBehaviour
	
	void Start() {
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		
		// label
		UILabel lbl = label_txt.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("label_pause");
		
		// info
		lbl = description_txt_go.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("info_pause");		
		
		ClickSender cs;
		// Either button may be left unassigned; only assigned ones are wired.
		if(close_btn != null) {
			cs = close_btn.GetComponent<ClickSender>();			
			cs.MouseClick += CloseMe;
		}
		if(resume_btn != null) {
			cs = resume_btn.GetComponent<ClickSender>();			
			cs.SetLabel(TextUtil.Instance.GetText("btn_resume"), string.Empty);			
			cs.MouseClick += CloseMe;
		}		
	}
	
	
	private void Show() {
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE() {		
		// Starts half a screen width to the right, scaled by pixelSize, then after the frame ends
		// slides linearly to the centre over 0.3 seconds.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -10f);
		yield return new WaitForEndOfFrame();		
		

		Hashtable settings = new Hashtable();  
		settings.Add("position", new Vector3(  0f, 0f, -10f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	
	private void CloseMe(ClickSenderEvent cse = null) {
		// The click sound is skipped when the controller has no audio source.
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
	
		NGUITools.SetActive(gameObject, false);	
        LevelModel.Instance.PauseLevel(false);		
	}	
	
	#endregion
}
