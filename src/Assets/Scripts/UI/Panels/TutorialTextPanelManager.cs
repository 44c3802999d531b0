using UnityEngine;

// The speech bubble of the tutorials: a title and a description.
public class TutorialTextPanelManager : MonoBehaviour
{
	public UILabel title;
	public UILabel description;

	public void SetTitle(string text)
	{
		NGUITools.SetActive(gameObject, true);
		title.text = text;
	}

	public void SetDescription(string text)
	{
		description.text = text;
	}
}
