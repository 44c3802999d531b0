/*
 * Plain public fields that together describe one game event, from its type and action to the cards
 * involved.
 */
using System.Collections.Generic;

public class GameEventArgs {
	public string type;
	public string panel_id;
	public string action;
	public string action_value;
	public bool game_succes;
	public bool resume;
	public int int_data;
	public Card selected_card;
	public List<Card> list_card;
}
