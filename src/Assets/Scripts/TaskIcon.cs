using UnityEngine;

// A task's icon with its value and a done / failed sign.
public class TaskIcon : MonoBehaviour {
	public UILabel value_lbl;
	public UISprite succesSign, failSign;
	[HideInInspector] public int state;	// 1 done, -1 failed, 0 not yet

	public void LabelValue(string value) {
		if (value_lbl != null) value_lbl.text = value;
	}

	public void SetState(int s) {
		state = s;
		if (succesSign != null) succesSign.enabled = s > 0;
		if (failSign != null) failSign.enabled = s < 0;
	}
}
