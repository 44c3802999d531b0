/*
 * User record with scores and a lazily loaded avatar. fillData reads the user fields from an AMF3
 * object and splits the high-score string into per-entry dictionaries. Refresh requests the photo
 * texture when none is loaded; SetPicture stores a usable texture and raises OnInit, to which
 * GetFriendsTexture subscribes callers, or it calls them at once if the avatar already exists.
 */
using System.Collections.Generic;
using Amf;
using System;
using UnityEngine;


public class UserVO : BaseData
{
	public bool is_friend;
	public string user_id;
	public string username;
	private string _photo_Path;
	public int the_value;
	public int treasures;
	public int treasures_added; // this is used only for friends! doesn't write to server
	/// <summary>
	/// Both dictionaries are keyed by the entry's zero-based position in highScores.
	/// </summary>
	public Dictionary<int, int> stars = new Dictionary<int, int>();
	public Dictionary<int, int> hi_scores = new Dictionary<int, int>();
	public int overall_score;
	public int max_level;
	public string hi_scores_stars;
	
	public Texture2D avatar;
	private bool isPictureNormal;

	private event EventHandlerFriend OnInit;
	public string photo_Path 
	{ 
		get 
		{ 
			return this._photo_Path;
		}
		set
		{
			this._photo_Path = value;
		}
	}

	public UserVO()
	{
	}

	protected override void fillData(Amf3Object data)
	{
		this.is_friend = false;
		
		this.user_id = (string)data["userId"];
		
		this.username = (string)data["username"];
		
		this.the_value = data["value"] != null ? (int)data["value"] : 0;
		
		this.treasures = (int)data["treasures"];
		
		this.overall_score = (int)data["overallScore"];
		this.max_level = (int)data["maxLevel"];
		this.hi_scores_stars = (string)data["highScores"];
		
		// An empty string stops here and leaves both dictionaries as they were.
		if(this.hi_scores_stars == string.Empty)
		{
			return;
		}
		
		string[] arr_stars = this.hi_scores_stars.Split(new Char [] {','});
		
		string a_star = string.Empty;
		for( int i = 0; i < arr_stars.Length; ++i )
		{
			a_star = arr_stars[i];
			string[] score_data = a_star.Split(new Char [] {'-'});
			this.hi_scores[i] = int.Parse(score_data[0]);
			this.stars[i] = int.Parse(score_data[1]);
		}
	}
	
	public string FirstName()
	{
		if(string.IsNullOrEmpty(this.username))
		{
			return string.Empty;
		}
		
		// Returns the text before the first space, e.g. "first last" gives "first"; a name with no
		// space is returned whole.
		string[] arr = this.username.Split(new Char [] {' '});
		
		if(arr.Length > 0)
		{
			return arr[0];
		}
		else
		{
			return this.username;
		}
	}
	
	public void Refresh()
	{
		// Once a texture has been accepted nothing more happens; otherwise a missing avatar starts
		// a download handled by SetPicture, and an existing one is marked usable and OnInit fires.
		if(!this.isPictureNormal)
		{
	    	if(this.avatar == null)
	        {
				try{
		            WWWSingleton.Instance.RunRequestGetTexture(this.photo_Path, new EventHandlerWWWTexture(SetPicture));
				}
				catch(Exception)
				{
					// A throwing request leaves the flag false, so a later Refresh tries again.
					this.isPictureNormal = false;
				}
	        }
			else
			{
				this.isPictureNormal = true;
				if(this.OnInit != null) {
					try
					{
		                    OnInit(this);
					}
					catch 
					{
					}
				}
			}
		}
	}

	public Texture2D GetFriendsTexture()
	{
		// Needs a loaded avatar; sets repeat wrapping on that texture before returning it.
		this.avatar.wrapMode = TextureWrapMode.Repeat;
		return this.avatar;
	}

	public void GetFriendsTexture(EventHandlerFriend callback)
	{
		if(this.avatar != null) {
			callback(this);
			return;
		}
		
		// Subscribers stay until RemoveListener; SetPicture invokes them when a texture arrives.
		this.OnInit += callback;
	}

	public void RemoveListener(EventHandlerFriend callback)
	{
		this.OnInit -= callback;
	}

	private void SetPicture(Texture2D texture) 
	{
		if(texture == null)
		{
			return;
		}
		
		// An 8x8 texture is rejected like a null one, so isPictureNormal stays false and a later
		// Refresh retries.
		if(texture.width == 8 && texture.height == 8)
		{
			return;
		}

		this.avatar = texture;
		this.isPictureNormal = true;

		if(this.OnInit != null) 
		{
			try
			{
		        // An exception from one subscriber stops the rest of the multicast chain but is
		        // swallowed, so SetPicture still completes.
		        OnInit(this);
			}
			catch 
			{
			}
		}
	}
}
