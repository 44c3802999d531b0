using UnityEngine;

// Blitz: a line across the columns; when every front card is below it, it moves one step down (level.timelines steps),
// and the level clock gets its bonus. After the last step it leaves the table.
public class TimeLine : MonoBehaviour {
	float _step;
	int _moves;

	public void BuildMe(int max_line_size, float top_y) {
		_moves = 0;
		_step = AppConfig.Instance.ROW_DISTANCE * max_line_size / (Mathf.Max(1, LevelModel.Instance.level.timelines) + 1);
		Place(top_y - _step);
	}

	public void MoveMe() {
		_moves++;
		Place(_moves < LevelModel.Instance.level.timelines ? transform.localPosition.y - _step : -10000f);
	}

	void Place(float y) {
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}
}
