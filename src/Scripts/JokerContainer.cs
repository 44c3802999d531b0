using UnityEngine;
using System.Collections.Generic;

// The jokers beside the deck ("JO", colour 3): a click on one raises JokerSelected; the deck then uses it up.
public class JokerContainer : MonoBehaviour {
	public delegate void SendEvent(Card joker);
	public event SendEvent JokerSelected;

	public GameObject card_cont_pf;
	public int start_jokers = 1;
	[HideInInspector] public int min_depth;
	[HideInInspector] public int available_jokers, number_of_used_jokers;

	List<Card> _jokers = new List<Card>();

	public void InitMe() {
		available_jokers = 0;
		number_of_used_jokers = 0;
		for (int i = 0; i < start_jokers; i++) {
			AddJoker();
		}
	}

	public void AddJoker() {
		Card c = null;
		// a used joker's card is shown again before a new one is made
		for (int i = 0; i < _jokers.Count && c == null; i++) {
			if (!_jokers[i].gameObject.activeSelf) c = _jokers[i];
		}
		if (c == null) {
			GameObject go = NGUITools.AddChild(gameObject, card_cont_pf);
			go.name = "joker";
			c = go.GetComponent<Card>();
			c.AddCardFace("JO");
			c.ApplyColor(3);
			c.ShowFace(true);
			c.MouseOver += Selected;
			_jokers.Add(c);
		}
		c.killed = false;
		NGUITools.SetActive(c.gameObject, true);
		c.transform.localPosition = new Vector3(available_jokers * 20f * AppConfig.Instance.dialogsMulty, 0f, 0f);
		c.SetDepth(min_depth + available_jokers * c.delta_depth);
		available_jokers++;
	}

	void Selected(Card c) {
		if (JokerSelected != null) JokerSelected(c);
	}

	// the last shown joker goes away
	public void RemoveJoker() {
		if (available_jokers < 1) return;
		available_jokers--;
		number_of_used_jokers++;
		for (int i = _jokers.Count - 1; i >= 0; i--) {
			if (_jokers[i].gameObject.activeSelf) {
				NGUITools.SetActive(_jokers[i].gameObject, false);
				break;
			}
		}
	}

	// the last used joker comes back
	public void UndoMove() {
		if (number_of_used_jokers < 1) return;
		number_of_used_jokers--;
		AddJoker();
	}
}
