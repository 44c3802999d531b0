/*
 * Lays out a puzzle table from per-card properties, whereas the other AddCards overload builds the
 * blitz columns. Cover is derived from the data: a card is covered when another card lists it in
 * childs_ids. A covered card starts face down and inactive unless the data marks it face up. Each
 * special mode is applied to the card, and its index is recorded in the matching list. Drawing
 * depths are handed out by layer so overlapping cards stack in order, and the count of goal cards
 * is published to LevelModel.
 */
using UnityEngine;
using System.Collections.Generic;

// The puzzle half of the table's cards (the class and its blitz half are in TableCardsContainer.cs).
public partial class TableCardsContainer {
	[HideInInspector] public TaskInfo task_info;
	/// <summary>
	/// Indices into _cards of the cards that started in each mode, filled by AddCards.
	/// </summary>
	[HideInInspector] public List<int> cobweb_cards, ice_cards, infected_cards, sand_cards, wax_cards, wood_cards;

	// Lays out the level's cards off screen (the deal moves them to iks/igrek), face up when data or nothing covers them.
	public Card[] AddCards(List<CardProperties> props, string[] faces, GameObject card_cont_pf, bool wild_cards_on) {
		int n = props.Count;
		_cards = new Card[n];
		key_cards = new List<Card>();
		cobweb_cards = new List<int>();
		ice_cards = new List<int>();
		infected_cards = new List<int>();
		sand_cards = new List<int>();
		wax_cards = new List<int>();
		wood_cards = new List<int>();
		// over[i] counts the cards that list card i as a child, meaning they lie on top of it.
		// Child ids outside 0..n−1 are ignored.
		int[] over = new int[n];
		foreach (CardProperties p in props) {
			foreach (int child in p.childs_ids) {
				if (child >= 0 && child < n) over[child]++;
			}
		}
		int goals = 0;
		max_depth = min_depth;
		for (int i = 0; i < n; i++) {
			CardProperties p = props[i];
			GameObject go = NGUITools.AddChild(gameObject, card_cont_pf);
			go.name = "card_" + i;
			go.transform.localPosition = new Vector3(p.iks, -900f, 0f);
			Card c = go.GetComponent<Card>();
			_cards[i] = c;
			c.id = i;
			c.killed = false;
			c.iks = p.iks;
			c.igrek = p.igrek;
			c.rot = p.rot;
			c.depth = p.depth;
			c.childs_ids = new List<int>(p.childs_ids);
			c.AddCardFace(faces[i]);
			c.Over_cards = over[i];
			c.initially_face_visible = p.face_up;
			// Card i is shown when the data marks it face up or nothing covers it. It is playable
			// only when nothing covers it.
			c.ShowFace(p.face_up || over[i] == 0);
			if (over[i] == 0) c.Activate(); else c.Deactivate();
			if (p.goal) { c.turnGoal(true); goals++; }
			if (p.wild_card && wild_cards_on) c.WildMode(true);
			if (p.wax_mode) { c.TurnWax(true); wax_cards.Add(i); }
			if (p.infected_mode) { c.TurnInfected(true); infected_cards.Add(i); }
			if (p.sand_mode) { c.TurnSand(true); sand_cards.Add(i); }
			if (p.ice_mode) { c.TurnIce(true); ice_cards.Add(i); }
			if (p.cobweb_mode) { c.TurnCobweb(true); cobweb_cards.Add(i); }
			if (p.wood_mode) { c.TurnWood(0, true); wood_cards.Add(i); }
			c.TurnWaxCure(p.wax_cure);
			c.TurnInfectedCure(p.infected_cure);
			c.TurnSandCure(p.sand_cure);
			c.TurnIceCure(p.ice_cure);
			// drawn in the order of the layers, then of the list
			int rank = 0;
			// The rank is the card's place when sorting by depth, then by list order, so every
			// card gets a distinct rank. Example: depths 2, 1, 2 give ranks 1, 0, 2.
			for (int j = 0; j < n; j++) {
				if (props[j].depth < p.depth || (props[j].depth == p.depth && j < i)) rank++;
			}
			c.SetDepth(min_depth + rank * c.delta_depth);
			// Keeps the highest depth any card reports, for whatever is drawn above the table.
			max_depth = Mathf.Max(max_depth, c.max_depth);
		}
		// Counts the goal cards that LevelModel tracks for the goal task. The wood-piece counter
		// is reset to 0 for the new table.
		LevelModel.Instance.active_goal_cards = goals;
		LevelModel.Instance.actual_wood_pieces = 0;
		if (task_info != null) task_info.table_cards = this;
		return _cards;
	}

	// not played and face down
	public List<Card> HiddenCards() {
		List<Card> res = new List<Card>();
		foreach (Card c in _cards) {
			if (!c.killed && !c.face_visible) res.Add(c);
		}
		return res;
	}
}
