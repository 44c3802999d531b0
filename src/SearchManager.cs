/*
 * On an NGUI click, passes its action string to dialog.DoAction.
 */
using UnityEngine;






public class SearchManager : MonoBehaviour {
	
	public SelectFriendsDialog dialog;
	public string action;
	void OnClick() {
		dialog.DoAction(action);
	}
}
