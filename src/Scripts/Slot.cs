using UnityEngine;
using System.Collections.Generic;

// The open pile beside the deck: the top card is the one table cards are matched against.
// With the save-card booster the top card can be put aside (click it) and played back later (click the saved card).
public class Slot : MonoBehaviour {
	public delegate void SendEvent(GameEventArgs gea);
	public event SendEvent SaveCardMove;

	public int min_depth, max_depth;

	GameObject _card_cont_pf;
	List<Card> _cards = new List<Card>();
	Card _saved;
	bool _save_mode;

	public void Init(GameObject card_cont_pf) {
		_card_cont_pf = card_cont_pf;
	}

	Card NewCard(string face, int color, Vector3 position) {
		GameObject go = NGUITools.AddChild(gameObject, _card_cont_pf);
		go.transform.localPosition = position;
		Card c = go.GetComponent<Card>();
		c.killed = false;
		c.ApplyColor(color);
		c.AddCardFace(face);
		c.ShowFace(true);
		c.MouseOver += CardClicked;
		return c;
	}

	// only the top two cards are kept shown, the top one above
	void Push(Card c) {
		if (_cards.Count > 1) NGUITools.SetActive(_cards[_cards.Count - 2].gameObject, false);
		if (_cards.Count > 0) _cards[_cards.Count - 1].SetDepth(min_depth);
		_cards.Add(c);
		c.SetDepth(min_depth + 50);
		Clickable();
	}

	void Pop() {
		if (_cards.Count < 1) return;
		Destroy(_cards[_cards.Count - 1].gameObject);
		_cards.RemoveAt(_cards.Count - 1);
		if (_cards.Count > 0) _cards[_cards.Count - 1].SetDepth(min_depth + 50);
		if (_cards.Count > 1) NGUITools.SetActive(_cards[_cards.Count - 2].gameObject, true);
		Clickable();
	}

	void Clickable() {
		for (int i = 0; i < _cards.Count; i++) {
			_cards[i].GetComponent<BoxCollider>().enabled = _save_mode && _saved == null && i == _cards.Count - 1;
		}
		if (_saved != null) _saved.GetComponent<BoxCollider>().enabled = true;
	}

	public void AddCard(string face, int color) {
		Push(NewCard(face, color, Vector3.zero));
	}

	// start_position: where the card comes from, in the slot's space
	public void AddCardAndMove(string face, int color, Vector3 start_position, int flight_depth) {
		Card c = NewCard(face, color, start_position);
		Push(c);
		if (flight_depth > 0) c.SetDepth(flight_depth);
		TweenPosition.Begin(c.gameObject, 0.3f, Vector3.zero).onFinished += Landed;
	}

	void Landed(UITweener tween) {
		tween.onFinished -= Landed;
		Card c = tween.GetComponent<Card>();
		if (_cards.Count > 0 && c == _cards[_cards.Count - 1]) c.SetDepth(min_depth + 50);
	}

	public Card OpenCard() { return _cards.Count > 0 ? _cards[_cards.Count - 1] : null; }
	public string OpenCardFace() { return _cards.Count > 0 ? OpenCard().getFace() : string.Empty; }
	public int OpenCardsQuantity() { return _cards.Count; }
	public void ChangeOpenCard(string face) { if (_cards.Count > 0) OpenCard().AddCardFace(face); }
	// a cobweb match consumes the open card
	public void DoublePlayCard() { Pop(); }
	public void UndoMove() { Pop(); }

	public void SaveCardMode(bool b) {
		_save_mode = b;
		Clickable();
	}

	void CardClicked(Card c) {
		GameEventArgs gea = new GameEventArgs();
		gea.selected_card = c;
		if (c == _saved) {
			// the saved card becomes the open card again
			_saved = null;
			Destroy(c.gameObject);
			AddCardAndMove(c.getFace(), c.getColor(), c.transform.localPosition, 0);
			gea.type = "use";
		} else if (_save_mode && _saved == null && c == OpenCard()) {
			// the open card is put aside, the one below is open again
			_saved = NewCard(c.getFace(), c.getColor(), c.transform.localPosition);
			_saved.gameObject.name = "saved_card";
			TweenPosition.Begin(_saved.gameObject, 0.3f, new Vector3(0f, AppConfig.Instance.card_height * 1.1f, 0f));
			Pop();
			gea.type = "save";
		} else {
			return;
		}
		if (SaveCardMove != null) SaveCardMove(gea);
	}
}
