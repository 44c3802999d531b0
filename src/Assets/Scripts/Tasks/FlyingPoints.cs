/*
 * Stores a label string and writes it to the label in DressMe and again in Start. Text set by
 * DressMe before the object starts therefore survives Start.
 */
using UnityEngine;

public class FlyingPoints : MonoBehaviour {

	public GameObject label_go;
	private string _label_string = string.Empty;

	private void Start () {
		UILabel label_lbl = label_go.GetComponent<UILabel>();
		label_lbl.text = _label_string;
	}

	public void DressMe(string label_string) {
		_label_string = label_string;
		UILabel label_lbl = label_go.GetComponent<UILabel>();
		label_lbl.text = _label_string;

		label_lbl.MakePixelPerfect();
	}
}
