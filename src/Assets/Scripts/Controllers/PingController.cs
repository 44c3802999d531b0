/*
 * Sends an online-user stats ping when the singleton is first created, then again every 300
 * seconds, counted down each frame in Update.
 */
using UnityEngine;

using Prime31;
using SimpleJSON;

public class PingController : MonoBehaviour
{
	private const float ONLINE_USER_PING = 300f; // in seconds

	/// <summary>
	/// Static countdown, reset on creation and after each ping. It uses scaled Time.deltaTime, so
	/// it stops while timeScale is 0.
	/// </summary>
	private static float mDelta = ONLINE_USER_PING;
	
	private static PingController _instance;
	public static PingController Instance
	{
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PingController");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PingController>();
				AppModel.Instance.SendStats_online_users(true);
				mDelta = ONLINE_USER_PING;
			}
			
			return _instance;
		}
	}
	
	[HideInInspector]
	public string mobi_id = string.Empty;
	
	public void Init()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		mDelta -= Time.deltaTime;

		if (mDelta <= 0){
			AppModel.Instance.SendStats_online_users(false);
			mDelta = ONLINE_USER_PING;
		}

	}
}
