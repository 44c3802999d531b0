using UnityEngine;

// The circle over the booster in a pre-level tutorial: a click on it is the step's action (read at click time).
public class TutorialCircleManager : MonoBehaviour
{
	[HideInInspector]
	public string actionStep = "none";
	[HideInInspector]
	public int targetField = -1;

	protected virtual string TargetType()
	{
		return "circle";
	}

	protected void OnClick()
	{
		PreLevelTutorialPanelManager pre_level = GetComponentInParent<PreLevelTutorialPanelManager>();
		if (pre_level != null) {
			pre_level.BoxClicked(targetField, actionStep, TargetType());
			return;
		}
		TutorialPanelManager in_level = GetComponentInParent<TutorialPanelManager>();
		if (in_level != null) in_level.BoxClicked(targetField, actionStep, TargetType());
	}
}
