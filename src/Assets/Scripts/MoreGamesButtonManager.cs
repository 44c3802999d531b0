/*
 * Shows the cross_promo popup on click and, when closeParent is set, deactivates the parent
 * object. The label is set from Promo.MoreGames only when a label is assigned.
 */
using UnityEngine;
using System.Collections;

public class MoreGamesButtonManager : MonoBehaviour {

	public UILabel label;
	public bool closeParent = false;

	private WaitingManager wManager;

	public void DisableButton() {
		NGUITools.SetActive(this.gameObject, false);
	}

	void Start () {
        StartCoroutine(InitDelay());

		if (label != null) {
			label.text = TextUtil.Instance.GetText("Promo.MoreGames");
		}
	}

	/// <summary>
	/// Fetches the waiting overlay two frames after Start; StartPromo checks it for null before
	/// fading in.
	/// </summary>
	IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		wManager =  GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().waiting;
	}

	void OnClick()
	{
		GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().ShowPanel("cross_promo");
		if (closeParent) {
			NGUITools.SetActive(transform.parent.gameObject, false);
		}
	}
	
	IEnumerator StartPromo() {
		if (wManager) {
			wManager.FadeIn();
		}
		yield return new WaitForSeconds(0.2f);

		Application.LoadLevel("Promo"); 
		
		Destroy(transform.parent.gameObject);
	}

}
