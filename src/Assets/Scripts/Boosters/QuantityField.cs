/*
 * Shows the background and label with the count when it is positive, and moves the field to z -1.
 * For zero or negative counts it hides both.
 */
using UnityEngine;

public class QuantityField : MonoBehaviour {

	public GameObject bg;
	public GameObject label;

	public void ShowQuantity(int a) {
		if (a > 0) {
			NGUITools.SetActive(bg, true);
			NGUITools.SetActive(label, true);
			UILabel lbl = label.GetComponent<UILabel>();
			lbl.text = a.ToString();

			Vector3 pos = transform.localPosition;
			pos.z = -1f;
			transform.localPosition = pos;
		}
		else {
			NGUITools.SetActive(bg, false);
			NGUITools.SetActive(label, false);
		}
	}
}
