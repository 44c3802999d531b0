/*
 * Creates Card objects from a prefab as children of this object for DeckBlitz and keeps them in a
 * list whose last entry is the top of the pile. AddCards must run first, because it stores the
 * prefab and creates the list that AddExtraCards later inserts into and that DeckBlitz holds too.
 * Faces are shown only while the BOOST_SEE_DECK_CARDS item's quantity is above zero. After each
 * call, max_depth is read from the highest card, and DeckBlitz uses it to layer its slots above
 * the pile.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckCardsContainer : MonoBehaviour {
	public int min_depth;
	public int max_depth;

	private GameObject _card_cont_pf;
	private GameObject _c1;
	private int _cards_quantity;
	private List<Card> _cards;
	private int _selected_card_id;

	public List<Card> AddCards(string[] cards_values, GameObject card_cont_pf){
		_card_cont_pf = card_cont_pf;
		_cards_quantity = cards_values.Length;
		_cards = new List<Card>();

		_selected_card_id = _cards_quantity - 1;
		ItemVO item_vo = AppModel.Instance.items_library [AppConfig.BOOST_SEE_DECK_CARDS];
		Card c = null;

		for(int i= 0 ; i<_cards_quantity; i++){
			_c1 = NGUITools.AddChild(gameObject, _card_cont_pf);
			_c1.transform.localPosition = new Vector3(0f, 0f, 0f);

			c = _c1.GetComponent<Card>();
			c.killed = false;

			c.AddCardFace(cards_values[i]);
			
			if(item_vo.quantity>0){
				c.ShowFace(true,false);
				c.UncoverPartMode(true);
			}else{
				c.ShowFace(false,true);
			}

			// Depth rises by 5 per card from min_depth: min_depth 10 gives 10, 15 and 20, so the
			// cards dealt first sit on top.
			c.SetDepth(i * 5 + min_depth);

			BoxCollider bc = c.GetComponent<BoxCollider>();
			bc.enabled = false;
			// Only the last card, the top of the pile, starts clickable.
			if(i == _selected_card_id){
				bc.enabled = true;
			}

			_cards.Add(c);
		} //for

		max_depth = c.max_depth;
		return _cards;
	} //AddCards

	public List<Card> AddExtraCards(string[] cards_values, int[] cards_colors, int prev_selected_id)
	{
		_cards_quantity = cards_values.Length;
		// New cards go below the prev_selected_id+1 remaining cards, so the top index grows by the
		// number added; from an empty pile, the last new card becomes the top.
		if(prev_selected_id < 0)
		{
			_selected_card_id = _cards_quantity - 1;
		}else{
			_selected_card_id = prev_selected_id + _cards_quantity;
		}


		Card c = null;
		ItemVO item_vo = AppModel.Instance.items_library [AppConfig.BOOST_SEE_DECK_CARDS];
		for(int i= 0 ; i<_cards_quantity; i++){
			_c1 = NGUITools.AddChild(gameObject, _card_cont_pf);
			float cards_start_x = -70f*AppConfig.Instance.dialogsMulty;
			_c1.transform.localPosition = new Vector3(cards_start_x, 0f, 0f);
			// Each new card slides in from the left over 0.5 s. With 3 cards the delays are 0.15,
			// 0.10 and 0.05 s, so the card nearest the top moves first.
			TweenPosition tp = TweenPosition.Begin(_c1, .5f, new Vector3(0f, 0f, 0f));
			tp.delay = (_cards_quantity-i)*.05f;

			c = _c1.GetComponent<Card>();
			c.killed = false;

			c.AddCardFace(cards_values[i]);
			
			if(item_vo.quantity>0){
				c.ShowFace(true,false);
				c.UncoverPartMode(true);
			}else{
				c.ShowFace(false,true);
			}
			
			BoxCollider bc = c.GetComponent<BoxCollider>();
			bc.enabled = false;
			// This matches a new card only when the pile was empty, since otherwise the top index
			// is at least the number of cards added.
			if(i == _selected_card_id){
				bc.enabled = true;
			}

			_cards.Insert(i, c);
		} //for

		// Insertion shifted every existing index, so depths are reassigned for the whole list.
		for(int i=0; i< _cards.Count; i++){
			c = _cards[i];
			c.SetDepth(i * 5 + min_depth);
		}

		max_depth = c.max_depth;
		return _cards;
	} //AddExtraCards

	public void SetDepth(int my_depth){
		min_depth = my_depth;
	}
}
