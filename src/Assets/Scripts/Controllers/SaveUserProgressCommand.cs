/*
 * Execute packs the result held in LevelModel into one AMF call and attaches OnSuccess and OnFail
 * to it. Whichever handler runs ends in Respond, which calls PlayerModel.Updated and raises
 * OnResponse with "saved" or "not_saved" and the success flag. OnSuccess takes the totals the
 * server sends, while OnFail works the same figures out locally from the level just played. Player
 * records are keyed by level number minus one. levelSuccess has to be set before Execute, because
 * both the request and the local fallback read it.
 */
using System;
using System.Collections.Generic;
using Amf;

// Sends a won level's result to LEVEL_SERVICE.SAVE_PROGRESS_METHOD: [level number, score, stars, {result data}].
// The answer (stars, high scores, max level, coins, gold won, treasure...) goes into PlayerModel and LevelModel,
// which the result panel and the map read. Without an answer the result is kept locally. OnResponse is raised either way.
public class SaveUserProgressCommand {
	public delegate void SendResponse(GameEventArgs gea);
	public event SendResponse OnResponse;

	/// <summary>
	/// Set by the caller before Execute. It is sent as "success", decides local advancement in
	/// OnFail, and is copied into the event.
	/// </summary>
	public bool levelSuccess;

	public void Execute(RemoteManager remote_manager) {
		LevelModel lm = LevelModel.Instance;
		Amf3Array data = new Amf3Array();
		data.AssociativeArray.Add("success", levelSuccess);
		data.AssociativeArray.Add("maxStreak", lm.max_streak);
		data.AssociativeArray.Add("cardsLeftInDeck", lm.cardsLeftInDeck);
		data.AssociativeArray.Add("jokerUsed", lm.joker_used);
		data.AssociativeArray.Add("usedItems", new Amf3Array());

		Amf3Array parameters = new Amf3Array();
		parameters.DenseArray.Add(lm.level.number);
		parameters.DenseArray.Add(lm.score);
		parameters.DenseArray.Add(lm.stars);
		parameters.DenseArray.Add(data);

		AMFRequest request = new AMFRequest(AppConfig.Instance.LEVEL_SERVICE, AppConfig.Instance.SAVE_PROGRESS_METHOD, parameters);
		request.successHandler += OnSuccess;
		request.failHandler += OnFail;
		remote_manager.Call(request);
	}

	/// <summary>
	/// A missing key yields 0 rather than an exception. For example, an answer without "coins" sets
	/// player.coins to 0.
	/// </summary>
	static int Int(object content, string key) {
		object o = Resolver.Resolve(content, key);
		return o == null ? 0 : Convert.ToInt32(o);
	}

	void OnSuccess(object data) {
		object content = ((AMFResponse)data).body.Content;
		PlayerVO player = PlayerModel.Instance.player;
		LevelModel lm = LevelModel.Instance;
		int index = lm.level.number - 1;
		// Worked out before hi_scores is rewritten from the server string below, so it compares
		// the score with the previous record and not with itself.
		lm.is_new_highscore = !player.hi_scores.ContainsKey(index) || lm.score > player.hi_scores[index];
		// "score-stars" of each level, in order
		string high_scores = Resolver.Resolve(content, "highScores") as string;
		if (!string.IsNullOrEmpty(high_scores)) {
			player.hi_scores_stars = high_scores;
			player.overall_stars = 0;
			// Example: "1200-3,800-2" gives hi_scores[0]=1200 and stars[0]=3, then
			// hi_scores[1]=800 and stars[1]=2, so overall_stars becomes 5.
			string[] levels = high_scores.Split(',');
			for (int i = 0; i < levels.Length; i++) {
				string[] score_data = levels[i].Split('-');
				player.hi_scores[i] = int.Parse(score_data[0]);
				player.stars[i] = int.Parse(score_data[1]);
				player.overall_stars += player.stars[i];
			}
		}
		// Math.Max means max_level is never lowered. An absent "maxLevel" gives 0, which keeps the
		// current value.
		player.max_level = Math.Max(player.max_level, Int(content, "maxLevel"));
		player.overall_score = Int(content, "overallScore");
		player.treasures = Int(content, "treasures");
		player.coins = Int(content, "coins");
		lm.has_advanced_level = Convert.ToBoolean(Resolver.Resolve(content, "advanced") ?? false);
		lm.gold_won = Int(content, "goldWon");
		player.cash += lm.gold_won; // the map adds the treasure itself, a paid booster takes its own price
		lm.is_treasure_won = Convert.ToBoolean(Resolver.Resolve(content, "treasureWon") ?? false);
		Respond(true);
	}

	void OnFail(object data) {
		PlayerVO player = PlayerModel.Instance.player;
		LevelModel lm = LevelModel.Instance;
		int index = lm.level.number - 1;
		// Stars are only ever raised, and overall_stars grows by the gain alone. Example: a stored
		// 1 and a new 3 add 2.
		if (!player.stars.ContainsKey(index) || player.stars[index] < lm.stars) {
			player.overall_stars += lm.stars - (player.stars.ContainsKey(index) ? player.stars[index] : 0);
			player.stars[index] = lm.stars;
		}
		lm.is_new_highscore = !player.hi_scores.ContainsKey(index) || lm.score > player.hi_scores[index];
		if (lm.is_new_highscore) player.hi_scores[index] = lm.score;
		// Only winning the highest unlocked level advances. With max_level 5, winning level 5
		// makes it 6, while replaying level 3 changes nothing.
		lm.has_advanced_level = levelSuccess && player.max_level == lm.level.number;
		if (lm.has_advanced_level) player.max_level++;
		Respond(false);
	}

	void Respond(bool saved) {
		PlayerModel.Instance.Updated();
		GameEventArgs gea = new GameEventArgs();
		gea.type = saved ? "saved" : "not_saved";
		gea.game_succes = levelSuccess;
		if (OnResponse != null) OnResponse(gea);
	}
}
