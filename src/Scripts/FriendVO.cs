/*
 * Fills a friend's user record from an AMF3 object. It marks the record as a friend, reads each
 * field through ToString so non-string values are accepted, and unpacks the comma-separated
 * high-score string into the per-entry score and star dictionaries.
 */
using System;
using Amf;

public class FriendVO : UserVO
{
	public FriendVO()
	{
	}
	
	protected override void fillData(Amf3Object data)
	{
		this.is_friend = true;
		
		this.user_id = data["userId"].ToString();
		
		this.username = data["username"].ToString();
		
		this.photo_Path = data["photoPath"].ToString();
		
		// TryParse leaves 0 in the field when the text is not a number.
		int.TryParse(data["overallScore"].ToString(), out this.overall_score);
		int.TryParse(data["maxLevel"].ToString(), out this.max_level);
		this.hi_scores_stars = data["highScores"].ToString();
		
		if ( ! string.IsNullOrEmpty(this.hi_scores_stars ))
        {
			string[] arr_stars = this.hi_scores_stars.Split(new Char [] {','});
			
			string a_star = string.Empty;
			// Each entry is score-stars, e.g. "1200-3,800-2" gives hi_scores {0:1200, 1:800} and
			// stars {0:3, 1:2}, keyed by position.
			for( int i = 0; i < arr_stars.Length; ++i )
			{
				a_star = arr_stars[i];
				string[] score_data = a_star.Split(new Char [] {'-'});
				this.hi_scores[i] = int.Parse(score_data[0]);
				this.stars[i] = int.Parse(score_data[1]);
			}
		}
	}
}
