/*
 * Runs a draw pile of Card objects and up to three open slots that drawn cards fly into. buildMe
 * fills the pile through DeckCardsContainer, hooks every card's MouseOver to NextCardClick and
 * opens the top card into slot_1. Clicks go to the puzzle path (one slot, move history, task
 * checks) or the blitz path (one card into each opened slot). Every draw path lowers
 * _selected_card_id, the index of the top card, rewrites the counter as that index plus one, and
 * turns on the collider of the new top card only. Listeners learn of draws, replaced open cards,
 * an empty pile and undone wild cards through the four events, and UndoMove reverses moves by
 * popping the string tags that the move methods push.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Deck : MonoBehaviour {
	public Game game; 
	public GameObject flying_points_pf, deck_cards_container;
	public GameObject joker_container;
	public UISprite deck_highlight;
	public GameObject card_cont_pf, deck_counter_txt_go, deck_counter_go;
	public Slot slot_1, slot_2, slot_3;
	public TaskInfo task_info;
	public PopUpsControllerGame pop_ups_controller_game;
	[HideInInspector]
	public List<Card> _cards;
	[HideInInspector]
	public int _cards_quantity = 5;
	public int min_depth, max_depth; // Is set from Game - used to draw cards in the right order
	public bool joker_used;
	[HideInInspector]
	public int _selected_card_id;
	private GameObject _c1;
	private TweenPosition _tp;
	[HideInInspector]
	public JokerContainer _joker_container_cs;
	[HideInInspector]
	public UILabel _deck_counter_txt;
	/// <summary>
	/// Remembers whether task 1 was last reported as failed, so CheckTask only reports changes
	/// between failed and completed.
	/// </summary>
	bool _task_failed;
	/// <summary>
	/// Stack of move tags that UndoMove pops; it is created in Start, so undo and the puzzle draw
	/// need Start to have run.
	/// </summary>
	List<string> _moves_history;
	/// <summary>
	/// Parallel stacks with the faces and colors of cards removed by NextCardDouble, popped
	/// together by the "cobweb_1" undo.
	/// </summary>
	List<string> _killed_face_history;
	List<int> _killed_colors_history;
	/// <summary>
	/// OpenSlot always opens slot 2 before slot 3; both start closed.
	/// </summary>
	bool _slot_2_opened = false, _slot_3_opened;


    /// <summary>
    /// Occurs when [next card ev].
    /// </summary>
    public event SendEvent NextCardEv;
    public delegate void SendEvent(NextCardEventArgs event_data);

    /// <summary>
    /// Occurs when [open card replaced].
    /// </summary>
    public event SendEvent_2 OpenCardReplaced;
    public delegate void SendEvent_2(NextCardEventArgs event_data);

    /// <summary>
    /// Occurs when [deck finished].
    /// </summary>
    public event SendEvent_3 DeckFinished;
    public delegate void SendEvent_3();

    /// <summary>
    /// Occurs when [wild card collected].
    /// </summary>
    public event SendEvent_4 WildCardCollected;
    public delegate void SendEvent_4(GameEventArgs event_data);


    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start () {
		_moves_history = new List<string>();
		_killed_face_history = new List<string>();
		_killed_colors_history = new List<int>();
		StartCoroutine(SetPositions());
		// Blitz hides the jokers; every other mode hides slots 2 and 3, so only slot_1 is in play
		// there.
		if (LevelModel.Instance.level.mode == "blitz") {
			NGUITools.SetActive(joker_container, false);
		} else {
			NGUITools.SetActive(slot_2.gameObject , false);
			NGUITools.SetActive(slot_3.gameObject , false);
		}
	}


    /// <summary>
    /// Sets the positions.
    /// </summary>
    /// <returns>The positions.</returns>
    private System.Collections.IEnumerator SetPositions() {
		// Waits until the end of the first frame before changing the counter's position and size.
		yield return new WaitForEndOfFrame();
		Vector3 pos = deck_counter_go.transform.localPosition;
		pos.z = -10;
		deck_counter_go.transform.localPosition = pos;
		UISprite bg = deck_counter_go.GetComponentInChildren<UISprite>();
		if (bg != null) {
			// Scales the counter background by 1.5; this runs once per Start, so the scaling does
			// not build up.
			bg.gameObject.transform.localScale *= 1.5f;
		}
	}


    /// <summary>
    /// Builds me.
    /// </summary>
    /// <param name="cards_values">Cards values.</param>
    /// <param name="gameplay_mode">Gameplay mode.</param>
    public void buildMe(string[] cards_values, string gameplay_mode= "puzzle") {
		_task_failed = false;
		_deck_counter_txt = deck_counter_txt_go.GetComponent<UILabel>();
		_deck_counter_txt.text = cards_values.Length.ToString();
		_cards_quantity = cards_values.Length;
		// The last card is the top of the pile.
		_selected_card_id = _cards_quantity - 1;
		DeckCardsContainer deck_comp = deck_cards_container.GetComponent<DeckCardsContainer>(); 
		deck_comp.min_depth = min_depth;
		_cards = deck_comp.AddCards(cards_values, card_cont_pf);
		Card c;
		for (int i = 0; i < _cards_quantity; i++) {
			c = _cards[i];
			c.MouseOver += NextCardClick;
		}
		TurnHighlight(false);
		slot_1.Init(card_cont_pf);
		// Each slot's depth range starts at the container's max_depth and spans 100, so slot cards
		// sort above the pile cards.
		slot_1.min_depth = deck_comp.max_depth;
		slot_1.max_depth = deck_comp.max_depth + 100;
		slot_2.Init(card_cont_pf);
		slot_2.min_depth = deck_comp.max_depth;
		slot_2.max_depth = deck_comp.max_depth + 100;
		slot_3.Init(card_cont_pf);
		slot_3.min_depth = deck_comp.max_depth;
		slot_3.max_depth = deck_comp.max_depth + 100;
		// build open slots
		c = _cards[_selected_card_id];
		slot_1.AddCard(c.getFace(), c.getColor());
		BoxCollider c_box = c.GetComponent<BoxCollider>();
		c_box.enabled = false;
		NGUITools.SetActive(c.gameObject, false);
		_selected_card_id--;
		_deck_counter_txt.text = "" + (_selected_card_id + 1);

		// Makes the new top card clickable if any card is left.
		if (_selected_card_id > -1) {
			c = _cards[_selected_card_id];
			c_box = c.GetComponent<BoxCollider>();
			c_box.enabled = true;
		}

		// jokers settings
		_joker_container_cs = joker_container.GetComponent<JokerContainer>();
		_joker_container_cs.min_depth = deck_comp.max_depth;
		_joker_container_cs.InitMe();
		_joker_container_cs.JokerSelected += NextCardJoker;
		// Reports the top of slot_1's depth range as this deck's max_depth.
		max_depth = slot_1.max_depth;
	}


    /// <summary>
    /// Opens the slot.
    /// </summary>
    public void OpenSlot() {
		// The first call opens slot 2 and the second opens slot 3, each filled from the pile when
		// cards remain. Later calls open nothing but still raise OpenCardReplaced.
		if (!_slot_2_opened) {
			_slot_2_opened = true;
			if (_selected_card_id > -1) {
				NextCardCoreBlitz(slot_2);
			}
		} else if (!_slot_3_opened) {
			_slot_3_opened = true;
			if (_selected_card_id > -1) {
				NextCardCoreBlitz(slot_3);
			}
		}
		NextCardEventArgs einfo = new NextCardEventArgs();
		einfo.cards_values = OpenCardsValues();
        if (OpenCardReplaced != null) {
            OpenCardReplaced(einfo);
        }
    }


    /// <summary>
    /// Nexts the card click.
    /// </summary>
    /// <param name="clicked_card">Clicked card.</param>
    private void NextCardClick(Card clicked_card) {
		// Any mode other than "puzzle" takes the blitz path.
		if (LevelModel.Instance.level.mode == "puzzle") {
			NextCard(clicked_card);
		} else {
			NextCardBlitz(clicked_card);
		}
	}


    /// <summary>
    /// Nexts the card.
    /// </summary>
    /// <param name="selected_card">Selected card.</param>
    /// <param name="reset_series">If set to <c>true</c> reset series.</param>
    private void NextCard(Card selected_card, bool reset_series = true) {

        // Plays the draw sound only when an audio source is set.
        if (pop_ups_controller_game.Audio_Source != null)
        {
            pop_ups_controller_game.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("nextcard"));
        }

        _moves_history.Add("deck");
		// Reads the face that is open now, before the new card covers it, so listeners get it as
		// prev_card_value.
		string card_face = slot_1.OpenCardFace();
		Card card = _cards [_selected_card_id];
		BoxCollider c_box = card.GetComponent<BoxCollider> ();
		c_box.enabled = false;
		_selected_card_id -= 1;
		_deck_counter_txt.text = "" + (_selected_card_id + 1);
		if (_selected_card_id > -1) {
			card = _cards [_selected_card_id];
			c_box = card.GetComponent<BoxCollider> ();
			c_box.enabled = true;
		}
		// Start point of the fly-in, in slot space. Example: slot at (100,0) and card at (-50,0)
		// give (-150,0), the card's spot seen from the slot.
		Vector3 start_position = -(slot_1.transform.localPosition - selected_card.transform.localPosition);
        slot_1.AddCardAndMove(selected_card.getFace(), selected_card.getColor(), start_position, 0);
		NGUITools.SetActive(selected_card.gameObject, false);
        // When the last card has been drawn, clears the highlight and raises DeckFinished, but
        // only if it has listeners.
        if (_selected_card_id == -1 && DeckFinished != null) {
			TurnHighlight(false);
			// hide deck
			DeckFinished();
		}
        
		// Listeners get the drawn face, the face it covered and whether to reset the series;
		// NextCardDouble passes false for the last.
		NextCardEventArgs einfo = new NextCardEventArgs();
		einfo.card_value = selected_card.getFace();
		einfo.prev_card_value = card_face;
		einfo.check_missed_move = true;
		einfo.reset_series = reset_series;
        if (selected_card == null) {
			einfo.check_missed_move = false; 
		}
        if (NextCardEv != null) {
            NextCardEv(einfo);
        }
        // Runs after the event so task 1 sees the lowered card count.
        CheckTask();
	}


    /// <summary>
    /// Nexts the card blitz.
    /// </summary>
    /// <param name="selected_card">Selected card.</param>
    /// <param name="reset_series">If set to <c>true</c> reset series.</param>
    private void NextCardBlitz(Card selected_card, bool reset_series = true) {

        // Blitz draws record no history and do not run CheckTask.
        pop_ups_controller_game.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("nextcard"));

		// open first slot
		NextCardCoreBlitz(slot_1);
		// open second slot
		if (_slot_2_opened && _selected_card_id > -1) {
			NextCardCoreBlitz(slot_2);
		}
		// open third slot
		if (_slot_3_opened && _selected_card_id > -1) {
			NextCardCoreBlitz(slot_3);
		}
        if (_selected_card_id == -1 && DeckFinished != null) {
			// hide deck
			DeckFinished();
		}
		// In blitz, listeners get every open face through cards_values instead of card_value.
		NextCardEventArgs einfo = new NextCardEventArgs();
		einfo.cards_values = OpenCardsValues();
		einfo.check_missed_move = true;
		einfo.reset_series = reset_series;
        if (selected_card == null) {
			einfo.check_missed_move = false; 
		}
        if (NextCardEv != null) {
            NextCardEv(einfo);
        }
	}


    /// <summary>
    /// Nexts the card core blitz.
    /// </summary>
    /// <param name="slot_blitz">Slot blitz.</param>
    private void NextCardCoreBlitz(Slot slot_blitz) {
		// Needs a non-empty pile (_selected_card_id > -1); both callers check this or run on a
		// click on the top card.
		Card card = _cards[_selected_card_id];
		BoxCollider c_box = card.GetComponent<BoxCollider>();
		c_box.enabled = false;
		Vector3 start_position = -(slot_blitz.gameObject.transform.localPosition - card.transform.localPosition);
		slot_blitz.AddCardAndMove(card.getFace(), card.getColor(), start_position, 0);
		NGUITools.SetActive(card.gameObject, false);
		_selected_card_id--;
		_deck_counter_txt.text = "" + (_selected_card_id+1);
		if (_selected_card_id > -1) {
			card = _cards[_selected_card_id];
			c_box = card.GetComponent<BoxCollider>();
			c_box.enabled = true;
		}
	}


    /// <summary>
    /// Nexts the card joker.
    /// </summary>
    /// <param name="joker_card">Joker card.</param>
    private void NextCardJoker(Card joker_card) {
        // Plays a joker only while one is available: records "joker", takes one from the container
        // and flies the card into slot_1 from the container's place.
        if (_joker_container_cs.available_jokers > 0) {
			
			pop_ups_controller_game.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("joker-use"));
			joker_used = true;
			_moves_history.Add("joker");
            _joker_container_cs.RemoveJoker();

            // Maps the joker's local position into slot_1's space by adding the container's
            // position to it.
            Vector3 start_position = joker_card.transform.localPosition - slot_1.transform.localPosition + _joker_container_cs.transform.localPosition;
			slot_1.AddCardAndMove(joker_card.getFace(), joker_card.getColor(), start_position, 0);
            NextCardEventArgs einfo = new NextCardEventArgs();
            einfo.card_value = joker_card.getFace();
            if (OpenCardReplaced != null) {
                OpenCardReplaced(einfo);
            }
        }
		// Task code 5 fails as soon as joker_used is set. This check runs even when no joker was
		// available, since joker_used keeps its earlier value.
		for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
			if (LevelModel.Instance.level.tasks[i] == 5 && joker_used) {
				//cant use jokers in this level
				task_info.TaskFailed(5);
				break;
			}
		}
	}


    /// <summary>
    /// Adds the wild card.
    /// </summary>
    /// <param name="wild_card">Wild card.</param>
    public void NextCardWild(Card wild_card) {
		_moves_history.Add("wild_card");
		// The wild card starts half a screen height above the slot center, converted to UI units
		// with pixelSize.
		Vector3 start_position = new Vector3(0, Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0);
		Slot slot = slot_1.GetComponent<Slot>();
		slot.AddCardAndMove(wild_card.getFace(), wild_card.getColor(), start_position, 0);
		NextCardEventArgs einfo = new NextCardEventArgs();
		einfo.card_value = wild_card.getFace();
		if (OpenCardReplaced != null) {
			OpenCardReplaced(einfo);
		}
	}


    /// <summary>
    /// Nexts the card double.
    /// </summary>
    public void NextCardDouble() {
		// With more than one open card, DoublePlayCard acts on the open card and the removed face
		// and color are kept for undo. Otherwise it draws the next pile card like a click, without
		// resetting the series, which needs a non-empty pile.
		if (slot_1.OpenCardsQuantity() > 1) {
			//double card
			_moves_history.Add("cobweb_1");
			_killed_face_history.Add(slot_1.OpenCardFace());
			_killed_colors_history.Add(slot_1.OpenCard().getColor());
			slot_1.DoublePlayCard();
		} else {
			Card card = _cards[_selected_card_id]; 
			NextCard(card, false);
		}
    }


    /// <summary>
    /// Turns the highlight.
    /// </summary>
    /// <param name="b">If set to <c>true</c> b.</param>
    public void TurnHighlight(bool b) {
		// The highlight is only shown while the pile has cards; the high depth puts it above the
		// cards.
		if (_selected_card_id > -1) {
			deck_highlight.enabled = b;
			deck_highlight.transform.localPosition = Vector3.zero;
			deck_highlight.depth = 99999;
			deck_highlight.MakePixelPerfect();
		} else {
			deck_highlight.enabled = false;
		}
	}


    /// <summary>
    /// Checks the compared cards.
    /// </summary>
    /// <returns>The compared cards.</returns>
    /// <param name="c">C.</param>
    public int CheckComparedCards (Card c) {
		// Returns the number of the first slot whose open face matches, checked in the order 1, 2,
		// 3, or 0 for no match. Example: a face matching slots 2 and 3 gives 2.
		int retval = 0;
		if (game.cardOperations.CompareCards(c.getFace(), slot_1.OpenCardFace())){
			retval = 1;
		} else if (_slot_2_opened && game.cardOperations.CompareCards(c.getFace(), slot_2.OpenCardFace())) {
			retval = 2;
		}
		if (_slot_3_opened && retval == 0 && game.cardOperations.CompareCards(c.getFace(), slot_3.OpenCardFace())) {
			retval = 3;
		}
		return retval;
	}


    /// <summary>
    /// Slots the local position.
    /// </summary>
    /// <returns>The local position.</returns>
    public Vector3 SlotLocalPosition () {
		return slot_1.transform.localPosition;
	}


    /// <summary>
    /// Slots the local position.
    /// </summary>
    /// <returns>The local position.</returns>
    /// <param name="a">Slot number.</param>
    public Vector3 SlotLocalPosition (int a) {
		// Any number other than 1, 2 or 3 gives the zero vector.
		Vector3 pos = new Vector3();
		if (a == 1) {
			pos = slot_1.transform.localPosition;
		} else if (a == 2) {
			pos = slot_2.transform.localPosition;
		} else if (a == 3) {
			pos = slot_3.transform.localPosition;
		}
		return pos;
	}


    /// <summary>
    /// Adds the and move card to slot.
    /// </summary>
    /// <param name="c">C.</param>
    /// <param name="start_position">Start position.</param>
    /// <param name="slot_id">Slot identifier.</param>
    /// <param name="card_depth">Card depth.</param>
    public void AddAndMoveCardToSlot(Card c, Vector3 start_position, int slot_id, int card_depth) {
		// Moves the start point left by 80 for slot 2 and by 160 for slot 3, scaled by
		// dialogsMulty, so it stays the same spot seen from that slot. Any other id uses slot_1.
		Slot my_slot = slot_1;
		if (slot_id == 2) {
			start_position.x -= 80 * AppConfig.Instance.dialogsMulty;
			my_slot = slot_2;
		} else if (slot_id == 3) {
			start_position.x -= 160 * AppConfig.Instance.dialogsMulty;
			my_slot = slot_3;
		}
		my_slot.AddCardAndMove(c.getFace(), c.getColor(), start_position, card_depth);
		// In puzzle mode a card put back shows the counter again and hides the end-level and
		// buy-cards buttons.
		if (LevelModel.Instance.level.mode == "puzzle") {
			NGUITools.SetActive(deck_counter_go, true);
			NGUITools.SetActive(game.end_level_btn_go, false);
			NGUITools.SetActive(game.buy_cards_btn_go, false);
		}
	}


    /// <summary>
    /// Adds the card to slot.
    /// </summary>
    /// <param name="c">C.</param>
    public void AddCardToSlot(Card c) {
		// Places the card without animation and resets the counter and buttons in every mode.
		slot_1.AddCard(c.getFace(), c.getColor());
		NGUITools.SetActive(deck_counter_go, true);
		NGUITools.SetActive(game.end_level_btn_go, false);
		NGUITools.SetActive(game.buy_cards_btn_go, false);
	}


    /// <summary>
    /// Adds the and move card to slot.
    /// </summary>
    /// <param name="c">C.</param>
    /// <param name="start_position">Start position.</param>
    /// <param name="card_depth">Card depth.</param>
    public void AddAndMoveCardToSlot(Card c, Vector3 start_position, int card_depth) {
		slot_1.AddCardAndMove(c.getFace(), c.getColor(), start_position, card_depth);
	}


    /// <summary>
    /// Adds the extra cards.
    /// </summary>
    /// <param name="cards">Cards.</param>
    /// <param name="cards_colors">Cards colors.</param>
    public void ExtraCards(string[] cards, int[] cards_colors) {
		DeckCardsContainer deck_comp = deck_cards_container.GetComponent<DeckCardsContainer>(); 
		// AddExtraCards gets the current top index, and its result replaces _cards.
		_cards = deck_comp.AddExtraCards(cards, cards_colors, _selected_card_id);

		Card c;
		// Only the first cards.Length entries of the new list get the click handler.
		for (int i = 0; i < cards.Length; i++) {
			c = _cards[i];
			c.MouseOver += NextCardClick;
		}
		// Shows the new count. Example: top index 2 (3 left) plus 4 cards shows 7 and sets the
		// index to 6; an empty pile (-1) plus 4 shows 4 and gives index 3.
		if (_selected_card_id < 0) {
			_deck_counter_txt.text = "" + cards.Length;
		} else {
			_deck_counter_txt.text = "" + (cards.Length + _selected_card_id + 1);
		}
		_selected_card_id += cards.Length;
		NGUITools.SetActive(deck_counter_go, true);
		NGUITools.SetActive(game.end_level_btn_go, false);
		NGUITools.SetActive(game.buy_cards_btn_go, false);
	}


    /// <summary>
    /// Is the b add remove cards.
    /// </summary>
    /// <param name="start_position">Start position.</param>
    /// <param name="positive">If set to <c>true</c> positive.</param>
    public void IBAddRemoveCards(Vector3 start_position, bool positive) {
		// Adds use i_b_strength[0]; removals show i_b_strength[1] when the array has it, otherwise
		// the label keeps the "+" text.
		string flying_points_text = "+" + LevelModel.Instance.level.i_b_strength[0];
		if (!positive) {
			if (LevelModel.Instance.level.i_b_strength != null && LevelModel.Instance.level.i_b_strength.Length > 1) {
				flying_points_text = "-" + LevelModel.Instance.level.i_b_strength[1];
			}
		}
		Vector3 end_position = new Vector3(-40 * AppConfig.Instance.dialogsMulty, 0, -10);
		GameObject fp_go = NGUITools.AddChild(gameObject, flying_points_pf);
		fp_go.transform.localPosition = start_position;
		FlyingPoints fp_cs = fp_go.GetComponent<FlyingPoints>();
		fp_cs.DressMe(flying_points_text);
		// The label flies to a fixed point over one second, and its onFinished handler then
		// changes the pile.
		TweenPosition tween_pos = TweenPosition.Begin(fp_go, 1.0f, end_position);
		if (positive) {
			tween_pos.onFinished += AddCards;
		} else {
			tween_pos.onFinished += RemoveCards;
		}
	}


    /// <summary>
    /// Adds the cards.
    /// </summary>
    /// <param name="tween">Tween.</param>
    private void AddCards(UITweener tween) {
		if (tween != null) {
			// Detaches itself before destroying the label so the handler does not outlive the
			// tween.
			tween.onFinished -= AddCards;
			NGUITools.SetActive(tween.gameObject, false);
			Destroy(tween.gameObject);
			int quantity = LevelModel.Instance.level.i_b_strength[0];
			// Makes i_b_strength[0] random faces and colors and adds them through ExtraCards.
			string[] cards = game.cardOperations.generateRandomFaces(quantity, false);
			int[] cards_colors = game.cardOperations.generateRandomColors(quantity);
			ExtraCards(cards, cards_colors);
		}
	}


    /// <summary>
    /// Removes the cards.
    /// </summary>
    /// <param name="tween">Tween.</param>
    private void RemoveCards(UITweener tween) {
		if (tween != null) {
			tween.onFinished -= RemoveCards;
			NGUITools.SetActive(tween.gameObject, false);
			Destroy(tween.gameObject);
			int quantity = LevelModel.Instance.level.i_b_strength[1];
			// Removes up to quantity cards from the top without animation and stops at an empty
			// pile. Example: 2 cards left and quantity 3 remove both, show 0 and raise
			// DeckFinished.
			for (int i = 0; i < quantity; i++) {
				if (_selected_card_id > -1) {
					Card card = _cards[_selected_card_id];
					BoxCollider c_box = card.GetComponent<BoxCollider>();
					c_box.enabled = false;
					NGUITools.SetActive(card.gameObject, false);
					_selected_card_id--;
					_deck_counter_txt.text = "" + (_selected_card_id+1);
					if (_selected_card_id > -1) {
						card = _cards[_selected_card_id];
						c_box = card.GetComponent<BoxCollider>();
						c_box.enabled = true;
					}
				}
			}
			if (_selected_card_id <= -1 && DeckFinished != null) {
				TurnHighlight(false);
				// hide deck
				DeckFinished();
			}
		}
	}


    /// <summary>
    /// Extras the joker.
    /// </summary>
    public void ExtraJoker() {
		_joker_container_cs.AddJoker();
	}


    /// <summary>
    /// Saves the card mode.
    /// </summary>
    public void SaveCardMode() {
		slot_1.SaveCardMode(true);
	}


    /// <summary>
    /// Checks the task.
    /// </summary>
    private void CheckTask() {
		// In puzzle mode, task code 1 fails while its value is above the cards left and completes
		// again once it is not. Example: value 3 with 2 left fails the task. Only the first code-1
		// task is checked.
		if (LevelModel.Instance.level.mode == "puzzle" ) {
			for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
				if (LevelModel.Instance.level.tasks[i] == 1) {
					if (LevelModel.Instance.level.tasks_values[i] > _selected_card_id+1) {
						if (!_task_failed) {
							_task_failed = true;
							task_info.TaskFailed(1);
						}
					} else {
						if (_task_failed) {
							_task_failed = false;
							task_info.TaskCompleted(1);
						}
					}
					break;
				}
			}
		}
	}


    /// <summary>
    /// Jokers the fin animation.
    /// </summary>
    public void JokerFinAnimation() {
		// Builds a short-lived joker card on slot_1 above other cards and starts CardDisap on it.
		GameObject card = NGUITools.AddChild(gameObject, card_cont_pf);
		card.transform.parent = slot_1.transform;
		card.transform.localPosition = new Vector3(0, 0, 0);
		Card my_card = card.GetComponent<Card>();
		my_card.killed = false;
		my_card.AddCardFace("JO");
		my_card.ApplyColor(3);
		my_card.ShowFace(true,false,false);
		my_card.GrayMe(false);
		my_card.SetDepth(1000);
		my_card.CardDisap(true, 100, true);
	}


    /// <summary>
    /// Opens the cards values.
    /// </summary>
    /// <returns>The cards values.</returns>
    public List<string> OpenCardsValues() {
		// Open faces in slot order: slot_1 always, then slots 2 and 3 only if opened.
		List<string> slots_open = new List<string>();
		slots_open.Add(slot_1.OpenCardFace());
		if (_slot_2_opened) {
			slots_open.Add(slot_2.OpenCardFace());
		}
		if (_slot_3_opened) {
			slots_open.Add(slot_3.OpenCardFace());
		}
		return slots_open;
	}


    /// <summary>
    /// Undoes the move.
    /// </summary>
    /// <returns>The move.</returns>
    public string UndoMove() {
		// Pops the newest tag; an empty history makes the index -1, and the List indexer throws.
		string move_type = _moves_history [_moves_history.Count - 1];
        _moves_history.RemoveAt(_moves_history.Count - 1);

        if (move_type == "deck") {
			// Puts the last drawn card back on the pile. Example: index 2 becomes 3, the collider
			// of card 2 is turned off, card 3 is shown and made clickable, and the counter shows
			// 4.
			_selected_card_id += 1;
			Card card = null;
			BoxCollider c_box = null;
			if (_selected_card_id > 0) {
				card = _cards[_selected_card_id - 1];
				c_box = card.GetComponent<BoxCollider>();
				c_box.enabled = false;
			}
			_deck_counter_txt.text = "" + (_selected_card_id + 1);
			if (_selected_card_id > -1) {
				card = _cards[_selected_card_id];
				NGUITools.SetActive(card.gameObject, true);
				c_box = card.GetComponent<BoxCollider>();
				c_box.enabled = true;
			}
			slot_1.UndoMove();
			// When the only card left is the one just restored, shows the counter again and hides
			// the end-level and buy-cards buttons.
			if (_selected_card_id == 0) {
				NGUITools.SetActive(game.end_level_btn_go, false);
				NGUITools.SetActive(game.buy_cards_btn_go, false);
				NGUITools.SetActive(deck_counter_go, true);
			}
		} else if (move_type == "joker") {
			// joker_used is cleared only when the container reports no used jokers, and only then
			// is task 5 reset.
			slot_1.UndoMove();
			_joker_container_cs.UndoMove();
			if (_joker_container_cs.number_of_used_jokers < 1) {
				joker_used = false;
			}
			for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
				if (LevelModel.Instance.level.tasks[i] == 5 && !joker_used) {
					//can use jokers in this level
					task_info.ResetTask(5);
					break;
				}
			}
		} else if (move_type == "wild_card") {
			// Raises WildCardCollected with the wild card while it is still open, then removes it
			// from slot_1.
			GameEventArgs einfo = new GameEventArgs();
			einfo.selected_card = slot_1.OpenCard();
			if (WildCardCollected != null) {
				WildCardCollected(einfo);
			}
			slot_1.UndoMove();
		} else if (move_type == "table") {
			
			slot_1.UndoMove();
		} else if (move_type == "cobweb_1") {
			// Puts back the card removed by the newest double play and drops its saved face and
			// color.
			slot_1.AddCard(_killed_face_history[_killed_face_history.Count - 1], _killed_colors_history[_killed_colors_history.Count - 1]);
			_killed_face_history.RemoveAt(_killed_face_history.Count - 1);
			_killed_colors_history.RemoveAt(_killed_colors_history.Count - 1);
		}
		// Re-runs the task 1 check, since undoing a draw raises the card count.
		CheckTask();

		return move_type;
	}


    /// <summary>
    /// Forces the next card.
    /// </summary>
    public void ForceNextCard() {
		// Draws the top card into slot_1 without animation, sound, history or events; needs a
		// non-empty pile.
		Card card = _cards [_selected_card_id];
		slot_1.AddCard(card.getFace(), card.getColor());
		BoxCollider c_box = card.GetComponent<BoxCollider> ();
		c_box.enabled = false;
		NGUITools.SetActive(card.gameObject, false);
		_selected_card_id -= 1;
		_deck_counter_txt.text = "" + (_selected_card_id + 1);
		if (_selected_card_id > -1) {
			card = _cards [_selected_card_id];
			c_box = card.GetComponent<BoxCollider> ();
			c_box.enabled = true;
		}
	}


    /// <summary>
    /// Adds the history deck.
    /// </summary>
    public void AddHistoryDeck() {
		// Records a "deck" move without drawing, so a later UndoMove takes the deck branch.
		_moves_history.Add("deck");
	}


    /// <summary>
    /// Numbers the of remaining cards.
    /// </summary>
    /// <returns>The of remaining cards.</returns>
    public int NumberOfRemainingCards () {
		// Returns the top index, one less than the counter. Example: a counter of 4 returns 3, and
		// an empty pile returns -1.
		return _selected_card_id;
	}


    /// <summary>
    /// Availables the jokers.
    /// </summary>
    /// <returns>The jokers.</returns>
    public int AvailableJokers() {
		return _joker_container_cs.available_jokers;
	}


    /// <summary>
    /// Gets the moves_history.
    /// </summary>
    /// <value>The moves_history.</value>
    public List<string> Moves_history {
        get {return _moves_history;}
    }


    /// <summary>
    /// Gets the slot_cs.
    /// </summary>
    /// <value>The slot_cs.</value>
    public Slot Slot_cs {
        // Only slot_1 is exposed here.
        get {return slot_1;}
    }


    /// <summary>
    /// Starts the with joker.
    /// </summary>
    public void StartWithJoker() {
        // Changes the face of slot_1's open card to "JO".
        slot_1.ChangeOpenCard("JO");
    }


    /// <summary>
    /// Sets the depth.
    /// </summary>
    /// <param name="my_depth">My depth.</param>
    public void SetDepth(int my_depth) {
		// buildMe passes min_depth to the container, so this must run before buildMe to take
		// effect there.
		min_depth = my_depth;
	}
}
