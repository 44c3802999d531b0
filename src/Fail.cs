/*
 * Shows why a level was lost: Start reads LevelModel's lost_reason_id and writes the matching
 * fixed English sentence into the UILabel of fail_info.
 */
using UnityEngine;

public class Fail : MonoBehaviour {

		public GameObject fail_info;
		private UILabel fail_info_label;
	
	// Use this for initialization
	void Start () {
			
			// fail_info must carry a UILabel; without one, the text assignments below throw.
			fail_info_label = fail_info.GetComponent<UILabel>();
			// Ids 0 to 8 each have a message; any other id leaves the label text as it was set in
			// the scene.
			if (LevelModel.Instance.lost_reason_id == 0)
			{
				fail_info_label.text = "You haven't collected enough points."; 
			} else if (LevelModel.Instance.lost_reason_id == 1)
			{
				fail_info_label.text = "You finished with not enough cards in deck";
			} else if (LevelModel.Instance.lost_reason_id == 2)
			{
				fail_info_label.text = "The time is over";
			} else if (LevelModel.Instance.lost_reason_id == 3)
			{
				fail_info_label.text = "You finished with to much cards on table";
			} else if (LevelModel.Instance.lost_reason_id == 4)
			{
				fail_info_label.text = "You haven't obtained streak long enough.";
			} else if (LevelModel.Instance.lost_reason_id == 5)
			{
				fail_info_label.text = "You shouldn't use any joker to complete this level.";
			} else if (LevelModel.Instance.lost_reason_id == 6)
			{
				fail_info_label.text = "Goals cards not collected.";
			} else if (LevelModel.Instance.lost_reason_id == 7)
			{
				fail_info_label.text = "You left cards on table.";
			} else if (LevelModel.Instance.lost_reason_id == 8)
			{
				fail_info_label.text = "You haven't collected any star.";
			}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
