using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Incidental boosters: every level.i_b_moves played cards, with chance i_b_percent[0] %, a bonus lands on a playable card.
// It is positive with chance i_b_percent[1] %, and a deck one (extra cards / take away cards) rather than a flip one
// (goblin: uncover cards / anti goblin: hide cards) with chance i_b_percent[2] %. Playing the card fires a positive bonus
// (a negative one is defused); after i_b_time seconds the bonus leaves, firing a negative one.
public class IncidentalBoosterController : MonoBehaviour {
	public delegate void SendEvent(GameEventArgs gea);
	public event SendEvent IBAction;

	public IncidentalBoosterIcon ib_icon_pf;

	Card _card;
	GameObject _icon;
	string _type;
	bool _pause, _positive;
	int _moves;
	float _time;

	public Card I_b_card { get { return _card; } }
	public bool Pause { set { _pause = value; } get { return _pause; } }

	public void IncreaseCounter() {
		LevelVO level = LevelModel.Instance.level;
		// One bonus at a time, puzzle mode only, and i_b_moves below 1 turns it off. With
		// i_b_moves 5 the fifth play rolls, and the counter restarts on every roll, hit or miss.
		if (_card != null || level.mode != "puzzle" || level.i_b_moves < 1 || ++_moves < level.i_b_moves) return;
		_moves = 0;
		// With i_b_percent[0] 30, a bonus lands in 30 of 100 rolls.
		if (Random.Range(0, 100) >= level.i_b_percent[0]) return;
		TableCardsContainer tcc = (TableCardsContainer)FindObjectOfType(typeof(TableCardsContainer));
		List<Card> cards = new List<Card>();
		foreach (Card c in tcc.VisibleCards()) {
			// Only playable, obstacle-free, non-goal cards without a booster.
			if (c.activated && c.IsClean() && !c.Goal() && string.IsNullOrEmpty(c.booster)) cards.Add(c);
		}
		// With no candidate, the next chance comes after another i_b_moves plays.
		if (cards.Count < 1) return;
		_card = cards[Random.Range(0, cards.Count)];
		_card._ib_mode = true;
		_positive = Random.Range(0, 100) < level.i_b_percent[1];
		bool deck = Random.Range(0, 100) < level.i_b_percent[2];
		_type = _positive ? (deck ? AppConfig.BOOST_EXTRA_CARDS : AppConfig.BOOST_GOBLIN) : (deck ? AppConfig.BOOST_TAKE_AWAY_CARDS : AppConfig.BOOST_ANTI_GOBLIN);
		_time = 0f;
		if (ib_icon_pf != null) _icon = NGUITools.AddChild(_card.gameObject, ib_icon_pf.gameObject);
	}

	void Update() {
		// The timer stops during either pause.
		if (_card == null || _pause || LevelModel.Instance.is_paused) return;
		_time += Time.deltaTime;
		// On timeout only a negative bonus fires.
		if (_time >= LevelModel.Instance.level.i_b_time) Finish(!_positive);
	}

	// the bonus card was played
	public void ExecuteBonus() {
		if (_card != null) Finish(_positive);
	}

	void Finish(bool fire) {
		// The card and icon are released whether or not anything fires. _card must be set.
		if (fire && IBAction != null) {
			GameEventArgs gea = new GameEventArgs();
			gea.type = _type;
			IBAction(gea);
		}
		_card._ib_mode = false;
		_card = null;
		if (_icon != null) Destroy(_icon);
	}

	public void ShakeMe() {
		if (_icon == null) return;
		Hashtable settings = new Hashtable();
		settings.Add("amount", new Vector3(0.3f, 0.3f, 0f));
		settings.Add("time", 0.5f);
		iTween.PunchScale(_icon, settings);
	}
}
