/*
 * Per-level singleton holding a level's running state: score, streaks, remaining cards, pause, win
 * and loss data, and per-effect counters. Changes are announced through DataUpdate, either by
 * Updated with any event arguments or by PauseLevel with a "game_paused" action. The object
 * persists across scene loads, so its fields keep values between levels unless something resets
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

/* **************************************
 * Model for handling level's state
 * Example: level status, stars, stars amount, gold amount, items usage
 * ************************************** */

public class LevelModel : MonoBehaviour
{
    public delegate void GameUpdate(GameEventArgs gea);
    public event GameUpdate DataUpdate;

    public List<ItemVO> prelevel_boosters = new List<ItemVO>();

    public List<string> wc_to_save = new List<string>();

    /// <summary>
    /// Maps an int key to a bool result; a key added again overwrites the earlier result.
    /// </summary>
    public Dictionary<int, bool> tasks_results = new Dictionary<int, bool>();

    public LevelVO level;

    //working time
    public int active_goal_cards;
    public int current_level;

    public bool is_paused;
    public bool time_finished;

    public bool is_new_highscore;

    public bool is_treasure_won;
    public int gold_won;
    public bool won;
    public bool has_advanced_level;
    public bool has_friend_helped;
    public float totalLevelTimeLeft;
    public int scoreLastAdded;
    public int streak;
    public int lost_reason_id;
    public int score;
    public int deck_remaining_cards;
    public int table_remaining_cards;
    public bool goal_cards_collected;
    public bool joker_used;
    public int max_streak;
    public bool isBuyer = false;
    public int cardsLeftInDeck = 0;

    public int iceCures = 0;
    public bool wood_cured = false;
    public int actual_wood_pieces = 0;
    public int stars = 0;

    private static LevelModel _instance;

    /// <summary>
    /// Created on first access and kept across scene loads, so level state survives scene changes.
    /// </summary>
    public static LevelModel Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LevelModel");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LevelModel>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Stores the pause flag before notifying, so subscribers read the new value of is_paused.
    /// </summary>
    public void PauseLevel(bool pause_game)
    {
        is_paused = pause_game;
        GameEventArgs gea = new GameEventArgs();
        gea.action = "game_paused";
        if (DataUpdate != null)
        {
            DataUpdate(gea);
        }
    }

    /// <summary>
    /// Passes gea, which may be null, to every subscriber.
    /// </summary>
    public void Updated(GameEventArgs gea = null)
    {
        if (DataUpdate != null)
        {
            DataUpdate(gea);
        }
    }
}
