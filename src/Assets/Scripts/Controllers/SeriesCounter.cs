using UnityEngine;

// The streak of table cards played in a row (a deck draw resets it); reaching task_value completes the streak task.
public class SeriesCounter : MonoBehaviour {
	public delegate void SendEvent();
	public event SendEvent StreakCompleted;

	public UILabel streak_lbl;
	[HideInInspector] public int task_value, streak, max_streak;
	[HideInInspector] public bool bonus_mode;

	public void turnBonus() {
		bonus_mode = false;
		UpdateS(0);
	}

	public void UpdateS(int n, bool undo = false) {
		streak = n;
		if (!undo && n > max_streak) max_streak = n;
		if (streak_lbl != null) streak_lbl.text = streak > 1 ? "x" + streak : string.Empty;
		if (task_value > 0 && streak >= task_value && !bonus_mode) {
			bonus_mode = true;
			if (StreakCompleted != null) StreakCompleted();
		}
	}

	public void reset() {
		streak = 0;
		max_streak = 0;
		bonus_mode = false;
		if (streak_lbl != null) streak_lbl.text = string.Empty;
	}
}
