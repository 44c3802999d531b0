/*
 * Manages a face-down draw pile with up to three open slots. buildMe creates the cards through
 * DeckCardsContainer, puts the top card into slot 1 and wires every card's MouseOver event to
 * NextCard. _selected_card_id is the index in _cards of the current top of the pile; it counts
 * down as cards are dealt and reaches -1 when the pile is empty, and only the card at that index
 * keeps its BoxCollider enabled. Each NextCard deals into slot 1 and into each opened extra slot,
 * then raises NextCardEv with the open faces, and raises DeckFinished once the pile runs out.
 * buildMe must run before the other methods, because it fetches the counter label and the Slot
 * components they use.
 */
using UnityEngine;
using System.Collections.Generic;


public class DeckBlitz : MonoBehaviour {
	public GameObject deck_cards_container;
	public GameObject deck_highlight;
	public GameObject card_cont_pf;
	public GameObject deck_counter_txt_go;
	public GameObject deck_counter_go;
	public GameObject slot_go;
	public GameObject slot_2_go;
	public GameObject slot_3_go;
	public PopUpsControllerGame pop_ups_controller_game;

	/// <summary>
	/// min_depth is handed to DeckCardsContainer in buildMe; max_depth is overwritten there with
	/// slot 3's upper depth bound.
	/// </summary>
	public int min_depth;
	public int max_depth;

	private GameObject _c1;
	private int _cards_quantity = 5;
	/// <summary>
	/// Slots 2 and 3 start closed and OpenSlot opens them in that order; only open slots receive
	/// cards, report faces or take part in matching.
	/// </summary>
	private bool _slot_2_opened;
	private bool _slot_3_opened;
	private List<Card> _cards;
	/// <summary>
	/// Index into _cards of the current top card; -1 means the pile is empty.
	/// </summary>
	private int _selected_card_id;
	private TweenPosition _tp;
	private Slot _slot_cs;
	private Slot _slot_2_cs;
	private Slot _slot_3_cs;
	private UILabel _deck_counter_txt;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Raised after every deal with the faces of all open slots.
	/// </summary>
	public delegate void SendEvent (NextCardEventArgs event_data);
	public event SendEvent NextCardEv;

	/// <summary>
	/// Raised by OpenSlot after a slot opens.
	/// </summary>
	public delegate void SendEvent_2 (NextCardEventArgs event_data);
	public event SendEvent_2 OpenCardReplaced;

	/// <summary>
	/// Raised when the last card leaves the pile.
	/// </summary>
	public delegate void SendEvent_3 ();
	public event SendEvent_3 DeckFinished;



	/// <summary>
	/// gameplay_mode is not read here. The counter first shows the full count, then drops by one
	/// when the top card goes into slot 1: with 5 values, the index goes from 4 to 3 and the label
	/// shows 4.
	/// </summary>
	public void buildMe(string[] cards_values, string gameplay_mode="puzzle"){
		_deck_counter_txt = deck_counter_txt_go.GetComponent<UILabel>();
		_deck_counter_txt.text = string.Empty + cards_values.Length;
		_cards_quantity = cards_values.Length;
		_selected_card_id = _cards_quantity - 1;

		DeckCardsContainer dcc_cs = deck_cards_container.GetComponent<DeckCardsContainer>();
		dcc_cs.min_depth = min_depth;
		_cards = dcc_cs.AddCards(cards_values, card_cont_pf);

		Card c;
		for(int i=0; i<_cards_quantity; i++){
			c = _cards[i];
			// Every card reports to NextCard, but only the top card keeps its collider enabled.
			c.MouseOver += NextCard;
		}
		TurnHighlight(false);

		_slot_2_opened =false;
		_slot_3_opened =false;

		// Slots sit 75 units apart to the right of the pile, and each gets the depth range just
		// above the pile's highest card, 100 deep.
		slot_go.transform.localPosition = new Vector3(75f, 0f, 0f);
		_slot_cs = slot_go.GetComponent<Slot>();
		_slot_cs.Init(card_cont_pf);
		_slot_cs.min_depth = dcc_cs.max_depth;
		_slot_cs.max_depth = dcc_cs.max_depth + 100;

		slot_2_go.transform.localPosition = new Vector3(150f, 0f, 0f);
		_slot_2_cs = slot_2_go.GetComponent<Slot>();
		_slot_2_cs.Init(card_cont_pf);
		_slot_2_cs.min_depth = dcc_cs.max_depth;
		_slot_2_cs.max_depth = dcc_cs.max_depth + 100;


		slot_3_go.transform.localPosition = new Vector3(225f, 0f, 0f);
		_slot_3_cs = slot_3_go.GetComponent<Slot>();
		_slot_3_cs.Init(card_cont_pf);
		_slot_3_cs.min_depth = dcc_cs.max_depth;
		_slot_3_cs.max_depth = dcc_cs.max_depth + 100;

		// The opening card is placed in slot 1 without the move animation that NextCardCore uses.
		c = _cards[_selected_card_id];
		_slot_cs.AddCard(c.getFace(), c.getColor());
		BoxCollider bc = c.GetComponent<BoxCollider>();
		bc.enabled = false;

		NGUITools.SetActive(c.gameObject, false);
		_selected_card_id--;
		_deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

		// The next card is enabled only if one is left; a one-card deck leaves the pile empty
		// here.
		if(_selected_card_id > -1)
		{
			c = _cards[_selected_card_id];
			bc = c.GetComponent<BoxCollider>();
			bc.enabled = true;
		}
		max_depth = _slot_3_cs.max_depth;
	}

	/// <summary>
	/// A null selected_card turns off check_missed_move in the raised event; reset_series is always
	/// true here.
	/// </summary>
	private void NextCard(Card selected_card){
		bool reset_series = true;

		pop_ups_controller_game.Audio_Source.PlayOneShot(pop_ups_controller_game.next_card_audio);

		// Slot 1 always takes a card, and each open extra slot takes one more while cards remain,
		// so with both extra slots open one call can deal three cards.
		NextCardCore(_slot_cs);
		if(_slot_2_opened && _selected_card_id > -1){
			NextCardCore(_slot_2_cs);
		}
		if(_slot_3_opened && _selected_card_id > -1){
			NextCardCore(_slot_3_cs);
		}
		// DeckFinished is raised before NextCardEv within the same call.
		if(_selected_card_id == -1 && DeckFinished != null){
			DeckFinished();
		}

		NextCardEventArgs ncea = new NextCardEventArgs();
		ncea.cards_values = OpenCardsValues();
		ncea.check_missed_move = true;
		ncea.reset_series = reset_series;
		if(selected_card == null){
			ncea.check_missed_move = false;
		}
		if(NextCardEv != null)
			NextCardEv(ncea);
	} //NextCard


	/// <summary>
	/// Expects _selected_card_id to be 0 or more. card_move is the top card's local position minus
	/// the slot's: a card at (0,0,0) and slot 2 at (150,0,0) give (-150,0,0), which AddCardAndMove
	/// receives with depth 0. The deck card is then hidden, the index moves down, and the next card
	/// becomes clickable.
	/// </summary>
	private void NextCardCore(Slot slot_blitz){
		Card c = _cards[_selected_card_id];
		BoxCollider bc = c.GetComponent<BoxCollider>();
		bc.enabled = false;
		
		Vector3 card_deck_local = slot_blitz.gameObject.transform.localPosition - c.transform.localPosition;
		Vector3 card_move = -(card_deck_local);

		slot_blitz.AddCardAndMove(c.getFace(), c.getColor(), card_move, 0);
		NGUITools.SetActive(c.gameObject,false);
		_selected_card_id--;

		_deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

		if(_selected_card_id > -1)
		{
			c = _cards[_selected_card_id];
			bc = c.GetComponent<BoxCollider>();
			bc.enabled = true;
		}
	} //NextCardCore


	public void TurnHighlight(bool b){
		NGUITools.SetActive(deck_highlight, b);
	}


	/// <summary>
	/// Returns the first slot, in the order 1, 2, 3, whose open face CompareCards accepts, or 0 if
	/// none matches; slots 2 and 3 count only while open.
	/// </summary>
	public int CheckComparedCards(Card compared_card){
		int i = 0;
		CardOperations co = new CardOperations();
		if(co.CompareCards(compared_card.getFace(), _slot_cs.OpenCardFace())){
			i = 1;
		}else{
			if(_slot_2_opened && co.CompareCards(compared_card.getFace(), _slot_2_cs.OpenCardFace())){
				i = 2;
			}
		}
		if(_slot_3_opened && i == 0 && co.CompareCards(compared_card.getFace(), _slot_3_cs.OpenCardFace())){			
			i = 3;
		}
		return i;
	}
	/// <summary>
	/// Any id other than 1, 2 or 3 yields a zero vector.
	/// </summary>
	public Vector3 SlotLocalPosition(int id){
		Vector3 v = new Vector3();
		if(id == 1){
			v = slot_go.transform.localPosition;
		}else if(id == 2){
			v = slot_2_go.transform.localPosition;
		}
		else if (id == 3)
		{
			v = slot_3_go.transform.localPosition;
		}
		return v;
	}
	/// <summary>
	/// Always targets slot 1, with no animation.
	/// </summary>
	public void AddCardToSlot(Card c){
		Slot s = slot_go.GetComponent<Slot>();
		s.AddCard(c.getFace(), c.getColor());
	}
	/// <summary>
	/// Any slot_id other than 2 or 3 selects slot 1.
	/// </summary>
	public void AddAndMoveCardToSlot(Card c, Vector3 start_position, int slot_id, int card_depth){
		Slot s = slot_go.GetComponent<Slot>();
		if(slot_id == 2){
			s = slot_2_go.GetComponent<Slot>();
		}
		else if (slot_id == 3)
		{
			s = slot_3_go.GetComponent<Slot>();
		}
		s.AddCardAndMove(c.getFace(), c.getColor(), start_position, card_depth);
	}

	/// <summary>
	/// The container inserts the new cards at the front of the list it shares with this class,
	/// below the remaining cards. The first cards.Length entries are therefore the new cards, and
	/// only they still need the NextCard subscription.
	/// </summary>
	public void ExtraCards(string[] cards, int[] cards_colors){		
		DeckCardsContainer dcc_cs = deck_cards_container.GetComponent<DeckCardsContainer>();
		_cards = dcc_cs.AddExtraCards(cards, cards_colors, _selected_card_id);

		Card c;
		for(int i=0; i<cards.Length; i++){
			c = _cards[i];
			c.MouseOver += NextCard;
		}

		if(_selected_card_id < 0){
			_deck_counter_txt.text = string.Empty + cards.Length;
		}else{
			_deck_counter_txt.text = string.Empty + (cards.Length + (_selected_card_id + 1));
		}
		// The same top card is kept: with index 2 and 4 new cards, the index becomes 6. From an
		// empty pile (-1) it becomes 3, which is the last new card.
		_selected_card_id += cards.Length;
	}

	/// <summary>
	/// Slot 3 only opens after slot 2, so list position i always belongs to slot id i+1 as returned
	/// by CheckComparedCards.
	/// </summary>
	public List<string> OpenCardsValues()
	{
		List<string> cv = new List<string>();
		cv.Add(_slot_cs.OpenCardFace());
		if(_slot_2_opened){
			cv.Add(_slot_2_cs.OpenCardFace());
		}
		if(_slot_3_opened){
			cv.Add(_slot_3_cs.OpenCardFace());
		}
		return cv;
	}

	/// <summary>
	/// Returns the top index, which is one less than the number the counter shows and -1 for an
	/// empty pile.
	/// </summary>
	public int NumberOfRemainingCards(){
		return _selected_card_id;
	}


	/// <summary>
	/// Opens slot 2, or slot 3 if slot 2 is already open, and deals that slot a card if any remain;
	/// once both slots are open, a call only re-raises OpenCardReplaced.
	/// </summary>
	public void OpenSlot(){
		if(!_slot_2_opened){
			_slot_2_opened = true;
			if(_selected_card_id > -1){
				NextCardCore(_slot_2_cs);
			}
		}
		else if(!_slot_3_opened){
			_slot_3_opened = true;
			if(_selected_card_id > -1){
				NextCardCore(_slot_3_cs);
			}
		}

		NextCardEventArgs ncea = new NextCardEventArgs();
		ncea.cards_values = OpenCardsValues();
		if(OpenCardReplaced != null)
			OpenCardReplaced(ncea);
	}


	public void StartWithJoker(){
		_slot_cs.ChangeOpenCard("JO");
	}

	/// <summary>
	/// Takes effect only when buildMe runs afterwards, since buildMe passes min_depth to the
	/// container.
	/// </summary>
	public void SetDepth(int my_depth){
		min_depth = my_depth;
	}
}
