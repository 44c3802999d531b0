/*
 * Drives the scrolling level-map screen: it builds a strip of background parts, places level
 * markers, chests and friend avatars from bundled JSON resources, picks a startup pop-up, animates
 * treasure coins and makes the server calls for lives and area claims. Start shows the waiting
 * overlay and starts Init. Init clamps the player's levels, starts CreateMapNew, computes marker
 * scale in FindPlaceHolders and then staggers placeholders, gate checks, chests and a map refresh
 * over frames in RefreshMap. CreateMapNew waits until the placeholder pass has set
 * _current_level_placeholder, and only then creates the backgrounds and sets mapInited. From then
 * on Update runs UpdateMap each frame. UpdateMap loads and frees background textures around the
 * visible area and toggles the markers stored in _levels and _chests.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using Amf;
using System.Linq;

/// <summary>
/// The local x of this component's transform is the map scroll offset: placeholder and chest code
/// write it to centre the map, and UpdateMap reads it.
/// </summary>
public class Intro : MonoBehaviour {
	
	public GameObject pop_ups_controller;
	public GameObject texture_container;
	public GameObject top_left_anchor;
	public GameObject hud;
	public GameObject btn_pf;
	public GameObject coin_pf;
	public GameObject cash_pf;
	public GameObject levelPlaceHolder_pf;
	public GameObject levelAvatar;
	public GameObject placeholdersPack_pf;
	public GameObject chest_pf;
	public GameObject jeep_pf;
	public Transform levelsContainer;
	public Transform chestsContainer;
	public Transform gatesContainer;
	public int min_depth;
	public int max_depth;
	
	private BoxCollider mapCollider;
	private GameObject _btn;
	private PopUpsController _pop_ups_controller_cs;
	private Dictionary <int, UITexture> _map_backgrounds;
	private List <Transform> _map_backgrounds_tr;

	/// <summary>
	/// The attribute hides only map_tex_width. CreateMapNew fills the width/height pair scaled to
	/// screen height, and AddMapBackground and UpdateMap read it as the size of one part.
	/// </summary>
	[HideInInspector]
	public float map_tex_width;
	public float map_tex_height;
	/// <summary>
	/// mapWidth is the width of all parts in world units. mapWidthReal adds each created part's
	/// width less 1, matching the 1-unit overlap in AddMapBackground. mapNotLoadedWidth adds the
	/// widths of parts whose computed width came out zero.
	/// </summary>
	public float mapWidth;
	public float mapWidthReal;
	public float mapNotLoadedWidth;
	
	private float placeHoldersMulty;
	/// <summary>
	/// Count of background parts. Part n gets z = _parts_quantity - n.
	/// </summary>
	private int _parts_quantity = 43;
	private Transform tr;
	private float origin_map_tex_height;
	private Dictionary <int, LevelPlaceholder> _levels;
	private Dictionary <int, LevelPlaceholder> _levelsFriends;
	private Dictionary <string, Gate> _gates;
	private Dictionary <string, Chest> _chests;
	private LevelPlaceholder _current_level_placeholder;
	private LevelPlaceholder _max_level_placeholder;
	private float _touch_start_distance;
	private float _start_scale;
	private Vector3 _start_position;
	/// <summary>
	/// StartLevel ignores clicks while this is true.
	/// </summary>
	private bool _double_touch;
	private int _query_inventory_tries;
	private int currentLevelNum;
	/// <summary>
	/// Coins spawned by ThrowCoins, in order. CollectCoins takes them from the front, one per call.
	/// </summary>
	private List <GameObject> _coins_award = new List<GameObject>();
	private List <GameObject> _cash_award = new List<GameObject>();
	private float mapMulty;
	private float _min_scale = 0.5f;
	private float _max_scale = 1f;
	
	/// <summary>
	/// Fraction of a full part width used for the last part, both in mapWidth and in
	/// AddMapBackground. With 1, the last part is full width.
	/// </summary>
	private float lastMapPart = 1f;
	private float fullMapCorrector = 7115f;
	
	[HideInInspector]
	public bool mapInited;
	private Vector3 oldMapPosition;
	/// <summary>
	/// Starting at MaxValue makes the first distance check in UpdateMap huge, so the first call
	/// never returns early.
	/// </summary>
	private float lastDragX = float.MaxValue;
	private UIDragObject _mapBackgroundUIDrag;
	private RemoteManager _remote_manager;

	// Use this for initialization
	void Start () {

		tr = transform;
		_levelsFriends = new Dictionary<int, LevelPlaceholder>();

		#region Console
		
		AppConfig.Instance.Console();
		
		#endregion Console
		
		_pop_ups_controller_cs = pop_ups_controller.GetComponent <PopUpsController> ();
		// The waiting overlay stays up until CreateLevelPlaceholdersByPack fades it out after all
		// markers are placed.
		NGUITools.SetActive (_pop_ups_controller_cs.waiting.gameObject, true);
		_pop_ups_controller_cs.waiting.isActive = true;
		StartCoroutine (Init ());
	}

	// Update is called once per frame
	void Update () {
		// Stays false until CreateMapNew has created the background parts that UpdateMap iterates.
		if (mapInited) {
			UpdateMap ();
		}
	}

	private IEnumerator Init () {

		yield return new WaitForEndOfFrame ();

		if (texture_container != null)
		{
			_mapBackgroundUIDrag = texture_container.GetComponent <UIDragObject>();
		}
		
		_map_backgrounds = new Dictionary <int, UITexture> ();
		_map_backgrounds_tr = new List <Transform> ();
		mapCollider = texture_container.gameObject.GetComponent <BoxCollider> ();

		// Clamped to at least 1 because later code uses max_level - 1 and current_level as list
		// indices and for area math.
		if (PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		if (PlayerModel.Instance.player.current_level < 1) {
			PlayerModel.Instance.player.current_level = 1;
		}

		if (AppModel.Instance.user_type == "fb") {
			FacebookController.Instance.GetActualGifts ();
		}

		// StartCoroutine runs the coroutine synchronously up to its first yield, so map_tex_width,
		// map_tex_height and the collider are set before FindPlaceHolders reads map_tex_height on
		// the next line.
		StartCoroutine (CreateMapNew ());

		FindPlaceHolders ();
		StartCoroutine (RefreshMap ());
		
		// Runs in the same frame, before any level placeholder exists.
		Panels ();
	}

	/// <summary>
	/// Shows at most one pop-up per call, in priority order: retry the level, rate us, daily bonus,
	/// cross promo, login, invite. For rate us, with a delta of 5, max_level 11 and current level
	/// 10, (11-1) % 5 == 0 and the panel opens.
	/// </summary>
	public void Panels () {
		if(AppModel.Instance.try_again) {

			AppModel.Instance.try_again = false;
			StartLevel(LevelModel.Instance.current_level);
			
		}else if(PlayerModel.Instance.ratedUs == 0 && LevelModel.Instance.current_level == (PlayerModel.Instance.player.max_level-1) && ((PlayerModel.Instance.player.max_level-1) % AppConfig.Instance.RATE_US_LEVELS_DELTA==0)) {

			_pop_ups_controller_cs.ShowPanel("rate_us");
			
		}else if(AppModel.Instance.is_bonus) {

			_pop_ups_controller_cs.ShowPanel("bonus_daily");
			AppModel.Instance.is_bonus = false;

		}else if(AppModel.Instance.show_promo) {

			AppModel.Instance.show_promo = false;
			_pop_ups_controller_cs.ShowPanel("cross_promo");

		}else if(AppModel.Instance.show_fb_login) {

			ClickSenderEvent cse = new ClickSenderEvent();
			cse.panel_id = "facebook_login";
			_pop_ups_controller_cs.ShowPanel(cse);

		} else if(AppConfig.Instance.INVITE_DISPLAY.ContainsKey(LevelModel.Instance.current_level)
			&& AppModel.Instance.user_type == "fb"
			&& PlayerModel.Instance.facebook_friends != null && PlayerModel.Instance.facebook_friends.Count > 0) {

			ClickSenderEvent cse = new ClickSenderEvent();
			cse.panel_id = "invite";
			cse.id = "invite";
			_pop_ups_controller_cs.ShowPanel(cse);

		}
		// Cleared on every call whichever branch ran, so the login request is consumed even when a
		// higher-priority panel was shown.
		AppModel.Instance.show_fb_login = false;

	}
	
	/// <summary>
	/// The placeholder coroutine is started, not awaited, so gates, chests and the map update run
	/// one frame apart while placeholders are still being built area by area.
	/// </summary>
	public IEnumerator RefreshMap () {
		yield return new WaitForEndOfFrame ();
		StartCoroutine (CreateLevelPlaceholdersByPack());
		
		yield return new WaitForEndOfFrame ();
		CreateGates();
		
		yield return new WaitForEndOfFrame ();
		CreateChests();
		
		yield return new WaitForEndOfFrame ();
		UpdateMap();
	}

	private IEnumerator CreateMapNew()
	{
		string suffix = retinaProAtlasController.realDeviceName;

		// This device name shares the iPad folder for the bundled parts. UpdateMap applies the
		// same remap.
		if (suffix == "iPhone@2x")
		{
			suffix = "iPad";
		}

		Texture2D[] assetPic = new Texture2D[2];

		// Only the first two parts are bundled Resources. UpdateMap reads the rest from disk
		// through GetMapBackground.
		assetPic[0] = (Texture2D)Resources.Load("MapBackgrounds/" + suffix + "/map_1", typeof(Texture2D));
		assetPic[1] = (Texture2D)Resources.Load("MapBackgrounds/" + suffix + "/map_2", typeof(Texture2D));

		map_tex_width = assetPic [0].width;
		map_tex_height = assetPic [0].height;
		origin_map_tex_height = assetPic [0].height;

		// Scales the part to screen height. For a texture 768 high on a 1536-high screen,
		// corrector is 2 and both width and height double.
		float corrector = AppConfig.Instance.screenHeight / map_tex_height;

		map_tex_width *= corrector;
		map_tex_height *= corrector;

		// With 43 parts and lastMapPart 1, this is 43 part widths times pixelSize.
		mapWidth = ((_parts_quantity - 1) * map_tex_width + lastMapPart * map_tex_width) * AppConfig.Instance.pixelSize;

		mapCollider.size = new Vector3 (mapWidth, map_tex_height * AppConfig.Instance.pixelSize, 0f);
		// Part n is centred at (n-1) part widths, so a collider centred at (mapWidth - w)/2 with
		// size mapWidth spans from -w/2 to mapWidth - w/2 and covers every part.
		mapCollider.center = new Vector3 ((mapWidth - map_tex_width * AppConfig.Instance.pixelSize) * 0.5f, 0f, 0f);

		// Waits for CreateLevelPlaceholdersByPack to assign the current or highest placeholder
		// before creating the backgrounds.
		while( _current_level_placeholder == null ) {
			yield return new WaitForEndOfFrame();	
		}

		// Players at level 20 or below get only the first two parts; above 20 they get all 43.
		int maxParts = PlayerModel.Instance.player.max_level > 20 ? _parts_quantity : 2;
		for (int i = 1; i <= maxParts; i ++) {

			// With a null asset the part is created empty and inactive. UpdateMap assigns its
			// texture once it comes into view.
			AddMapBackground(null, i);
		}

		mapInited = true;
	}

	/// <summary>
	/// Builds persistent path / folder / device name / map_&lt;id&gt;.jpg and returns a texture, or
	/// null when the file is missing or empty. Its caller assigns whatever comes back.
	/// </summary>
	private Texture2D GetMapBackground(int pic_id)
	{
		string suffix = retinaProAtlasController.realDeviceName;
		string persistentPath = Application.persistentDataPath;
		string pathTofile = Path.Combine(persistentPath, "MapBackgrounds_07_2015");
		pathTofile = Path.Combine(pathTofile, suffix);

		// Parts 23, 33, 34 and 35 use a file name with a trailing underscore; every other id uses
		// map_<id>.jpg.
		if (pic_id == 23)
		{
			pathTofile = Path.Combine(pathTofile, "map_23_.jpg");
		}
		else if (pic_id == 33)
		{
			pathTofile = Path.Combine(pathTofile, "map_33_.jpg");
		}
		else if (pic_id == 34)
		{
			pathTofile = Path.Combine(pathTofile, "map_34_.jpg");
		}
		else if (pic_id == 35)
		{
			pathTofile = Path.Combine(pathTofile, "map_35_.jpg");
		}
		else
		{
			pathTofile = Path.Combine(pathTofile, "map_" + pic_id + ".jpg");
		}

		Texture2D tex = null;

		if (File.Exists(pathTofile) == false)
		{
			Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot load map background from persistent data by link [" + pathTofile + "]");
		}
		else
		{
			byte[] file = File.ReadAllBytes(pathTofile);

			if (file.Length > 0)
			{
				// The 256x256 size and format are only initial; LoadImage resizes the texture to
				// the decoded image.
				tex = new Texture2D(256, 256, TextureFormat.DXT1, false);
				tex.filterMode = FilterMode.Bilinear;
				tex.LoadImage(file);
				tex.Apply();
			}
			else
			{
				Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot read file [pathTofile] " + pathTofile);
			}
		}

		return tex;
	}

	/// <summary>
	/// The locals shadow the fields. With a null asset they start from the field values
	/// CreateMapNew already scaled to screen height, so corrector reduces to pixelSize. For
	/// example, width 1024 at pixelSize 2 becomes 2048.
	/// </summary>
	private void AddMapBackground (Texture2D asset, int num){

		float map_tex_width = this.map_tex_width;
		float map_tex_height = this.map_tex_height;
				
		if( asset != null ) {
			map_tex_width = asset.width;
			map_tex_height = asset.height;
		}
		
		float corrector = AppConfig.Instance.screenHeight * AppConfig.Instance.pixelSize / map_tex_height;

		map_tex_width *= corrector;
		map_tex_height *= corrector;
		
		// Only the last part is trimmed by lastMapPart. A zero width is counted in
		// mapNotLoadedWidth, and no sprite is created for that part.
		if( asset == null && num == _parts_quantity ) {
			map_tex_width *= lastMapPart;
			if( map_tex_width == 0f ) {

				mapNotLoadedWidth += this.map_tex_width * lastMapPart * AppConfig.Instance.pixelSize;
			}
		} else if( map_tex_width == 0f ) {
			mapNotLoadedWidth += this.map_tex_width * AppConfig.Instance.pixelSize;
		}
		
		if( map_tex_width != 0f ) {

			Vector3 pos = new Vector3 (0f, 0f, 0f);
			// Each part after the first is pulled back 1 unit per index, so it overlaps its
			// predecessor by 1. Part 3, for example, sits at 2·w·pixelSize − 2.
			pos.x = (num - 1) * this.map_tex_width * AppConfig.Instance.pixelSize;
			if( num > 1 ) {
				pos.x -= num - 1;	
			}
			pos.z = _parts_quantity - num;
			
			UITexture sprite = NGUITools.AddWidget<UITexture>(texture_container);

			// Each part gets its own material, so UpdateMap can set or clear one part's texture
			// without touching the others.
			sprite.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			if(asset != null) {
				sprite.material.mainTexture = asset;
			}
			sprite.name = "Background" + num;
			sprite.transform.localScale = new Vector3 (map_tex_width, map_tex_height, 0f);
			sprite.transform.localPosition = pos;

			// Dictionary.Add throws on a duplicate key, so each num may be added only once. The
			// list keeps creation order, which UpdateMap treats as part order.
			_map_backgrounds.Add (num, sprite);
			_map_backgrounds_tr.Add (sprite.transform);

			// Starts hidden. UpdateMap activates it when it lies inside the visible window.
			NGUITools.SetActive (sprite.gameObject, false);
			
			mapWidthReal += map_tex_width - 1;
		}
	}

	void FindPlaceHolders (){

		float map_tex_h = 822f;

		// Level, chest and jeep coordinates are scaled by pixelSize × map height / 822. For
		// example, pixelSize 1 and height 1644 give 2.
		placeHoldersMulty = AppConfig.Instance.pixelSize * map_tex_height / map_tex_h;

		mapMulty = 1f * placeHoldersMulty;

		_levels = new Dictionary <int, LevelPlaceholder> ();
		_gates = new Dictionary <string, Gate> ();
		_chests = new Dictionary <string, Chest> ();
		

		// When pixelSize is not 1, the background and all marker containers shift left together by
		// half the scaled map height, so markers keep their place over the backgrounds.
		if (AppConfig.Instance.pixelSize != 1f) {
			texture_container.transform.localPosition += new Vector3(-AppConfig.Instance.pixelSize * map_tex_height * 0.5f, 0f, texture_container.transform.localPosition.z);
			levelsContainer.localPosition += new Vector3(-AppConfig.Instance.pixelSize * map_tex_height * 0.5f, 0f, -1f);
			gatesContainer.localPosition += new Vector3(-AppConfig.Instance.pixelSize * map_tex_height * 0.5f, 0f, -1f);
			chestsContainer.localPosition += new Vector3(-AppConfig.Instance.pixelSize * map_tex_height * 0.5f, 0f, -1f);
		}
	}

	/// <summary>
	/// Runs after a successful area claim has raised max_level. The old highest level is redrawn as
	/// normal. The new one gets a fresh placeholder, replacing any friend avatar at that level, and
	/// starts hidden so ShowBaloon can reveal it with the jeep.
	/// </summary>
	private void EnableNextLevel () {
		
		TextAsset levels_text = Resources.Load("levels") as TextAsset;
		var levels_json = new JSONObject(levels_text.text);
		
		foreach(JSONObject level in levels_json["levels"].list) {
			
			int num = (int)level["num"].n;
			int area = num/10;
			if(area*10 != num) {
				area++;
			}
			
			if(num == (PlayerModel.Instance.player.max_level - 1) && _levels.ContainsKey(num)) {
				_levels [num].LookNormal ();
			
			} else if (num == PlayerModel.Instance.player.max_level) {
				GameObject level_placeholder = NGUITools.AddChild (levelsContainer.gameObject, levelPlaceHolder_pf);
				Vector3 pos = new Vector3 ((float)level ["x"].n, (float)level ["y"].n, 0f) * mapMulty;	
				pos.z = -1f;
				level_placeholder.transform.localPosition = pos;
				LevelPlaceholder my_lp = level_placeholder.GetComponent<LevelPlaceholder> ();
				if (_levelsFriends.ContainsKey(num) && _levelsFriends [num].gameObject != null) {
					Destroy (_levelsFriends [num].gameObject);
				}
				_levels [num] = my_lp;
				my_lp.MouseClick += new LevelPlaceholder.SendClick (StartLevel);
				my_lp.LookNew ();
				my_lp.SetLevelId (num);
				my_lp.ShowPhoto (PlayerModel.Instance.player.photo_Path, PlayerModel.Instance.player);
				
				NGUITools.SetActive (my_lp.gameObject, false);
				
				StartCoroutine (ShowBaloon (num));
				
			}
		}
	}

	/// <summary>
	/// The focus level is current_level, or max_level on the first map load. Its area is the level
	/// divided by 10, rounded up: level 23 gives 2, bumped to 3; level 30 stays 3. Areas from the
	/// focus down to 1 are built one per frame, then areas above it up to max_level's area, then
	/// friend avatars beyond max_level.
	/// </summary>
	private IEnumerator CreateLevelPlaceholdersByPack () {
		
		TextAsset levels_text = Resources.Load("levels") as TextAsset;
		var levels_json = new JSONObject(levels_text.text);

		currentLevelNum = PlayerModel.Instance.player.current_level;
		if (AppConfig.Instance.mapFirstLoad) {
			currentLevelNum = PlayerModel.Instance.player.max_level;
			AppConfig.Instance.mapFirstLoad = false;
		}
		int currentAreaNum = currentLevelNum / 10;
		if (currentAreaNum * 10 != currentLevelNum) {
			currentAreaNum++;
		}
		
		int workAreaNum = currentAreaNum;
		int createdCounter = 0;
		float startDelay = 0.1f;
		
		while (workAreaNum > 0) {
			
			CreatePackLevels (workAreaNum, levels_json);//with photos
			
			if (createdCounter == 0) {
				
				// If the focus level was not placed, for example when current_level is above
				// max_level and the pack was capped, the map centres on the highest placeholder
				// instead.
				if (_current_level_placeholder == null) {
					_current_level_placeholder = _max_level_placeholder;	
				}
				
				Vector3 center_point = new Vector3 (0f, 0f, 0f);
				center_point.x = -_current_level_placeholder.gameObject.transform.localPosition.x;
				center_point.y = -_current_level_placeholder.gameObject.transform.localPosition.y;
				center_point.x += 760f * AppConfig.Instance.dialogsMulty;
				// Centring happens once, after the first pack. The map is moved so the placeholder
				// sits 760 × dialogsMulty units to the right of this object's origin.
				gameObject.transform.localPosition = center_point;
			}
			yield return new WaitForEndOfFrame ();
			
			createdCounter++;
			workAreaNum--;
		}
		
		int maxLevelNum = PlayerModel.Instance.player.max_level;
		int maxAreaNum = maxLevelNum / 10;
		if (maxAreaNum * 10 != maxLevelNum) {
			maxAreaNum++;
		}

		if (currentAreaNum < maxAreaNum) {
			workAreaNum = currentAreaNum + 1;
			while (workAreaNum <= maxAreaNum) {
				
				CreatePackLevels (workAreaNum, levels_json);
				
				yield return new WaitForEndOfFrame ();
				
				workAreaNum++;
			}
		}
		
		yield return new WaitForSeconds (1f);
		
		// Assumes entry n-1 of the levels list is level n. Only levels with a friend in
		// friendsToLevels get a disabled avatar placeholder.
		for (int nextNum = PlayerModel.Instance.player.max_level + 1; nextNum <= levels_json["levels"].list.Count; nextNum ++) {
			if (PlayerModel.Instance.friendsToLevels.ContainsKey (nextNum)) {
			
				GameObject levelAvatar = NGUITools.AddChild (levelsContainer.gameObject, levelPlaceHolder_pf);
				LevelPlaceholder lp = levelAvatar.GetComponent<LevelPlaceholder> ();
				if (!_levelsFriends.ContainsKey(nextNum)) {
					_levelsFriends.Add(nextNum, lp);
				}
			
				JSONObject level_avatar_json = levels_json ["levels"].list [nextNum - 1];
			
				Vector3 pos = new Vector3 ((float)level_avatar_json ["x"].n, (float)level_avatar_json ["y"].n, 0f) * mapMulty;	
				pos.z = -1f;
			
				lp.transform.parent = levelsContainer;
				lp.transform.localPosition = pos;
			
				if (level_avatar_json ["t"] != null) {
					if (level_avatar_json ["t"].str == "l") {
						lp.avatarPosition = AvatarPosition.Left;
					}
					if (level_avatar_json ["t"].str == "r") {
						lp.avatarPosition = AvatarPosition.Right;
					}
					if (level_avatar_json ["t"].str == "b") {
						lp.avatarPosition = AvatarPosition.Bottom;
					}
				}
			
				lp.LookDisabled ();
				lp.SetLevelId (nextNum);
				lp.ShowPhoto (PlayerModel.Instance.friendsToLevels [nextNum].photo_Path, PlayerModel.Instance.friendsToLevels [nextNum]);
				
			}
		}

		// Forced, so marker visibility is recomputed even when the map did not move far enough.
		UpdateMap(true);
		_pop_ups_controller_cs.waiting.FadeOut (0.04f, 1);
		yield break;
	}
	
	/// <summary>
	/// Area n covers levels 10n-9 to 10n, capped at max_level. Area 3 with max_level 24, for
	/// example, gives 21 to 24. The pack prefab is spawned off-screen at twice the screen width;
	/// its placeholders, taken by index from 0, are reparented to levelsContainer and positioned
	/// from the JSON.
	/// </summary>
	private void CreatePackLevels(int workAreaNum, JSONObject levelsJSON) {
		
		int levelNumFrom = workAreaNum * 10 - 9;
		int levelNumTo = workAreaNum * 10;
		if (levelNumTo > PlayerModel.Instance.player.max_level) {
			levelNumTo = PlayerModel.Instance.player.max_level;	
		}
		
		GameObject pack = NGUITools.AddChild (levelsContainer.gameObject, placeholdersPack_pf);
		pack.transform.localPosition = new Vector3(Screen.width * 2f, 0f, 0f);
		PlaceholdersPackManager ppManager = pack.GetComponent<PlaceholdersPackManager> ();
		
		int placeHolderNum = 0;
		for (int nextNum = levelNumFrom; nextNum <= levelNumTo; nextNum ++) {
			
			LevelPlaceholder lp = ppManager.levels [placeHolderNum];
			JSONObject level_json = levelsJSON ["levels"].list [nextNum - 1];
			
			Vector3 pos = new Vector3 ((float)level_json ["x"].n, (float)level_json ["y"].n, 0f) * mapMulty;	
			pos.z = -1f;
			
			lp.transform.parent = levelsContainer;
			lp.transform.localPosition = pos;
			
			if (level_json ["t"] != null) {
				if (level_json ["t"].str == "l") {
					lp.avatarPosition = AvatarPosition.Left;
				}
				if (level_json ["t"].str == "r") {
					lp.avatarPosition = AvatarPosition.Right;
				}
				if (level_json ["t"].str == "b") {
					lp.avatarPosition = AvatarPosition.Bottom;
				}
			}
			
			NGUITools.SetActive (lp.gameObject, true);
			_levels [nextNum] = lp;
			lp.SetLevelId (nextNum);
			lp.MouseClick += new LevelPlaceholder.SendClick (StartLevel);
			
			// Stars are keyed by level - 1. A highest level without stars looks new; if the player
			// just advanced, it is hidden and revealed by the jeep animation.
			if (nextNum == PlayerModel.Instance.player.max_level) {
				if (PlayerModel.Instance.player.stars.ContainsKey (nextNum - 1)) {
					
					lp.ShowStars (PlayerModel.Instance.player.stars [nextNum - 1]);
					lp.LookNormal ();
					
				} else {
					lp.ShowStars (0);
					lp.LookNew ();
					
					if (PlayerModel.Instance.player.max_level >= 2 && LevelModel.Instance.has_advanced_level && nextNum >= 2) {
						NGUITools.SetActive (lp.gameObject, false);
						StartCoroutine (ShowBaloon (nextNum));
					}
				}
			} else {
				if (PlayerModel.Instance.player.stars.ContainsKey (nextNum - 1)) {
					lp.ShowStars (PlayerModel.Instance.player.stars [nextNum - 1]);
				}
				lp.LookNormal ();
			}
			
			if (nextNum == currentLevelNum) {//me
				lp.ShowPhoto (PlayerModel.Instance.player.photo_Path, PlayerModel.Instance.player);
				_current_level_placeholder = lp;
			} else {
				if (PlayerModel.Instance.friendsToLevels.ContainsKey (nextNum)) {
					lp.ShowPhoto (PlayerModel.Instance.friendsToLevels [nextNum].photo_Path, PlayerModel.Instance.friendsToLevels [nextNum]);
				}
			}
			
			// Tracks the placeholder with the largest level id across all packs, for the centring
			// fallback.
			if (_max_level_placeholder == null) {
				_max_level_placeholder = lp;
			} else if (_max_level_placeholder.level_id < lp.level_id) {
				_max_level_placeholder = lp;
			}
			
			placeHolderNum ++;	
		}
	}

	/// <summary>
	/// Reads the gates JSON to decide whether to claim an area. Gate num is a 1-based area index. A
	/// claim is sent when that area is owned, the player sits on its last level with at least one
	/// star there, and the next area is not owned.
	/// </summary>
	private void CreateGates () {
		
		if (PlayerModel.Instance.player != null && PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if (AppModel.Instance.areas_library == null) {
			Debug.LogWarning("AppModel.Instance.areas_library is NULL");
			return;
		}

		_gates = new Dictionary <string, Gate> ();
		
		TextAsset gates_text = Resources.Load("gates") as TextAsset;
		var gates = new JSONObject(gates_text.text);
		
		foreach(JSONObject gate in gates["gates"].list) {
			
			int num = (int)gate["num"].n;

			AreaVO area = AppModel.Instance.areas_library[num-1];
			if(area.owned) {

				AreaVO nextArea = null;
				if(AppModel.Instance.areas_library.Count > num) {
					nextArea = AppModel.Instance.areas_library[num];
				}
				
				bool nextAreaOwned = false;
				
				if(nextArea != null && nextArea.owned) {
					nextAreaOwned = true;
				} else {
					nextAreaOwned = false;
				}
				
				if( area.levels_library.Count > 0 && PlayerModel.Instance.player.max_level == area.levels_library[area.levels_library.Count-1].number
				   && PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.max_level-1)
				   && PlayerModel.Instance.player.stars[PlayerModel.Instance.player.max_level-1]>0
				   && !nextAreaOwned ) {

					ClaimArea(null);
				}
			}	
		}
	}

	/// <summary>
	/// Chests whose num is within TREASURES and whose area is owned are created unlocked. A chest
	/// is opened once overall stars reach its threshold.
	/// </summary>
	private void CreateChests () {
		
		TextAsset chests_text = Resources.Load("chests") as TextAsset;
		var chests = new JSONObject(chests_text.text);
		
		foreach(JSONObject chest in chests["chests"].list) {
			
			int num = (int)chest["num"].n;
			
			if(num <= AppConfig.Instance.TREASURES.Count && AppModel.Instance.areas_library[num-1].owned) {
				
				GameObject chest_placeholder = NGUITools.AddChild(levelsContainer.gameObject, chest_pf);
				Vector3 pos = new Vector3((float)chest["x"].n, (float)chest["y"].n, 0f) * mapMulty;	
				pos.z = -1f;
				chest_placeholder.transform.localPosition = pos;
				
				Chest my_chest = chest_placeholder.GetComponent<Chest>();
				my_chest.Descripion(AppConfig.Instance.TREASURES[num-1].stars);
				my_chest.Unlock();
				
				if(PlayerModel.Instance.player.overall_stars >= AppConfig.Instance.TREASURES[num-1].stars) {
					my_chest.Open();
				}
				
				_chests[num.ToString()] = my_chest;
				
				if(LevelModel.Instance.is_treasure_won) {
					TreasureVO my_treasure = AppConfig.Instance.TREASURES[num-1];

					// After a treasure win, the first chest whose threshold is within 3 of overall
					// stars gets the coin throw. A threshold of 60 matches 57 to 63. The break
					// also stops creating any later chests in this pass.
					if((my_treasure.stars-3) <= PlayerModel.Instance.player.overall_stars && (my_treasure.stars + 3) >= PlayerModel.Instance.player.overall_stars){
						
						StartCoroutine(ThrowTreasue(my_chest, my_treasure));
						LevelModel.Instance.is_treasure_won = false;
						break;
					}
				}
			}	
		}
	}

	/// <summary>
	/// Waits 1 s so the placeholders exist, then runs the jeep between the placeholders of
	/// maxLevelNum and the level before it. Both keys must be in _levels.
	/// </summary>
	private IEnumerator ShowBaloon (int maxLevelNum) {
		yield return new WaitForSeconds (1f);
		GameObject jeep = NGUITools.AddChild (levelsContainer.gameObject, jeep_pf);
		jeep.transform.localScale *= placeHoldersMulty;
		JeepAnimation jeepAni = jeep.GetComponent<JeepAnimation>();
		jeepAni.RunJeep (_levels [maxLevelNum].transform, _levels [maxLevelNum - 1].transform);
		
		if (_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot (AppConfig.Instance.GetClipByName ("jeep"));
		}
		
		LevelModel.Instance.has_advanced_level = false;
	}
	
	private IEnumerator ThrowTreasue(Chest chest, TreasureVO treasure)
	{
		yield return new WaitForSeconds(2f);
		
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("chest"));
		}
		
		// The loop throws one coin object per step while i stays below coins / 5. Each object is
		// worth 5 cash when collected.
		float coins = treasure.coins / 5;
		
		for(int i=0; i<coins; i++) {
			ThrowCoins(5, chest.transform.localPosition, false);
		}

		// Centres the map on the chest, offset by half the screen width times dialogsMulty.
		Vector3 center_point = new Vector3 (-chest.gameObject.transform.localPosition.x, -chest.gameObject.transform.localPosition.y, 0f);
		center_point.x += Screen.width * 0.5f * AppConfig.Instance.dialogsMulty;
		gameObject.transform.localPosition = center_point;

		UpdateMap();
	}
	
	/// <summary>
	/// First stage of a coin's flight: it moves 40 to 60 units sideways toward x = 0 and 20 to 40
	/// up over 0.1 s. The direction is set by the sign of x.
	/// </summary>
	private void ThrowCoins(int coins, Vector3 point, bool spent = true)
	{
		GameObject coin = NGUITools.AddChild(levelsContainer.gameObject, coin_pf);
		_coins_award.Add(coin);
		coin.transform.localPosition = point;
		
		int rndDelta = 1;
		if (point.x > 0) {
			rndDelta = -1;
		}
		Vector3 pos = new Vector3 (UnityEngine.Random.Range(point.x + 40 * rndDelta, point.x + 60 * rndDelta), UnityEngine.Random.Range(point.y + 20f, point.y + 40f), 0f);
		
		TweenPosition tp = coin.GetComponent<TweenPosition>();
		
		if(tp != null)
		{
			tp.duration = 0.1f;
			tp.delay = 0f;
			tp.method = UITweener.Method.EaseIn;
			tp.from = point;
			tp.to = pos;
			
			tp.onFinished += OnThrowCoinFinished;
			tp.Reset();
			tp.enabled = true;
		}
		else OnThrowCoinFinished(null);
	}
	
	/// <summary>
	/// Second stage: it moves another 40 to 60 units sideways and 20 to 40 down. The finished
	/// handler is swapped so the next tween end goes to OnThrowCoinOut.
	/// </summary>
	private void OnThrowCoinFinished(UITweener tween)
	{
		TweenPosition tp = tween.gameObject.GetComponent<TweenPosition>();
		Vector3 point = tp.gameObject.transform.localPosition;

		int rndDelta = 1;
		if (point.x > 0) {
			rndDelta = -1;
		}
		Vector3 pos = new Vector3 (UnityEngine.Random.Range(point.x + 40 * rndDelta, point.x + 60 * rndDelta), UnityEngine.Random.Range(point.y - 20f, point.y - 40f), 0f);
		
		if(tp != null) {
			tween.onFinished -= OnThrowCoinFinished;
			tp.duration = 0.1f;
			tp.delay = 0f;
			tp.method = UITweener.Method.EaseIn;
			tp.from = point;
			tp.to = pos;
			
			tp.onFinished += OnThrowCoinOut;
			tp.Reset();
			tp.enabled = true;
		} else {
			OnThrowCoinOut(null);
		}
	}

	/// <summary>
	/// Each landed coin schedules one collection 3 s later. Every scheduled call takes the oldest
	/// coin in _coins_award, not necessarily this one.
	/// </summary>
	private void OnThrowCoinOut(UITweener tween) {
		if (tween != null) {
			tween.onFinished -= OnThrowCoinOut;
			Invoke ("CollectCoinsInvoke", 3f);
		}
	}
	
	private void CollectCoinsInvoke() {
		CollectCoins (null);
	}

	/// <summary>
	/// With no click event, it takes the oldest queued coin. The coin fades out while it tweens for
	/// 1 s toward a point offset by half a screen left and half a screen up, scaled by pixelSize.
	/// </summary>
	private void CollectCoins(ClickSenderEvent cse) {
		
		GameObject go = null;
		if(cse != null) {
			go = cse.clicked_game_object;
		} else {
			if(_coins_award.Count > 0) {
				go = _coins_award[0];
				_coins_award.RemoveAt(0);
			}
		}
		
		if(go != null) {
			TweenPosition tp = go.GetComponent<TweenPosition>();
			Vector3 point = tp.gameObject.transform.localPosition;
			
			float x = point.x - Screen.width * 0.5f * AppConfig.Instance.pixelSize;
			float y = point.y + Screen.height * 0.5f * AppConfig.Instance.pixelSize;
			
			Vector3 pos = new Vector3(x, y, 0f);
			
			TweenAlpha.Begin(go, 1f, 0f);
			
			if(tp != null) {
				tp.duration = 1f;
				tp.method = UITweener.Method.EaseIn;
				tp.from = point;
				tp.to = pos;
				
				tp.onFinished += OnCollectCoinsFinish;
				tp.Reset();
				tp.enabled = true;
			} else OnCollectCoinsFinish(null);
		}
	}

	/// <summary>
	/// Each finished coin flight adds 5 cash and notifies the player model listeners.
	/// </summary>
	private void OnCollectCoinsFinish(UITweener tween) {
		
		if (tween != null) {
			tween.onFinished -= OnCollectCoinsFinish;
			PlayerModel.Instance.player.cash += 5;
			
			PlayerModel.Instance.Updated ();
		}
	}

	private void ZoomToPoint(Vector3 point)
	{
		Hashtable tweenPars = new Hashtable();
		tweenPars.Add("position", point);
		tweenPars.Add("islocal", true);
		tweenPars.Add("time", 0.4f);
		tweenPars.Add("easetype", iTween.EaseType.linear);
		tweenPars.Add("oncomplete", "PlayerCanContinue");
		tweenPars.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(this.gameObject, tweenPars);
	}
	
	private void PlayerCanContinue () {}
	
	/// <summary>
	/// The RemoteManager is configured once, lazily, with AMF headers and the gateway URL;
	/// ClaimArea shares the same setup. The lives request has no parameters.
	/// </summary>
	public void UpdateLivesFromServer()
	{
		if (_remote_manager == null)
		{
			_remote_manager = this.gameObject.GetComponent<RemoteManager>();
			
			//Headers
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");

			//Remote Manager
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		//Params
		Amf3Array p = new Amf3Array();
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, p);
		request.successHandler += OnRefreshLivesSuccess;
		request.failHandler += OnRefreshLivesFail;
		_remote_manager.Call(request);
	}
	
	private void OnRefreshLivesSuccess(object data)
	{
		if(data != null)
		{
			object lives_total = ((AMFResponse)data).body.Content;
			
			// Lives arrive fractional. The floor is the whole-life count, and the fraction is
			// progress toward the next life.
			double lives_db = Math.Floor((double) Resolver.Resolve(lives_total, new string[]{"lives"}));
			PlayerModel.Instance.player.lives = (int)lives_db;
			
			int lives_slots_count = (int)Resolver.Resolve(lives_total, new string[]{"lifeSlots"});
			
			PlayerModel.Instance.player.life_slots = lives_slots_count;
			
			if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
				
				// The remaining wait is the refill time minus the fraction's share of it. With
				// lives 2.25 and refill time 1200, 300 has elapsed, so life_refill_time =
				// current_time + 900.
				double time_delay = ((double)Resolver.Resolve(lives_total, new string[]{"lives"}) - (int)lives_db) * AppConfig.Instance.LIFE_REFILL_TIME;
				time_delay = AppConfig.Instance.LIFE_REFILL_TIME - time_delay;
				
				time_delay = Math.Round(time_delay);
				
				time_delay = ChronoModel.Instance.current_time + time_delay;
				
				ChronoModel.Instance.life_refill_time = (int)time_delay;
			} else {
				ChronoModel.Instance.life_refill_time = 0;
			}
			
			int freeLives;
			string freeLivesTime = Resolver.Resolve(lives_total, new string[]{"freeLives"}).ToString();
			
			// If the value does not parse, TryParse leaves freeLives at 0.
			int.TryParse(freeLivesTime, out freeLives);
			
			ChronoModel.Instance.SetUnlimitedLivesTime(freeLives);
			
			ChronoModel.Instance.InitTimer ();	
		}
		
		// Called even when the response carried no data.
		PlayerModel.Instance.Updated();
	}
	
	private void OnRefreshLivesFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	
	#region Claim Area
	
	/// <summary>
	/// areas_library is 0-based while area numbers are 1-based elsewhere, so index level.area picks
	/// the area after max_level's area. If there is none, a simple message panel is shown instead
	/// of a request.
	/// </summary>
	private void ClaimArea(ClickSenderEvent cse)
	{
		LevelVO level = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level-1];
		AreaVO area = null;
		
		if(AppModel.Instance.areas_library.Count > level.area) {
			area = AppModel.Instance.areas_library[level.area];
		} else {
			_pop_ups_controller_cs.ShowPanel("simple_message");
			return;
		}

		if (_remote_manager == null) {
			_remote_manager = this.gameObject.GetComponent<RemoteManager>();
			
			//Headers
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");

			//Remote Manager
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}

		//Params
		Amf3Array p = new Amf3Array();
		p.DenseArray.Add(area.number);
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.CLAIM_AREA_METHOD, p);
		
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationUnlock"));
		}
		
		request.successHandler += OnClaimAreaSuccess;
		request.failHandler += OnClaimAreFail;
		_remote_manager.Call(request);
	}
	
	/// <summary>
	/// Appends only levels numbered above the last known level, each also to its area at index area
	/// - 1. It then marks the area after max_level's area owned (looked up before the increment),
	/// raises max_level, and re-runs EnableNextLevel and Panels.
	/// </summary>
	private void OnClaimAreaSuccess(object data)
	{
		if (PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if(data != null) {
			object new_data = ((AMFResponse)data).body.Content;
			
			Amf3Array areaLevelsArray = (Amf3Array)Resolver.Resolve(new_data, new string[]{"nextAreaLevels"});
			int size = areaLevelsArray.DenseArray.Count;

			LevelVO lastLevel = null;
			LevelVO level = null;
			if (AppModel.Instance.levels_library.Count > 0) {
				lastLevel = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1];
			}
			AreaVO area = null;
			
			for(int i=0; i<size; i++) {
				
				Amf3Object level_data = (Amf3Object)areaLevelsArray.DenseArray[i];
				level = new LevelVO();
				level.FillData(level_data);
				
				if (lastLevel == null || level.number > lastLevel.number) {
					AppModel.Instance.levels_library.Add(level);
					
					area = AppModel.Instance.areas_library[level.area-1];
					
					if(area != null) {
						area.levels_library.Add(level);
					}
				}
			}
		}
		
		LevelVO level_max = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];
		AreaVO area_max = AppModel.Instance.areas_library[level_max.area];
		area_max.owned = true;

		PlayerModel.Instance.player.max_level++;

		PlayerModel.Instance.Updated ();
		
		FacebookController.Instance.DoUnlockZoneCall(area_max.number - 1);

		EnableNextLevel();

		Panels();
	}
	
	private void OnClaimAreFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	#endregion Claim Area

	/// <summary>
	/// Records the chosen level in both models; the level object is null when the library has no
	/// entry for it. The pre-level panel, tablet or phone, opens when the player has lives or
	/// unlimited lives are running (time above -1); otherwise the lives panel opens.
	/// </summary>
	private void StartLevel(int level_id) {
		
		if(!_double_touch) {
			
			if(_pop_ups_controller_cs.Audio_Source) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationClick"));
			}

			LevelModel.Instance.current_level = level_id;
			if(AppModel.Instance.levels_library.Count > level_id - 1) {
				LevelModel.Instance.level = AppModel.Instance.levels_library[level_id-1];
			} else {
				LevelModel.Instance.level = null;
			}
			PlayerModel.Instance.player.current_level = level_id;

			if(LevelModel.Instance.level != null && string.IsNullOrEmpty(LevelModel.Instance.level.mode)) {
				LevelModel.Instance.level.InitLevelData();
			}
			
			if( PlayerModel.Instance.player.lives>0 || ChronoModel.Instance.unlimited_lifes_time>-1) {
				if(AppConfig.Instance.isTablet())
				{
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle_tablet");
				}
				else
				{
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle");
				}
			} else {	
				_pop_ups_controller_cs.ShowPanel("life");
			}
		}
	}

	void OnDisable () {
	
	}

	public void SetDepth(int my_depth) {
		min_depth = my_depth;
	}
	
	/// <summary>
	/// Returns early when the map has moved less than a quarter part width since the last run,
	/// unless forced. maxDeltaReal works out to 1.5 screen widths, and part i is tested at (i-1)
	/// part widths.
	/// </summary>
	private void UpdateMap(bool forceUpdate = false)
	{
		if (_map_backgrounds_tr == null) {
			return;
		}
		
		float currPosX = transform.localPosition.x;
		
		if ( ! forceUpdate && Mathf.Abs(lastDragX - currPosX) < map_tex_width * AppConfig.Instance.pixelSize * 0.25f) {
			return;
		}

		string suffix = retinaProAtlasController.realDeviceName;
		
		float maxDeltaX = 1.5f * AppConfig.Instance.screenWidth / (map_tex_width * AppConfig.Instance.pixelSize);
		float maxDeltaReal = maxDeltaX * map_tex_width * AppConfig.Instance.pixelSize;
		
		
		float minPosX = float.MaxValue;
		float maxPosX = float.MinValue;
		
		float posX = 0;
		bool wasSetActive = true;
		bool nowIsActive = true;
		bool isChanged = false;
		bool wasChanged = false;
		
		for (int i = 0; i < _map_backgrounds_tr.Count; i++) {
			Transform tr = _map_backgrounds_tr[i];
			UITexture tex = tr.gameObject.GetComponent<UITexture>();
			
			wasSetActive = NGUITools.GetActive(tex.gameObject);
			posX = (i - 1f) * map_tex_width * AppConfig.Instance.pixelSize;
			// With screenWidth 1000, part width 1000 and currPosX -5000, a part is active when
			// 3500 < posX < 6500, so parts with i = 5, 6 and 7 are active.
			nowIsActive = posX < (maxDeltaReal - currPosX) && posX > (-maxDeltaReal - currPosX);
			
			if (wasSetActive != nowIsActive) {
				if (nowIsActive) {
					if (i < 2) {
						if (suffix == "iPhone@2x") {
							suffix = "iPad";
						}
						tex.material.mainTexture = (Texture2D)Resources.Load("MapBackgrounds/"+suffix+"/map_" + (i+1), typeof(Texture2D));
					} else {
						tex.material.mainTexture = GetMapBackground(i + 1);
					}
					wasChanged = true;
				} else {
					// Only disk-loaded textures (i >= 2) are destroyed. The first two are bundled
					// Resources and are just unassigned.
					if (i >= 2) {
						DestroyImmediate(tex.material.mainTexture, true);
					}
					tex.material.mainTexture = null;
				}
				NGUITools.SetActive(tex.gameObject, nowIsActive);
				isChanged = true;
			}
			
			if (nowIsActive) {
				// Active markers are bounded from half a part width to one and a half part widths
				// past each active part's test position. Levels and chests outside these bounds
				// are hidden.
				minPosX = Mathf.Min(minPosX, posX + 0.5f * map_tex_width * AppConfig.Instance.pixelSize);
				maxPosX = Mathf.Max(maxPosX, posX + 1.5f * map_tex_width * AppConfig.Instance.pixelSize);
			}
		}

		// Stops the drag object's ongoing movement whenever a texture was loaded in this pass.
		if (wasChanged && _mapBackgroundUIDrag != null)
		{
			_mapBackgroundUIDrag.CancelMovement();
		}
		
		if (forceUpdate || isChanged) {
			float itemPosX = 0f;
			foreach(KeyValuePair<int, LevelPlaceholder> go in _levels) {
				itemPosX = go.Value.gameObject.transform.localPosition.x;
				wasSetActive = NGUITools.GetActive(go.Value.gameObject);
				nowIsActive = itemPosX >= minPosX && itemPosX <= maxPosX;
				if (wasSetActive != nowIsActive) {
					NGUITools.SetActive(go.Value.gameObject, nowIsActive);
				}
			}
			
			foreach(KeyValuePair<string, Chest> go in _chests) {
				itemPosX = go.Value.gameObject.transform.localPosition.x;
				wasSetActive = NGUITools.GetActive(go.Value.gameObject);
				nowIsActive = itemPosX >= minPosX && itemPosX <= maxPosX;
				if (wasSetActive != nowIsActive) {
					NGUITools.SetActive(go.Value.gameObject, nowIsActive);
				}
			}
		}

		// Stores the position used for the next quarter-width movement check.
		lastDragX = currPosX;
	}
}
