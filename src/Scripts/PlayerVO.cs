/*
 * Fills the player record from an AMF3 object: the same user fields as the base record plus
 * current level, coins and cash, with the level values raised to at least 1 and the stars of every
 * high-score entry summed into overall_stars.
 */
using System;
using Amf;
using UnityEngine;

public class PlayerVO : UserVO
{
	public int current_level;
	public int life_slots;
	public int overall_stars;
	public int coins;
	public int cash;
	public int lives;
	
	public float cash_difference;
	public float coins_difference;
	
	public Texture2D avatar;
	public PlayerVO()
	{
	}
	
	protected override void fillData(Amf3Object data)
	{
		// Reset first because the loop below adds to it.
		this.overall_stars = 0;
		
		this.user_id = (string)data["userId"];
		this.username = (string)data["username"];
		this.photo_Path = (string)data["photoPath"];
		// This one placeholder path is replaced by an empty string.
		if(this.photo_Path == "http://sample.pic")
		{
			this.photo_Path = string.Empty;
		}
		this.the_value = data["value"] != null ? (int)data["value"] : 0;
		this.treasures = (int)data["treasures"];
		this.overall_score = (int)data["overallScore"];
		this.max_level = (int)data["maxLevel"];
		this.hi_scores_stars = (string)data["highScores"];
		if(this.max_level < 1)
		{
			this.max_level = 1;
		}
		
		string[] arr_stars = this.hi_scores_stars.Split(new Char [] {','});
		string a_star = string.Empty;
		// Strings shorter than two characters are skipped; otherwise every score-stars pair is
		// parsed, e.g. "900-2,1500-3" gives overall_stars 5.
		if(this.hi_scores_stars.Length > 1)
		{
			for( int i = 0; i < arr_stars.Length; ++i )
			{
				a_star = arr_stars[i];
				string[] score_data = a_star.Split(new Char [] {'-'});
				this.hi_scores[i] = int.Parse(score_data[0]);
				this.stars[i] = int.Parse(score_data[1]);
				this.overall_stars += int.Parse(score_data[1]);
			}
		}
		
		this.current_level = (int)data["currentLevel"];
		if(this.current_level < 1)
		{
			this.current_level = 1;
		}
		
		this.coins = (int)data["coins"];
		this.cash = (int)data["cash"];
	}
}
