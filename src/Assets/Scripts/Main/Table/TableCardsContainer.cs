/*
 * Builds and queries the blitz table: the level's cards are dealt into level.lines columns of
 * uneven length. In each column every card covers the one before it, and only the last card starts
 * face up and playable. AddCards must run first, because it fills _cards, the per-column index
 * ranges in _lines_borders and the two key cards, and every query reads them. It also sizes the
 * TimeLine from the longest column. CheckTimeLine then moves that line one step down each time
 * every playable card lies below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public partial class TableCardsContainer : MonoBehaviour {

	public GameObject time_line_go;
	public Card activated_card;
    /// <summary>
    /// Base drawing depth for the next AddCards. Cards are layered upwards from it, and max_depth
    /// receives the top depth the last card reports.
    /// </summary>
    public int min_depth;
    public int max_depth;

	private const float TOP_Y = 320;

	private GameObject _card_cont_pf;
	private GameObject _c1;
	private int _cards_quantity;
	private float _card_x_shift = 90f;
	private float _left_margin = 15f;
	/// <summary>
	/// Indexed by deal order, so each column occupies a contiguous range of indices.
	/// </summary>
	public Card[] _cards;
	private List<int> _vertival_explsives_lines;
	/// <summary>
	/// Card count of each column, in column order (left to right).
	/// </summary>
	private List<int> _cards_in_line;
	private float _top_y_card;
	/// <summary>
	/// For each column, x holds the first and y the last card index in _cards. GetCardsLine reads
	/// the range from these.
	/// </summary>
	private List<Vector2> _lines_borders;
	private TimeLine _time_line;

	/// <summary>
	/// Two cards in two different columns, chosen at the end of AddCards.
	/// </summary>
	public List<Card> key_cards;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public Card[] AddCards(string[] cards_values, GameObject card_cont_pf) {
		_time_line = this.time_line_go.GetComponent<TimeLine>();
		
		_card_cont_pf = card_cont_pf;

		_vertival_explsives_lines = new List<int>();
		_cards_in_line = new List<int>();
		_lines_borders = new List<Vector2>();

		_cards = new Card[cards_values.Length];

		_top_y_card = AppConfig.Instance.TABLE_HEIGHT;

		int i; int j;
        Vector3 offScreen = new Vector3(300, -900f, 0);
		Vector2 border;
		List<int> rows = new List<int>();
		int max_line_size = 0;
		int cur_card_taken = 0;
		int last_card_id = -1;
		int d_depth = 0;
		Card cur_card = new Card();

        var half_spacing = AppConfig.Instance.BLITZ_LINES_FACTOR;
        var num_cards = (float)cards_values.Length;
        var num_lines = (float)LevelModel.Instance.level.lines;
        var avg_cards_per_line = num_cards / num_lines;

        // Example: 28 cards on 4 lines give an average of 7. With a factor of 0.3 the largest
        // column would be round(9.1) = 9. If MAX_CARDS_PER_ROW is 8, the factor drops to (8 - 7) /
        // 7 ≈ 0.14.
        var max_cards_in_line = Mathf.Round(avg_cards_per_line + avg_cards_per_line * half_spacing);
        // if we are going max, decrease the spacing factor
        if (Mathf.Round(avg_cards_per_line + avg_cards_per_line * half_spacing) > AppConfig.Instance.MAX_CARDS_PER_ROW) {
            half_spacing = (AppConfig.Instance.MAX_CARDS_PER_ROW - avg_cards_per_line) / avg_cards_per_line;
        }
		for (i = 0; i < LevelModel.Instance.level.lines - 1; i++) {
			_vertival_explsives_lines.Add(i);
            // The random extra ranges up to half_spacing × average. Because the sign of
            // half_spacing flips after each column, successive columns lean above and then below
            // the average.
            var amount = Mathf.RoundToInt(avg_cards_per_line + UnityEngine.Random.Range(0, half_spacing * avg_cards_per_line));
			rows.Add(amount);

			if (amount > max_line_size) {
				max_line_size = amount;
            }
			cur_card_taken = cur_card_taken + amount;

            half_spacing = -1f * half_spacing;
		}

		_vertival_explsives_lines.Add(LevelModel.Instance.level.lines - 1);
		// The final column takes whatever remains, so the columns always add up to the card count,
		// even if the earlier ones ran long or short.
		int last_element = cards_values.Length - cur_card_taken;
		rows.Add(last_element);
		if (last_element > max_line_size)
			max_line_size = last_element;

		// The line's step is sized from the longest column.
		_time_line.BuildMe(max_line_size, TOP_Y);

		cur_card_taken = 0;

		for (i = 0; i < LevelModel.Instance.level.lines - 1; i++) {
			// Column sizes are drawn at random from the pool, so the long and short columns do not
			// land in a fixed order across the table.
			int el_id = Mathf.FloorToInt(UnityEngine.Random.Range(0, rows.Count));
			_cards_in_line.Add(rows[el_id]);
			rows.RemoveAt(el_id);

			int amount = _cards_in_line[i];

			border = new Vector2(cur_card_taken, cur_card_taken);

			for (j = 0; j < amount; j++) {
				_c1 = NGUITools.AddChild(this.gameObject, _card_cont_pf);
				_c1.transform.localPosition = offScreen;
				cur_card = _c1.GetComponent<Card>();
				cur_card.killed = false;

				// igrek is the card's place after the deal. The first card of a column (j = 0)
				// sits lowest, at TOP_Y − ROW_DISTANCE × amount, and the last sits at TOP_Y −
				// ROW_DISTANCE.
				cur_card.iks = _card_x_shift * i + _left_margin;
				cur_card.igrek = TOP_Y - AppConfig.Instance.ROW_DISTANCE * (amount - j);
				cur_card.rot = 0;

				cur_card.AddCardFace(cards_values[cur_card_taken]);
				// The column's last card is the only one nothing covers, so it starts face up and
				// playable.
				if (j == amount - 1) {
					cur_card.ShowFace(true);
					cur_card.Activate();	
					activated_card = cur_card;
				} else {
					cur_card.ShowFace(false);
					cur_card.Deactivate();
				}
					
				if (j > 0) {
					var temp_childs = new List<int>();

					// Each card names the previous card of its column as its child, meaning it
					// covers that card. A column's first card covers none.
					temp_childs.Add(last_card_id);
					cur_card.childs_ids = temp_childs;
				} else {
					cur_card.childs_ids = new List<int>();
				}

				if (_c1.transform.localPosition.y < _top_y_card) {		
					_top_y_card = _c1.transform.localPosition.y;
				}

                // d_depth is still 0 for the very first card, which therefore sits at min_depth.
                // Each later card takes its index × the delta_depth of the card before it.
                cur_card.SetDepth((cur_card_taken) * d_depth + this.min_depth);
                d_depth = cur_card.delta_depth;

                _cards[cur_card_taken] = cur_card;

                last_card_id = cur_card_taken;

				cur_card_taken++;
			}

			border.y = cur_card_taken - 1;
			_lines_borders.Add(border);
			j = 0;
		}
			
		// The single size left in the pool goes to the last column.
		_cards_in_line.Add(rows[0]);
		rows.RemoveAt(0);

		int last_row_size = _cards_in_line[_cards_in_line.Count - 1];
		border = new Vector2(cur_card_taken, cur_card_taken);

		for (i = 0; i < last_row_size; i++) {
			_c1 = NGUITools.AddChild(this.gameObject, _card_cont_pf);
			_c1.transform.localPosition = offScreen;
			cur_card = _c1.GetComponent<Card>();
			cur_card.AddCardFace(cards_values[cur_card_taken]);
			cur_card.killed = false;

			cur_card.iks = _card_x_shift * (LevelModel.Instance.level.lines-1) + _left_margin;
			cur_card.igrek = TOP_Y - AppConfig.Instance.ROW_DISTANCE * (last_row_size - i);
			cur_card.rot = 0;

			if (i == last_row_size - 1) {
				cur_card.ShowFace(true);
				cur_card.Activate();

				activated_card = cur_card;
			} else {
				cur_card.ShowFace(false);
				cur_card.Deactivate();
			}

			if (i > 0) {
				var temp_childs = new List<int>();
				temp_childs.Add(last_card_id);

				cur_card.childs_ids = temp_childs;
			} else {
				cur_card.childs_ids = new List<int>();
			}

			if (_c1.transform.localPosition.y < _top_y_card) {		
				_top_y_card = _c1.transform.localPosition.y;
			}

			cur_card.SetDepth((cur_card_taken) * d_depth + this.min_depth);

			_cards[cur_card_taken] = cur_card;

			last_card_id = cur_card_taken;

			cur_card_taken++;
		}

		border.y = cur_card_taken - 1;
		_lines_borders.Add(border);

		this.max_depth = cur_card.max_depth;

		this.key_cards = new List<Card>();

		List<int> selectable_lines = new List<int>();
		for (i = 0; i < LevelModel.Instance.level.lines; i++) {
			selectable_lines.Add(i);
		}

		int target_card = 0;
		// The first key card's column is removed from selectable_lines, so the two key cards
		// always fall in different columns.
		int target_line = Mathf.FloorToInt(UnityEngine.Random.Range(0, selectable_lines.Count));
		int rand = target_line;

		target_line = selectable_lines[target_line];
		selectable_lines.RemoveAt(rand);

		for (i = 0; i < target_line; i++) {
			target_card += _cards_in_line[i];
		}

		// key_card_1 counts back from the column's end. Example: column sizes 7, 9, 6, column 1
		// chosen and key_card_1 = 2 give 7 + 9 − 2 = 14, the second-to-last card of that column
		// (indices 7..15).
		target_card = target_card + _cards_in_line[target_line] - LevelModel.Instance.level.key_card_1;
		
		_cards[target_card].KeyMode(true);
		key_cards.Add(_cards[target_card]);

		target_card = 0;
		target_line = Mathf.FloorToInt(UnityEngine.Random.Range(0, selectable_lines.Count));
		rand = target_line;

		target_line = selectable_lines[target_line];
		selectable_lines.RemoveAt(rand);

		for (i = 0; i < target_line; i++) {
			target_card += _cards_in_line[i];
        }

		target_card = target_card + _cards_in_line[target_line] - LevelModel.Instance.level.key_card_2;
		
		
		_cards[target_card].KeyMode(true);
		key_cards.Add(_cards[target_card]);


		return _cards;
	}

	/// <summary>
	/// True only when every card has been played; an empty table also counts as over.
	/// </summary>
	public bool CheckGameOver() {
		bool res = true;

		for (int i = 0; i < _cards.Length; i++) {
			Card card = _cards[i];
			if (!card.killed) {
				res = false;
			}	
		}

		return res;
	}

	public int RemainingCards() {
		int i = 0;

		for (int j = 0; j < _cards.Length; j++) {
			Card card = _cards[j];
			if (!card.killed) {
				i = i + 1;
			}	
		}

		return i;
	}

	/// <summary>
	/// Face-up cards that have not been played, in deal order.
	/// </summary>
	public List<Card> VisibleCards() {
		List<Card> res = new List<Card>();

		for (int i = 0; i < _cards.Length; i++) {
			Card card = _cards[i];
            if (card.face_visible && !card.killed) {
				res.Add(card);
			}	
		}

		return res;
	}

	public Card[] Cards() {
		return _cards;
	}

	public Card GetCard(int card_id) {
		return _cards[card_id];
	}

	/// <summary>
	/// Only columns that still hold an unplayed card count. line_id indexes those active columns,
	/// not all of them, and −1 picks one at random. The returned list includes the column's played
	/// cards too.
	/// </summary>
	public List<Card> GetCardsLine(int line_id = -1) {
		var line = new List<Card>();
        List<Vector2> activeLines = new List<Vector2>();

		for (var i = 0; i < _lines_borders.Count; i++) {
            var currentLine = _lines_borders[i];
            for(var cardInd = Mathf.FloorToInt(currentLine.x); cardInd <= Mathf.FloorToInt(currentLine.y); cardInd++) {
                var card = _cards[cardInd];
                if (card.killed == false) { // active line cause there are some cards to pick
                    activeLines.Add(currentLine);
                    break;
                }
            }
        }

        var fin_val = line_id;

        if (line_id == -1) {
            fin_val = Mathf.FloorToInt(UnityEngine.Random.Range(0, activeLines.Count));
        }
		
		var row = activeLines[fin_val];

        for (var i = Mathf.FloorToInt(row.x); i < Mathf.FloorToInt(row.y + 1); i++) {
            line.Add(_cards[i]);
        }

		return line;
    }

	public int CardsQuantity() {
		return _cards.Length;
	}

    public bool CheckTimeLine() {
		bool res = true;

        for (var i = 0; i < _cards.Length; ++i) {
            var card = _cards[i];
            if (card.killed == false && card.activated) {
				GameObject new_card = card.gameObject;
				// A card's top edge is its y plus half a card height. A single playable card whose
				// top edge is above the line keeps the line where it is.
				var newCardPos = new_card.transform.localPosition.y + AppConfig.Instance.card_height / 2;
				var timeLinePos = time_line_go.transform.localPosition.y;
                if (newCardPos > timeLinePos) {
                    res = false;
                }
            }
        }

		// The line moves as a side effect, so each call that returns true moves it a further step.
		if (res) {
			_time_line.MoveMe();
		}

		return res;
	}

    public void SetDepth(int my_depth) {
        this.min_depth = my_depth;
    }
}
