/*
 * Fills five to seven leaderboard slots each time the object is enabled, for the level just before
 * LevelModel's current_level. Friends with a score on that level are ranked highest first, and the
 * player is added at score 0 if absent. Leftover slots take random friends as invites, and any
 * slots still empty are deactivated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FriendsList : MonoBehaviour {

	private const int MAX_SLOTS = 7;

	public UILabel topScores;

	public GameObject slot_1;
	public GameObject slot_2;
	public GameObject slot_3;
	public GameObject slot_4;
	public GameObject slot_5;
	public GameObject slot_6;
	public GameObject slot_7;

	private List<GameObject> _slots;

	private List<UserVO> _friends;
	private Dictionary<string, UserVO> _random_friends = new Dictionary<string, UserVO>();

	void OnEnable() {
		SetList();

		if (topScores != null) {
			topScores.text = TextUtil.Instance.GetText("text_top");
		}
	}

	public void SetList() {
		_slots = new List<GameObject>();
		_slots.Add(slot_1);
		_slots.Add(slot_2);
		_slots.Add(slot_3);
		_slots.Add(slot_4);
		_slots.Add(slot_5);
		if (slot_6 != null) {
			_slots.Add(slot_6);
		}
		if (slot_7 != null) {
			_slots.Add(slot_7);
		}

		//Get current level
		int level = LevelModel.Instance.current_level;
		// hi_scores is keyed by this decremented level, so current_level 5 reads and writes key 4.
		level = level - 1;

		//Prepare the list of friends
		List<UserVO> list = new List<UserVO>();
		bool have_i_played_this_level = false;
		foreach (KeyValuePair<string, UserVO> kvp in PlayerModel.Instance.friends) {
			if (kvp.Value.hi_scores.ContainsKey(level)) {
				list.Add(kvp.Value);

				if (kvp.Value.user_id == PlayerModel.Instance.player.user_id) {
					have_i_played_this_level = true;
				}
			}
		}

		//Add user if not
		if (!have_i_played_this_level) {
			// Writing 0 into the player's own hi_scores lets the OrderBy below index every entry
			// without a missing key.
			PlayerModel.Instance.player.hi_scores[level] = 0;
			list.Add(PlayerModel.Instance.player);
		}

		// The sort is ascending and slots read from the end: scores 10, 30, 20 sort to 10, 20, 30,
		// so slot 0 shows 30.
		_friends = list.OrderBy(o => o.hi_scores[level]).ToList();

		_random_friends = PlayerModel.Instance.random_friends;


		//Make People List		
		int j = 0;
		for (int i = 0; i < _slots.Count; i++) {
			FriendSlot friendSlot = _slots[i].GetComponent<FriendSlot>();
			UserVO user;
			if (i < _friends.Count) {
				user = _friends[_friends.Count - (i + 1)];
				if (user.is_friend) {
					friendSlot.FriendMode(user, i);
				} else {
					friendSlot.PlayerMode(user, i);
				}
			} else if (_random_friends.Count > j) {
				// Random friends are taken in key enumeration order, and j advances only when one
				// of them fills a slot.
				List<string> random_ids = new List<string>(_random_friends.Keys);
				user = _random_friends[random_ids[j]];
				friendSlot.InviteMode(user, i);
				j = j + 1;
			} else {
				friendSlot.Deactivate(i);
			}
		}
	}
}
