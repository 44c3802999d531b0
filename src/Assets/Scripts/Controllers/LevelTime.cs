using UnityEngine;

// The clock of the time task: counts down on game time while begun, not paused and the level not paused.
public class LevelTime : MonoBehaviour {
	public delegate void SendEvent();
	public event SendEvent TimeFinishedEv;
	public event SendEvent TaskTimeCompletedEv;

	public UILabel time_lbl;
	public UISprite time_bar;
	[HideInInspector] public float totalTimeLeft;

	float _max;
	bool _begun, _paused;

	public void Show() { NGUITools.SetActive(gameObject, true); }
	public void Hide() { NGUITools.SetActive(gameObject, false); }

	public void Begin(int seconds) {
		totalTimeLeft = _max = seconds;
		_begun = true;
		_paused = false;
		ShowTime();
	}

	public void Pause() { _paused = true; }
	public void Resume() { _paused = false; }

	// add: seconds more; add_max: the bar's full length grows by it
	public void AddTime(int add, int add_max) {
		totalTimeLeft += add;
		_max = Mathf.Max(_max + add_max, totalTimeLeft);
		ShowTime();
	}

	void Update() {
		if (!_begun || _paused || totalTimeLeft <= 0f || LevelModel.Instance.is_paused) return;
		totalTimeLeft = Mathf.Max(0f, totalTimeLeft - Time.deltaTime);
		ShowTime();
		if (totalTimeLeft <= 0f && TimeFinishedEv != null) TimeFinishedEv();
	}

	void ShowTime() {
		int s = (int)System.Math.Ceiling(totalTimeLeft);
		if (time_lbl != null) time_lbl.text = s / 60 + ":" + (s % 60).ToString("00");
		if (time_bar != null) time_bar.fillAmount = _max > 0f ? totalTimeLeft / _max : 0f;
	}
}
