/*
 * Drops an "awesome streak" label from the top edge into view at double scale. It holds there,
 * rises back to its start and then destroys itself. Each iTween move names its follow-up method by
 * string through oncomplete.
 */
using UnityEngine;
using System.Collections;

public class StreakTextManager : MonoBehaviour {

	public UILabel label;

	private Vector3 startPosition;

	private void Start () {
		label.text = TextUtil.Instance.GetText("awesome_streak");
		label.MakePixelPerfect();

		// Starts at the screen height converted to local units, at z -10 so it draws in front.
		startPosition = new Vector3(0f, Screen.height * AppConfig.Instance.pixelSize, -10f);
		transform.localPosition = startPosition;
		transform.localScale = new Vector3(2f, 2f, 1f);

		Hashtable iTParams = new Hashtable();
		// Drops by 60% of the screen height. For example, 1000 px at pixelSize 1 moves y from 1000
		// to 400.
		iTParams.Add("position", startPosition - new Vector3(0f, Screen.height * 0.6f * AppConfig.Instance.pixelSize, 0f));
		iTParams.Add("time", .5f);
		iTParams.Add("easetype", iTween.EaseType.easeInOutCirc);
		iTParams.Add("islocal", true);
		iTParams.Add("oncomplete", "HideIt");
		iTParams.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(gameObject, iTParams);

		StartCoroutine(ShakeIt());
	}

	private IEnumerator ShakeIt() {
		yield return new WaitForSeconds(0.5f);
		HideIt ();
	}

	private void HideIt() {
		Hashtable iTParams = new Hashtable();
		iTParams.Add("position", startPosition);
		iTParams.Add("time", .5f);
		// Stays in view for 2.8 s before rising over 0.5 s, after which Done destroys the object.
		iTParams.Add("delay", 2.8f);
		iTParams.Add("easetype", iTween.EaseType.easeInOutCirc);
		iTParams.Add("islocal", true);
		iTParams.Add("oncomplete", "Done");
		iTParams.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(gameObject, iTParams);
	}

	private void Done() {
		Destroy(gameObject);
	}
}
