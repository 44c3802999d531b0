/*
 * Singleton that counts seconds while run_timer is set and, every frame, turns stored deadlines
 * into display text. It covers a life-refill countdown and an unlimited-lives countdown. When a
 * deadline passes, it resets the deadline to -1 and asks the map panel's Intro to reload lives.
 * Deadlines are values of current_time, so they count only running frames of this object.
 */
using UnityEngine;
using System.Timers;

public class ChronoModel : MonoBehaviour
{
    public delegate void SendTick();
    public event SendTick Tick;

    private static ChronoModel _instance;

    public static ChronoModel Instance
    {
        get{
            if(_instance == null) {
                GameObject go = new GameObject("ChronoModel");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ChronoModel>();
			}
			
			return _instance;
            }
        }

    /// <summary>
    /// Before any countdown runs, the display text shows "-" with no locale key.
    /// </summary>
    private void Awake()
    {
        lives_time = "-";
        locale_name = string.Empty;
    }

    /// <summary>
    /// Seconds accumulated from frame deltas while run_timer is true; all deadlines are measured on
    /// this clock.
    /// </summary>
    public double current_time;
    public double life_refill_time;
    public double unlimited_lifes_time;
    public string lives_time;
    public string locale_name;
    public bool run_timer;

    public Timer main_timer;
    [HideInInspector]
    public int life_time_left;

    void Update()
    {
        if (run_timer)
        {
            // Advances the clock by the frame delta, recomputes the text and then notifies Tick
            // subscribers.
            current_time += Time.deltaTime;
            UpdateTimers();
            if (Tick != null)
                Tick();
        }
    }

    /// <summary>
    /// Starts the clock and sends an immediate tick while main_timer is null.
    /// </summary>
    public void InitTimer()
    {
        if (main_timer == null)
        {
            run_timer = true;
            
            if (Tick != null)
                Tick();
        }
    }

    private void OnTickHandler(object sender, ElapsedEventArgs eea)
    {
    }

    /// <summary>
    /// Resets the text first, so an expired or unset countdown shows "-". The unlimited-lives block
    /// runs after the refill block and overwrites its text when active.
    /// </summary>
    private void UpdateTimers()
    {
        int time = 0;
        lives_time = "-";
        locale_name = string.Empty;

        if (life_refill_time > current_time)
        {
            // Convert.ToInt32 rounds to the nearest whole second. With 125 seconds left,
            // full_minutes is 2 and seconds is 5, padded to "05", giving "2:05".
            time = System.Convert.ToInt32(life_refill_time - current_time);
            life_time_left = time;
            int full_seconds = time;
            int full_minutes = full_seconds / 60;

            int seconds = full_seconds - full_minutes * 60;
            string seconds_str = seconds.ToString();
            if (seconds_str.Length == 1)
                seconds_str = "0" + seconds_str;
            
            lives_time = full_minutes.ToString() + ":" + seconds_str;
            
        }
        else if (life_refill_time > 0)
        {
            // Setting -1 makes this branch run once per expiry, so the lives reload is requested
            // only once.
            life_refill_time = -1;
            
            GameObject go = GameObject.Find("Map panel");

            if (go != null)
            {
                Intro intro_controller = go.GetComponent<Intro>();
                intro_controller.UpdateLivesFromServer();
            }
        }

        if (unlimited_lifes_time > current_time)
        {
            time = System.Convert.ToInt32(unlimited_lifes_time - current_time);

            // More than 86400 seconds shows days; 3600 up to 86400 shows hh:mm:ss; below 3600
            // shows mm:ss.
            if (time > 60 * 60 * 24)
            {
                locale_name = "text_daysLeft";
                lives_time = Formatter.TimeToDate(time, "dd");
            }
            else if (time >= 3600)
            {
                locale_name = "text_timeLeft";
                lives_time = Formatter.TimeToDate(time, "hh:mm:ss");
            }
            else
            {
                locale_name = "text_timeLeft";
                lives_time = Formatter.TimeToDate(time, "mm:ss");
            }
        }
        else if (unlimited_lifes_time > 0)
        {
            unlimited_lifes_time = -1;

            GameObject go = GameObject.Find("Map panel");

            if (go != null)
            {
                Intro intro_controller = go.GetComponent<Intro>();
                intro_controller.UpdateLivesFromServer();
            }
        }
    }

    /// <summary>
    /// A positive time starts unlimited lives that many seconds from now and cancels the refill
    /// countdown. Zero or less only clears unlimited lives.
    /// </summary>
    public void SetUnlimitedLivesTime(int time)
    {
        if (time > 0)
        {
            unlimited_lifes_time = current_time + time;
            life_refill_time = -1;
        }
        else
        {
            unlimited_lifes_time = -1;
        }
    }

    /// <summary>
    /// Clears Tick subscribers and destroys the object, so the next Instance access makes a new one
    /// with a fresh clock.
    /// </summary>
    void OnDisable()
    {
        if(Tick != null)
            Tick = null;

        Destroy(gameObject);
    }
}
