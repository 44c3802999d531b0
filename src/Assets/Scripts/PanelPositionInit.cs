using UnityEngine;

// Lays its panel out for the screen once, when first enabled: position and scale by AppConfig.dialogsMulty.
public class PanelPositionInit : MonoBehaviour
{
	private bool _done = false;

	private void OnEnable()
	{
		if (_done) return;
		_done = true;
		transform.localPosition *= AppConfig.Instance.dialogsMulty;
		transform.localScale *= AppConfig.Instance.dialogsMulty;
	}
}
