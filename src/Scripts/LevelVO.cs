/*
 * Level definition loaded in two steps. FillData sets the number, area, three star thresholds and
 * a raw properties JSON string, either from an AMF3 object by key or from a JSON array by
 * position. InitLevelData must run afterwards: it parses that string, reads the mode and deck
 * size, then fills either the puzzle fields (bonus settings, tasks and a card layout converted to
 * screen coordinates) or the blitz fields. The task and card lists are appended to and never
 * cleared, so a second InitLevelData call adds everything again.
 */
using System;
using System.Collections.Generic;
using Amf;
using SimpleJSON;
using System.Text.RegularExpressions;
using UnityEngine;

[System.Serializable]
public class LevelVO : BaseData
{
	public int number;
	public int area;
	public int[] stars;
	public string mode;
	public int cards_deck;
	/// <summary>
	/// Raw JSON text; InitLevelData parses it into the mode-specific fields below.
	/// </summary>
	public string properties;
	
	// blitz
	public int lines;
	public int cards_table;
	public int key_card_1;
	public int key_card_2;
	public int timelines;
	public int time_bonus;
	public int level_time;
	
	// puzzle
	public int i_b_moves;
	public int i_b_time;
	public int[] i_b_percent;
	public int[] i_b_strength;
	/// <summary>
	/// Task ids and their values stay paired by index; InitLevelData may put task 0 with value 0 at
	/// the front of both.
	/// </summary>
	public List<int> tasks;
	public List<int> tasks_values;
	public int quantity_of_wood_pieces;
	public List<CardProperties> cards;
	
	/// <summary>
	/// The arrays are sized for the fixed counts the parsers write by index: 3 stars, 3 percents, 2
	/// strengths.
	/// </summary>
	public LevelVO()
	{
		this.stars = new int[3];
		this.i_b_percent = new int[3];
		this.i_b_strength = new int[2];
		
		this.tasks = new List<int>();
		this.tasks_values = new List<int>();

		this.cards = new List<CardProperties>();
	}
	
	protected override void fillData(Amf3Object data)
	{
		this.number = (int)data["number"];
		this.area = (int)data["area"];
		// The stars value is taken as an AMF3 array and its first three dense elements are cast to
		// int, so fewer than three elements throws.
		Amf3Array arr = (Amf3Array)Amf.Resolver.Resolve(data, "stars");
		this.stars[0] = (int)arr.DenseArray[0];
		this.stars[1] = (int)arr.DenseArray[1];
		this.stars[2] = (int)arr.DenseArray[2];
		this.properties = (string)data["properties"];
	}
	
	protected override void fillData(JSONObject data)
	{
		// Only a JSON array is read. Elements map by position: 0 number, 1 area, 2 stars array, 3
		// properties string; later elements are ignored, and an element of the wrong type leaves
		// its field unchanged.
		if( data.type == JSONObject.Type.ARRAY )
		{
			int i = 0;
			foreach( JSONObject jso in data.list )
			{
				switch (i)
				{
				case 0:
					if( jso.type == JSONObject.Type.NUMBER )
					{
						this.number = int.Parse(jso.ToString());
					}
					break;
					
				case 1:
					if( jso.type == JSONObject.Type.NUMBER )
					{
						this.area = int.Parse(jso.ToString());
					}
					break;
					
				case 2:
					if( jso.type == JSONObject.Type.ARRAY )
					{
						int i2 = 0;
						// Only the first three star entries are stored; extra entries match no
						// case.
						foreach(JSONObject star in jso.list)
						{
							switch (i2)
							{
							case 0:
						{
							this.stars[0] = int.Parse(star.ToString());
						}
								break;
							case 1:
						{
							this.stars[1] = int.Parse(star.ToString());
						}
								break;
							case 2:
						{
							this.stars[2] = int.Parse(star.ToString());
						}
								break;
							}
							++i2;
						}
					}
					break;
					
				case 3:
					if( jso.type == JSONObject.Type.STRING )
					{
						this.properties = jso.str;
					}
					break;
		            default:
		                break;
				}
				++i;
			}
		}
	}
	
	public void InitLevelData()
	{
		// lets parse level properties
		string json_string = this.properties;
		JSONNode level_properties = SimpleJSON.JSON.Parse(json_string);
		
		// NodeToString drops the first and last character of the node's text, i.e. the quotes of a
		// JSON string, so "puzzle" becomes puzzle.
		this.mode = NodeToString(level_properties["mode"]);
		
		// The node's string value must be integer text, otherwise int.Parse throws.
		this.cards_deck = int.Parse((string)(level_properties["cards_deck"]));
		
		// Any mode other than puzzle or blitz leaves every mode-specific field untouched.
		if(this.mode == "puzzle")
		{
			// puzzle mode
			this.i_b_percent[0] = int.Parse((string)level_properties["i_b_percent"][0]);
			this.i_b_percent[1] = int.Parse((string)level_properties["i_b_percent"][1]);
			this.i_b_percent[2] = int.Parse((string)level_properties["i_b_percent"][2]);
			
			this.i_b_moves = int.Parse((string)level_properties["i_b_moves"]);
			this.i_b_time = int.Parse((string)level_properties["i_b_time"]);
			
			this.i_b_strength[0] = int.Parse((string)level_properties["i_b_strength"][0]);
			this.i_b_strength[1] = int.Parse((string)level_properties["i_b_strength"][1]);
			
			// A missing wood_pieces key means no wood pieces.
			if(level_properties["wood_pieces"] == null)
			{
				this.quantity_of_wood_pieces = 0;
			}
			else
			{
				this.quantity_of_wood_pieces = int.Parse((string)level_properties["wood_pieces"]);
			}

			JSONArray list_of_tasks = level_properties["tasks"].AsArray;
			
			// tasks_values is read at the same index as tasks, so it needs at least as many
			// entries.
			for(int i = 0; i < list_of_tasks.Count; ++i)
			{
				tasks.Add(int.Parse((string)list_of_tasks[i]));
				tasks_values.Add(int.Parse((string)level_properties["tasks_values"][i]));
			}
			
			// Grossing
			bool need_grossing = true;
			// If no task has id 0, task 0 with value 0 goes first in both lists, e.g. tasks [3,5]
			// become [0,3,5] and values [10,20] become [0,10,20].
			for(int i = 0; i < tasks.Count; ++i)
			{
				if(tasks[i] == 0)
				{
					need_grossing = false;
				}
			}
			
			if(need_grossing)
			{
				tasks.Insert(0, 0);
				tasks_values.Insert(0, 0);
			}
			
			JSONArray list_of_cards = level_properties["cards"].AsArray;
			// Each card is an array read by position: 1 x, 2 y, 3 rotation, 4 face up, 5
			// activated, 6 child ids, 7 depth, 8 special type; index 0 is not read.
			for(int i = 0; i < list_of_cards.Count; ++i)
			{
				CardProperties card = new CardProperties();
				card.goal = false;
			
				card.depth = int.Parse((string)list_of_cards[i][7]);
			
				card.activated = bool.Parse((string)list_of_cards[i][5]);
			
				card.face_up = bool.Parse((string)list_of_cards[i][4]);
				// x is divided by 1.1, floored, shifted by 2 plus half a card width minus 400,
				// then scaled; e.g. x 111 with card_width 100 and multiplier 1 gives 100+2+50-400
				// = -248.
				card.iks = Mathf.Floor((int.Parse((string)list_of_cards[i][1]) / 1.1f)) + 2f + AppConfig.Instance.card_width / 2f - 400f;
				card.iks *= AppConfig.Instance.dialogsMulty;
				// The y axis is flipped and shifted: y 100 with card_height 120 gives
				// -100+80-60+200 = 120 before scaling.
				card.igrek = (-1 * int.Parse((string)list_of_cards[i][2])) + 80 - AppConfig.Instance.card_height / 2f + 200f;
				card.igrek *= AppConfig.Instance.dialogsMulty;
			
				card.rot = int.Parse((string)list_of_cards[i][3]);
			
			
				JSONArray childs_list = list_of_cards[i][6].AsArray;
				card.childs_ids = new List<int>();
				for(int j = 0; j < childs_list.Count; ++j)
				{
					// The regex removes every character that is not a word character, dot or
					// underscore, stripping quotes and spaces; null entries are skipped and
					// unparsable ones are logged and skipped.
					string str = Regex.Replace(childs_list[j].ToString(), @"[^\w\._]", "");
					if(str == "null") continue;
					try {
						card.childs_ids.Add(int.Parse(str));
					} catch(Exception) {
						Debug.LogError("Parsing Error in [InitLevelData]: " + childs_list[j].ToString());
					}
				}
			
				string special_type = list_of_cards[i][8].ToString();
				// Strips the surrounding quotes; at most one flag is set per card, and an unknown
				// or empty type leaves them all false.
				special_type = special_type.Substring(1, special_type.Length-2);
				if(special_type == "wax")
				{
					card.wax_mode = true;
				}
				else if(special_type == "wax_cure")
				{
					card.wax_cure = true;
				}
				else if(special_type == "infected")
				{
					card.infected_mode = true;
				}
				else if(special_type == "infected_cure")
				{
					card.infected_cure = true;
				}
				else if(special_type == "sand")
				{
					card.sand_mode = true;
				}
				else if(special_type == "sand_cure")
				{
					card.sand_cure = true;
				}
				else if(special_type == "ice")
				{
					card.ice_mode = true;
				}
				else if(special_type == "ice_cure")
				{
					card.ice_cure = true;
				}
				else if(special_type == "cobweb")
				{
					card.cobweb_mode = true;
				}
				else if(special_type == "goal")
				{
					card.goal = true;
				}
				else if(special_type == "wild")
				{
					card.wild_card = true;
				}
				else if(special_type == "wood")
				{
					card.wood_mode = true;
				}
				cards.Add(card);
			}
		}
		else if(this.mode == "blitz")
		{
			// blitz mode
			this.lines = int.Parse((string)level_properties["lines"]);
			this.cards_table = int.Parse((string)level_properties["cards_table"]);
			this.key_card_1 = int.Parse((string)level_properties["key_card_1"]);
			this.key_card_2 = int.Parse((string)level_properties["key_card_2"]);
			this.timelines = int.Parse((string)level_properties["timelines"]);
			this.time_bonus = int.Parse((string)level_properties["time_bonus"]);
			this.level_time = int.Parse((string)level_properties["level_time"]);
		}
	}

	/// <summary>
	/// The node text needs at least two characters, or Substring throws.
	/// </summary>
	private string NodeToString(JSONNode node)
	{
		string str = node.ToString();
		str = str.Substring(1, str.Length - 2);
		return str;
	}
}
