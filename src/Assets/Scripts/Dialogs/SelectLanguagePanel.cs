/*
 * Language picker that slides in from the right, fills its slots from AppConfig.Instance.languages
 * and ticks the first slot. Both the select and the close button run CloseMe. CloseMe takes the
 * first ticked slot, makes it the current language and saves it in PlayerPrefs under "s_t_lang"
 * plus the app version. It then calls PostRegisterAsGuest on a Login object if one exists and
 * hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectLanguagePanel : MonoBehaviour
{	
	public ClickSender selectButton;
	public ClickSender closeButton;
	
	public UILabel titleLabel;
	public UILabel selectLabel;
	
	public LanguageItem[] slots;
	
	public GameObject pop_ups_controller;
	
	private PopUpsControllerBase _pop_ups_controller;


	private void Start()
	{
		this.selectButton.MouseClick += this.CloseMe;		
		this.closeButton.MouseClick += this.CloseMe;
	}
	
	private void Show() 
	{
		StartCoroutine( this.ShowIE() );		
	}

    private IEnumerator ShowIE()
    {
		// The pop-up controller is found by object name once and reused; when none is found,
		// CloseMe plays no sound.
		if (this._pop_ups_controller == null)
		{
			GameObject go = GameObject.Find("Pop Ups Controller");
			
			if (go != null)
			{
				this._pop_ups_controller = go.gameObject.GetComponent<PopUpsControllerBase>();	
			}
		}
		
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -15);		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		titleLabel.text = "Select Language";
		selectLabel.text = "SELECT";
		
		int idx = 0;
		foreach (KeyValuePair<string, string> entry in AppConfig.Instance.languages)
		{
		    // Slots are filled in dictionary order; languages beyond the slot count are skipped
		    // and surplus slots keep their old content.
		    if(this.slots.Length > idx)
		    {
		    	this.slots[idx].Init(entry.Key, entry.Value);
		    }
		    
		    idx ++;
		}
		
		// The first slot is ticked each time the panel opens, whatever language is current.
		if(this.slots.Length > 0)
			this.slots[0].checkbox.isChecked = true;
				
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0f, 0f, -15));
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
        
        // Only the first ticked slot is applied because of the break; with no ticked slot the
        // panel just closes.
        for(int i = 0; i < this.slots.Length; i ++)
        {        	
        	if(this.slots[i].checkbox.isChecked == true)
        	{        		
				TextUtil.Instance.current_language = this.slots[i].language;
				PlayerPrefs.SetString("s_t_lang"+AppConfig.Instance.app_version, this.slots[i].language);
				
				Login mod = GameObject.FindObjectOfType(typeof(Login)) as Login;
				if(mod != null)
				{
					mod.PostRegisterAsGuest();
				}

        		break;
        	}
        }
                
        NGUITools.SetActive(this.gameObject, false);
    }
}
