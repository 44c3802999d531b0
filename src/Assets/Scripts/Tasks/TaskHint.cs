/*
 * Slides a task hint in from the left and back out. Each TweenMe call flips _direction. A show
 * schedules UntweenMe five seconds later, and that only hides the hint if it is still showing.
 */
using UnityEngine;
using System.Collections;

public class TaskHint : MonoBehaviour {

	public GameObject label_go;
	private string _hint_label;

	private float _hidden_x = -250f;
	private float _visible_x = 215f;

	/// <summary>
	/// Positive means the next TweenMe shows the hint; negative means it hides it.
	/// </summary>
	private int _direction = 1;

	private void Start () {
		SetLabel(_hint_label);
		StartCoroutine(InitPosition());
	}

	private IEnumerator InitPosition() {
		yield return new WaitForEndOfFrame();
		Vector3 pos = gameObject.transform.localPosition;
		pos.x = _hidden_x * AppConfig.Instance.dialogsMulty;
		gameObject.transform.localPosition = pos;
	}

	public void SetLabel(string hint_label) {
		_hint_label = hint_label;
		UILabel label_lbl = label_go.GetComponent<UILabel>();
		label_lbl.text = _hint_label;
	}

	public void TweenMe() {
		// Drops any pending UntweenMe so an earlier 5-second timer cannot hide a newly shown hint.
		CancelInvoke();

		Vector3 pos = gameObject.transform.localPosition;
		if(_direction > 0) {
			// Visible x 215 and hidden x -250, both scaled by dialogsMulty; for example, at 1.5
			// that is 322.5 and -375.
			pos.x = _visible_x * AppConfig.Instance.dialogsMulty;
			Invoke("UntweenMe", 5f);
		}
		else {
			pos.x = _hidden_x * AppConfig.Instance.dialogsMulty;
		}

		TweenPosition tp = TweenPosition.Begin(gameObject, 0.5f, pos);

		_direction = -_direction;
	}

	public void UntweenMe() {
		if(_direction < 0) {
			TweenMe();
		}
	}
}
