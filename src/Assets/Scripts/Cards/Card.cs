/*
 * Keeps a card's state as a face, a color, a wood count, an active flag and a list of string
 * marks, and every change made through Mark ends in Refresh, which rewrites the front sprite's
 * name and the value label's text. Clicks pass through OnClick to the MouseOver event only when
 * the card may be played. Covering works as a counter: AddCoveringCard raises it and deactivates
 * the card, and UncoverCard lowers it and, at zero, shows the face and activates the card.
 * Animations use NGUI tweens, iTween and effect prefabs spawned beside the card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A card on the table, in the deck, in a slot or in the joker container (on the card prefab with a BoxCollider).
// Its obstacles, goal, key, booster... are marks; a table card can be played while it is uncovered and not blocked.
public class Card : MonoBehaviour {
	public delegate void SendClick(Card c);
	/// <summary>
	/// OnClick does nothing while this event has no subscriber.
	/// </summary>
	public event SendClick MouseOver;

	public UISprite card_front_pf;
	public UILabel value_lbl;
	public CardMatchAnim card_match_anim_pf;
	public CardDisapAnim card_disap_anim_pf;
	public CobwebAnim cobweb_anim_pf;

	/// <summary>
	/// StartAnimation tweens the card to iks, igrek and turns it to rot around z.
	/// </summary>
	[HideInInspector] public int id;
	[HideInInspector] public float iks, igrek, rot;
	[HideInInspector] public int depth;
	[HideInInspector] public bool killed, face_visible, initially_face_visible, _ib_mode;
	[HideInInspector] public string booster;
	[HideInInspector] public TableWithCards table;
	[HideInInspector] public List<int> childs_ids = new List<int>();
	/// <summary>
	/// SetDepth sets max_depth to min_depth plus this value, and puts the front sprite at min_depth
	/// + 1 and the label at min_depth + 2.
	/// </summary>
	public int delta_depth = 10;
	[HideInInspector] public int min_depth, max_depth, prev_min_depth;

	/// <summary>
	/// IsClean also counts the cure marks, so a card carrying only a cure mark is not clean.
	/// </summary>
	static readonly string[] OBSTACLES = { "wax", "wax_cure", "infected", "infected_cure", "sand", "sand_cure", "ice", "ice_cure", "cobweb", "wood" };
	/// <summary>
	/// A _color of -1 means no color yet; the first AddCardFace picks one from 0 to 3.
	/// </summary>
	string _face = string.Empty;
	int _color = -1, _wood;
	bool _active;
	/// <summary>
	/// Mark removes a name before it adds it, so each mark appears at most once.
	/// </summary>
	List<string> _marks = new List<string>();

	// covering cards still lying on this one
	public int Over_cards { get; set; }

	// uncovered and not blocked by wax, infection, sand, ice or wood planks
	public bool activated {
		// For example, an uncovered card with only "goal" is playable; with _wood at 2 it is not.
		get { return _active && !Has("wax") && !Has("infected") && !Has("sand") && !Has("ice") && _wood < 1; }
	}

	void OnClick() {
		BoxCollider bc = GetComponent<BoxCollider>();
		if (killed || MouseOver == null || (bc != null && !bc.enabled) || LevelModel.Instance.is_paused) return;
		// A card with no table, such as a deck or slot card, skips the activation check.
		if (table != null && !activated) return;
		MouseOver(this);
	}

	bool Has(string m) { return _marks.Contains(m); }

	void Mark(string m, bool on) {
		_marks.Remove(m);
		if (on) _marks.Add(m);
		Refresh();
	}

	void Refresh() {
		if (card_front_pf != null) {
			// For example, face "K" with color 2 gives sprite "K_2".
			card_front_pf.spriteName = _face + "_" + _color;
			card_front_pf.enabled = face_visible;
		}
		// Trim drops the leading space when the face is hidden, so a hidden card with goal and wax
		// reads "goal wax".
		if (value_lbl != null) value_lbl.text = ((face_visible ? _face : string.Empty) + " " + string.Join(" ", _marks.ToArray())).Trim();
	}

	#region face
	public void AddCardFace(string face) {
		_face = face;
		if (_color < 0) _color = Random.Range(0, 4);
		Refresh();
	}
	public string getFace() { return _face; }
	public int getColor() { return _color; }
	public void ApplyColor(int color) { _color = color; Refresh(); }
	// animated/third flag: the flip is instant here
	public void ShowFace(bool face_up, bool animated = false, bool b = false) { face_visible = face_up; Refresh(); }
	public void UncoverPartMode(bool b) { Mark("peek", b); }
	public void GrayMe(bool b) { Mark("gray", b); }
	public void BlackMe(bool b) { Mark("black", b); }
	public void TurnHighlight(bool b) { Mark("highlight", b); }
	public MainCardProperties GetMainProperties() {
		MainCardProperties mcp = new MainCardProperties();
		mcp.face = _face;
		mcp.color = _color;
		return mcp;
	}
	public void SetMainProperties(MainCardProperties mcp) { _face = mcp.face; _color = mcp.color; Refresh(); }
	#endregion

	#region table
	public void Activate() { _active = true; }
	public void Deactivate() { _active = false; }
	public void UncoverCard() {
		// Clamped at zero. With two covering cards, the first call leaves the card hidden and the
		// second shows it.
		Over_cards = Mathf.Max(0, Over_cards - 1);
		if (Over_cards == 0) {
			ShowFace(true);
			Activate();
		}
	}
	public int AddCoveringCard() {
		Over_cards++;
		Deactivate();
		return Over_cards;
	}
	public void SetDepth(int my_depth) {
		prev_min_depth = min_depth;
		min_depth = my_depth;
		max_depth = my_depth + delta_depth;
		if (card_front_pf != null) card_front_pf.depth = my_depth + 1;
		if (value_lbl != null) value_lbl.depth = my_depth + 2;
	}
	public bool Goal() { return Has("goal"); }
	public void turnGoal(bool b) { Mark("goal", b); }
	public bool Key { get { return Has("key"); } }
	public void KeyMode(bool b) { Mark("key", b); }
	public bool IsKeyMode() { return Key; }
	public bool Wild() { return Has("wild"); }
	public void WildMode(bool b) { Mark("wild", b); }
	public void SetBooster(string booster_name) {
		booster = booster_name;
		// The "booster" mark follows whether a booster name is set.
		Mark("booster", !string.IsNullOrEmpty(booster_name));
	}
	public void ViewfinderMode(bool on, bool animated) { Mark("viewfinder", on); }
	public bool IsClean() {
		foreach (string m in OBSTACLES) {
			if (Has(m)) return false;
		}
		return true;
	}
	#endregion

	#region obstacles
	public bool Cobweb() { return Has("cobweb"); }
	public void TurnCobweb(bool b) { Mark("cobweb", b); }
	public void CureCobweb() {
		if (!Cobweb()) return;
		Mark("cobweb", false);
		GameObject go = Spawn(cobweb_anim_pf);
		// The spawned animation is told which card it cures.
		if (go != null) go.GetComponent<CobwebAnim>().card_to_cure = this;
	}
	public bool Wax_cure() { return Has("wax_cure"); }
	public void TurnWaxCure(bool b) { Mark("wax_cure", b); }
	public void TurnWax(bool b) { Mark("wax", b); }
	public void CureWax() { Mark("wax", false); }
	public bool Infected_cure() { return Has("infected_cure"); }
	public void TurnInfectedCure(bool b) { Mark("infected_cure", b); }
	public void TurnInfected(bool b) { Mark("infected", b); }
	public void CureInfected() { Mark("infected", false); }
	public bool Sand_cure() { return Has("sand_cure"); }
	public void TurnSandCure(bool b) { Mark("sand_cure", b); }
	public void TurnSand(bool b) { Mark("sand", b); }
	public void CureSand() { Mark("sand", false); }
	public bool Ice_cure() { return Has("ice_cure"); }
	public void TurnIceCure(bool b) { Mark("ice_cure", b); }
	/// <summary>
	/// Setting or clearing ice also removes the crack.
	/// </summary>
	public void TurnIce(bool b) { Mark("ice", b); Mark("ice_cracked", false); }
	// ice breaks in two steps: a cure card cracks it, the next (or a final cure) breaks it
	public void CureIce(string mode, bool final_cure) {
		if (!Has("ice")) return;
		// A first cure in any mode but "all" only cracks the ice; a second cure, or a final one,
		// removes it.
		if (final_cure || mode == "all" || Has("ice_cracked")) TurnIce(false);
		else Mark("ice_cracked", true);
	}
	// wood: planks numbered 1..4 lie on the card, it is blocked while one is left
	public void TurnWood(int pieces, bool on) {
		// _wood holds the highest plank number. AddWood raises it, and CureWood(3) turns 4 into 2;
		// the card stays blocked while the number is at least 1.
		_wood = on ? pieces : 0;
		Mark("wood", on);
	}
	public void AddWood(int piece) { if (Has("wood")) _wood = Mathf.Max(_wood, piece); }
	public void CureWood(int piece) { if (Has("wood")) _wood = Mathf.Min(_wood, piece - 1); }
	/// <summary>
	/// After the delay, NoWood clears both the count and the mark.
	/// </summary>
	public void CureAllWood(float delay) { Invoke("NoWood", delay); }
	void NoWood() { TurnWood(0, false); }
	#endregion

	#region animations
	// the deal: flies from where it lies to its place on the table
	public void StartAnimation(float delay, bool last) {
		transform.localRotation = Quaternion.Euler(0f, 0f, rot);
		TweenPosition tp = TweenPosition.Begin(gameObject, AppConfig.Instance.Start_single_card_animation_duration, new Vector3(iks, igrek, 0f));
		tp.delay = delay;
		tp.onFinished += Dealt;
	}
	/// <summary>
	/// The delay is reset to zero so a later Begin on the same tweener does not wait again.
	/// </summary>
	void Dealt(UITweener tween) {
		tween.onFinished -= Dealt;
		tween.delay = 0f;
	}
	public void ShakeMe() {
		Hashtable settings = new Hashtable();
		settings.Add("amount", new Vector3(0.15f, 0.15f, 0f));
		settings.Add("time", 0.5f);
		iTween.PunchScale(gameObject, settings);
	}
	// falls off the table and hides
	public void FallDown(float time) {
		// The card drops by one screen height in world units, and Fallen then deactivates it.
		TweenPosition.Begin(gameObject, time, transform.localPosition - new Vector3(0f, Screen.height * AppConfig.Instance.pixelSize, 0f)).onFinished += Fallen;
	}
	void Fallen(UITweener tween) {
		tween.onFinished -= Fallen;
		NGUITools.SetActive(gameObject, false);
	}
	public void CardMatchAnim() { Spawn(card_match_anim_pf); }
	// end of level: vanishes in a puff (the card stays "not killed" for the bonus count)
	public void CardDisap(bool from_deck = false, int anim_depth = 0, bool destroy_me = false) {
		// The effect is spawned first, while the card still has its parent and position.
		Spawn(card_disap_anim_pf);
		if (destroy_me) {
			Destroy(gameObject);
		} else {
			NGUITools.SetActive(gameObject, false);
		}
	}
	GameObject Spawn(Component pf) {
		// Returns null when there is no prefab or no parent; the clone is placed at the card's
		// local position and destroyed after 3 seconds.
		if (pf == null || transform.parent == null) return null;
		GameObject go = NGUITools.AddChild(transform.parent.gameObject, pf.gameObject);
		go.transform.localPosition = transform.localPosition;
		Destroy(go, 3f);
		return go;
	}
	#endregion
}
