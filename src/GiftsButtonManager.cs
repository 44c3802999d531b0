using UnityEngine;

// The gifts button's badge: how many received gifts wait to be accepted.
public class GiftsButtonManager : MonoBehaviour {
	public UILabel count_label;

	private void Awake() {
		// Registers itself in AppConfig so Gifts can refresh the badge. The last instance to
		// awaken wins.
		AppConfig.Instance.giftsButton = this;
	}

	private void OnEnable() {
		SetCount();
	}

	public void SetCount() {
		int count = 0;
		foreach (GiftVO gift in PlayerModel.Instance.gifts_pending) {
			if (!gift.accepted) count++;
		}
		if (count_label != null) {
			count_label.text = count.ToString();
			NGUITools.SetActive(count_label.gameObject, count > 0);
		}
	}
}
