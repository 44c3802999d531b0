/*
 * Init rebuilds the state of each task from the level's task list, fills in icon values and wires
 * icon clicks to ShowHint; ShowIcons then lays the icons out. Other components move states through
 * TaskCompleted, TaskFailed and ResetTask. Update polls the goal and table counts itself, then
 * checks every state together before raising the event. The icon array order follows the task ids.
 */
using UnityEngine;
using System.Collections.Generic;

// The level's tasks in the HUD ("Task_info"). Goal cards (0) and cards on the table (3) are followed here,
// the others are reported by Deck (1), LevelTime through Game (2), SeriesCounter through Game (4) and Deck (5).
// When every task holds (0, 3, 4 reached; 1, 2, 5 not failed) TasksCompletedEv is raised, again at each new score.
public class TaskInfo : MonoBehaviour {
	public delegate void SendEvent();
	public event SendEvent TasksCompletedEv;

	public GameObject task_goal, task_deck, task_time, task_cards_table, task_streak, task_no_joker;
	public TaskHint task_hint;
	[HideInInspector] public TableCardsContainer table_cards;

	/// <summary>
	/// Maps task id to state: 1 done, -1 failed, 0 open. Only the level's task ids are keys, so
	/// SetState ignores any other id.
	/// </summary>
	Dictionary<int, int> _states = new Dictionary<int, int>();
	bool _inited;
	/// <summary>
	/// -1 means nothing has been seen yet, so the first Update always writes the goal count.
	/// </summary>
	int _goals = -1, _fired_score = -1;

	GameObject Icon(int id) {
		GameObject[] icons = { task_goal, task_deck, task_time, task_cards_table, task_streak, task_no_joker };
		return id >= 0 && id < icons.Length ? icons[id] : null;
	}

	int Value(int id) {
		LevelVO level = LevelModel.Instance.level;
		int i = level.tasks.IndexOf(id);
		// A task that is absent from the level reads as 0.
		return i < 0 ? 0 : level.tasks_values[i];
	}

	public void Init() {
		_states.Clear();
		_goals = -1;
		_fired_score = -1;
		for (int id = 0; id < 6; id++) {
			if (Icon(id) != null) NGUITools.SetActive(Icon(id), false);
		}
		foreach (int id in LevelModel.Instance.level.tasks) {
			_states[id] = 0;
			GameObject go = Icon(id);
			if (go == null) continue;
			UpdateDescription(id, Value(id).ToString());
			ClickSender cs = go.GetComponent<ClickSender>();
			if (cs != null) {
				cs.click_sender_event.id_int = id;
				// Removing before adding keeps a repeated Init from subscribing ShowHint twice.
				cs.MouseClick -= ShowHint;
				cs.MouseClick += ShowHint;
			}
		}
		_inited = true;
	}

	// the icons take the places the task panel's icons fly to
	public void ShowIcons() {
		List<int> tasks = LevelModel.Instance.level.tasks;
		for (int i = 0; i < tasks.Count; i++) {
			GameObject go = Icon(tasks[i]);
			if (go == null) continue;
			NGUITools.SetActive(go, true);
			// Example at 1280x720 with pixelSize and dialogsMulty at 1: x = -640 + 30 = -610 for
			// every icon, and y = 360 - 120 - 95·i, giving 240, 145 and 50 for the first three
			// tasks.
			float x = (-Screen.width / 2) * AppConfig.Instance.pixelSize + 30f * AppConfig.Instance.dialogsMulty;
			float y = (Screen.height / 2) * AppConfig.Instance.pixelSize - i * 95 * AppConfig.Instance.dialogsMulty - 120f * AppConfig.Instance.dialogsMulty;
			go.transform.localPosition = new Vector3(Mathf.FloorToInt(x), y, go.transform.localPosition.z);
		}
	}

	void SetState(int id, int state) {
		if (!_states.ContainsKey(id)) return;
		_states[id] = state;
		GameObject go = Icon(id);
		TaskIcon ti = go != null ? go.GetComponent<TaskIcon>() : null;
		if (ti != null) ti.SetState(state);
	}

	public void TaskCompleted(int id) { SetState(id, 1); }
	public void TaskFailed(int id) { SetState(id, -1); }
	public void ResetTask(int id) { SetState(id, 0); }

	public void UpdateDescription(int id, string value) {
		GameObject go = Icon(id);
		TaskIcon ti = go != null ? go.GetComponent<TaskIcon>() : null;
		if (ti != null) ti.LabelValue(value);
	}

	public void ShowHint(ClickSenderEvent cse) {
		if (task_hint == null || cse == null) return;
		task_hint.SetLabel(TextUtil.Instance.GetText("task_" + cse.id_int, new string[] { Value(cse.id_int).ToString() }));
		task_hint.TweenMe();
	}

	bool Holds(int id) {
		int state = _states[id];
		// Deck, time and no-joker tasks hold until they fail; the others hold only once reached.
		if (id == 1 || id == 2 || id == 5) return state >= 0;
		return state > 0;
	}

	void Update() {
		if (!_inited || LevelModel.Instance.level == null) return;
		int goals = LevelModel.Instance.active_goal_cards;
		if (_states.ContainsKey(0) && goals != _goals) {
			_goals = goals;
			UpdateDescription(0, Mathf.Max(0, goals).ToString());
			SetState(0, goals > 0 ? 0 : 1);
		}
		if (_states.ContainsKey(3) && table_cards != null && table_cards.Cards() != null) {
			int left = table_cards.RemainingCards();
			// The state changes only when the count crosses the limit. With a limit of 5, 6 left
			// stays open, 5 left marks the task done, and going back to 6 reopens it.
			if ((left <= Value(3)) != (_states[3] > 0)) SetState(3, left <= Value(3) ? 1 : 0);
		}
		if (LevelModel.Instance.is_paused || LevelModel.Instance.score == _fired_score) return;
		foreach (int id in _states.Keys) {
			// Any task that does not hold ends this frame's check. With no tasks at all, the loop
			// passes and the event fires.
			if (!Holds(id)) return;
		}
		// Recording the score makes the event fire once per score value, not every frame.
		_fired_score = LevelModel.Instance.score;
		if (TasksCompletedEv != null) TasksCompletedEv();
	}
}
