/*
 * A serializable record of a button's identity and the state of its last event, which ClickSender
 * fills and passes on.
 */
using UnityEngine;

[System.Serializable]
public class ClickSenderEvent
{
	public string id;
	public int id_int;
	public string panel_id;
	public string action;
	public bool bool_var;
	public GameObject clicked_game_object;
	public Card card;
}
