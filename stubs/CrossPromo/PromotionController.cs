// Stand-in for the studio's cross-promotion module: the list of promoted games comes from the game server stand-in
// (GET <GAME_SERVER_URL>/xpromo/games -> [{"game_id","name","image","url"}]).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePromotionData
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string IconUrl { get; set; }
	public string Url { get; set; }
}

public class PromotionController : MonoBehaviour
{
	private static PromotionController _instance;

	public static PromotionController Instance
	{
		get {
			if (_instance == null) {
				GameObject go = new GameObject("_PromotionController");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PromotionController>();
			}
			return _instance;
		}
	}

	public event Action onLoadGamesList;

	public bool IsShown { get; set; }

	private List<GamePromotionData> _games = new List<GamePromotionData>();
	public IList<GamePromotionData> GamesList { get { return _games; } }

	public static string ServerUrl
	{
		get {
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			return (string.IsNullOrEmpty(server) ? "http://127.0.0.1:8085" : server).TrimEnd('/');
		}
	}

	void Start()
	{
		StartCoroutine(LoadGamesList());
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	private IEnumerator LoadGamesList()
	{
		WWW www = new WWW(ServerUrl + "/xpromo/games");
		yield return www;
		if (www.error != null) {
			Debug.LogWarning("[PromotionController] games list: " + www.error);
			yield break;
		}
		JSONObject json = new JSONObject(www.text);
		JSONObject games = json.type == JSONObject.Type.ARRAY ? json : json["games"];
		if (games == null || games.list == null) yield break;
		_games.Clear();
		foreach (JSONObject g in games.list) {
			GamePromotionData data = new GamePromotionData();
			data.Id = Text(g, "game_id");
			data.Name = Text(g, "name");
			data.IconUrl = Text(g, "image");
			if (data.IconUrl != null && data.IconUrl.StartsWith("/")) data.IconUrl = ServerUrl + data.IconUrl;
			data.Url = Text(g, "url");
			_games.Add(data);
		}
		if (onLoadGamesList != null) onLoadGamesList();
	}

	private static string Text(JSONObject o, string key)
	{
		JSONObject v = o[key];
		return v == null ? null : v.type == JSONObject.Type.STRING ? v.str : v.ToString();
	}

	public void OpenGame(GamePromotionData game)
	{
		if (game == null || string.IsNullOrEmpty(game.Url)) {
			Debug.Log("[PromotionController] no game to open");
			return;
		}
		Application.OpenURL(game.Url);
	}
}
