/*
 * Sets a tooltip's text, widens its background to the label's width plus 20 and moves the tooltip
 * into place. Start reapplies the stored text and the current position.
 */
using UnityEngine;

public class Tip : MonoBehaviour {

	public GameObject label_go;
	public GameObject bg_go;
	private string _label_1;

	void Start () {
		DressMe(_label_1, this.gameObject.transform.localPosition);
	}
	
    public void DressMe(string label_1, Vector3 position) {
		_label_1 = label_1;

		UILabel label = label_go.GetComponent<UILabel>();
		label.text = _label_1;

		Vector3 size = bg_go.transform.localScale;
		// For example, a relativeSize.x of 5 at a label scale of 20 gives a background width of
		// 120.
		size.x = (label.relativeSize.x * label_go.transform.localScale.x) + 20;
		bg_go.transform.localScale = size;

		this.gameObject.transform.localPosition = position;
	}
}
