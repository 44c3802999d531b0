using UnityEngine;

// A treasure chest of the map: the stars it needs, locked / unlocked and closed / opened looks.
public class Chest : MonoBehaviour
{
	public UILabel stars_txt;
	public GameObject lock_go;
	public GameObject closed_go;
	public GameObject opened_go;

	public void Descripion(int stars)
	{
		stars_txt.text = stars.ToString();
		NGUITools.SetActive(lock_go, true);
		NGUITools.SetActive(closed_go, true);
		NGUITools.SetActive(opened_go, false);
	}

	public void Unlock()
	{
		NGUITools.SetActive(lock_go, false);
	}

	public void Open()
	{
		NGUITools.SetActive(closed_go, false);
		NGUITools.SetActive(opened_go, true);
		NGUITools.SetActive(stars_txt.gameObject, false);
	}
}
