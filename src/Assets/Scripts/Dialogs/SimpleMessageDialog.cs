/*
 * Message pop-up with a localized title and text, whose close and OK buttons both hide it. Show
 * resolves the pop-up controller from the assigned object once, then slides the dialog in from
 * half a screen to the right over 0.3 s at depth -60. The click sound in CloseMe plays only after
 * Show has resolved a controller with an audio source.
 */
using UnityEngine;
using System.Collections;

public class SimpleMessageDialog : MonoBehaviour
{
	public GameObject pop_ups_controller;
	public UILabel title;
	public GameObject close_btn;
	public GameObject reload_btn;
	public UILabel description;	
	private PopUpsControllerBase _pop_ups_controller;
	
	
	private void Start()
	{
		title.text = TextUtil.Instance.GetText("new_levels_coming_soon");
		description.text = TextUtil.Instance.GetText("new_levels_coming_soon_description");
		
		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick += this.CloseMe;
		
		ClickSender btn_sender = reload_btn.GetComponent<ClickSender>();
		// The reload button is relabelled with the OK text and closes the dialog just like the
		// close button.
		btn_sender.SetLabel(TextUtil.Instance.GetText("btn_ok"), string.Empty);
		btn_sender.MouseClick += this.CloseMe;		
	}
	
	private void Show() 
	{
		if (this._pop_ups_controller == null && this.pop_ups_controller != null)
		{
			this._pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();	
		}
		
		StartCoroutine( this.ShowIE() );		
	}
			
    private IEnumerator ShowIE()
    {
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -60);		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0f, 0f, -60));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
    }
    
    private void CloseMe(ClickSenderEvent cse)
    {
		if (this._pop_ups_controller != null && this._pop_ups_controller.Audio_Source)
		{	      
        	this._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }

        NGUITools.SetActive(this.gameObject, false);
    }
}
