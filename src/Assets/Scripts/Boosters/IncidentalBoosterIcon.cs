/*
 * Makes an incidental booster icon pulse. alpha swings between 0.1 and 1.1 at 1.4 units per
 * second, reversing at each bound. While alpha is above 0.8 the icon is held at 0.8 and the ring
 * is opaque; below that, both fade together.
 */
using UnityEngine;
using System.Collections;

public class IncidentalBoosterIcon : MonoBehaviour {

	public UISprite ring;
	public UISprite icon;

	private float alpha = 1f;
	private float delta = 1f;

	// Use this for initialization
	private void Start () {
		ring.MakePixelPerfect();
		icon.MakePixelPerfect();
	}

	private IEnumerator MakeSizeBigger() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		transform.localScale *= 1.4f;
	}

	// Update is called once per frame
	private void Update () {
		alpha += delta * Time.deltaTime * 1.4f;
		if (alpha > 1.1f) {
			delta *= -1f;
			alpha = 1.1f;
		}
		if (alpha < 0.1f) {
			delta *= -1f;
			alpha = 0.1f;
		}

		if (alpha > 0.8f) {
			icon.alpha = 0.8f;
			ring.alpha = 1f;
		}
		else {
			icon.alpha = alpha;
			// The ring fades at half the icon's rate. For example, alpha 0.4 gives a ring alpha of
			// 1 − 0.6 × 0.5 = 0.7.
			ring.alpha = 1f - (1f - alpha) * 0.5f;
		}
	}
}
