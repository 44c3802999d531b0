/*
 * Lets the player pick one of eleven flags. Awake tags each flag's ClickSender with its language
 * code and subscribes to it. A click stores the code in PlayerPrefs, updates LanguageSelector's
 * flag and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguagesPanel : MonoBehaviour {

	public GameObject language_selector_go;
	public GameObject belgium_go;
	public GameObject france_go;
	public GameObject germany_go;
	public GameObject greece_go;
	public GameObject italy_go;
	public GameObject norway_go;
	public GameObject portugal_go;
	public GameObject spain_go;
	public GameObject sweden_go;
	public GameObject turkey_go;
	public GameObject us_go;

	public event SendEvent SendClick;
	public delegate void SendEvent(ClickSenderEvent cse);

	private Dictionary<string, GameObject> _current_flags;
	private string[] _langs = new string[]{"de", "el", "en", "es", "fr", "it", "nb", "nl", "pt", "sv", "tr"};
	private float _igrek = 104;

	void Awake () {
		_current_flags = new Dictionary<string, GameObject>();
		// Uses the same index pairing of codes to flags as LanguageSelector, and the two tables
		// must match for the shown flag to agree with the stored code.
		_current_flags.Add(_langs[0], germany_go);
		_current_flags.Add(_langs[1], greece_go);
		_current_flags.Add(_langs[2], us_go);
		_current_flags.Add(_langs[3], spain_go);
		_current_flags.Add(_langs[4], france_go);
		_current_flags.Add(_langs[5], italy_go);
		_current_flags.Add(_langs[6], norway_go);
		_current_flags.Add(_langs[7], belgium_go);
		_current_flags.Add(_langs[8], portugal_go);
		_current_flags.Add(_langs[9], sweden_go);
		_current_flags.Add(_langs[10], turkey_go);

		foreach (KeyValuePair<string, GameObject> kvp in _current_flags) {
			GameObject gm = kvp.Value;
			ClickSender cs = gm.GetComponent<ClickSender>();
			// The id set here is what ChangeLanguage receives and passes on as the language code.
			cs.click_sender_event.id = kvp.Key;
			cs.MouseClick += ChangeLanguage;

			// Change size of collider
			BoxCollider box = gm.GetComponent<BoxCollider>();
			Vector3 newSize = new Vector3(22, 15, 0);
			// Every flag gets the same 22 × 15 click area, whatever its sprite size.
			box.size = newSize;
		}
	}
	
	private void ChangeLanguage(ClickSenderEvent cse) {
		// The key carries app_version, so a different version reads a different stored choice.
		PlayerPrefs.SetString("s_t_lang" + AppConfig.Instance.app_version, cse.id);

		LanguageSelector ls = language_selector_go.GetComponent<LanguageSelector>();
		ls.UpdateFlag(cse);

		NGUITools.SetActive(this.gameObject, false);
	}

}
