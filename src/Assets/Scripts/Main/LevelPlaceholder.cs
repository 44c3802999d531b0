/*
 * Drives one level button on a map: it shows the level number and a star rating, switches between
 * new, normal, disabled and hidden looks, and raises MouseClick with its level_id when tapped. The
 * dialogsMulty sizing runs after the first enable. Star values set before that are held in stars
 * and applied then. Avatars are attached only after a Look method has set a visible mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelPlaceholder : MonoBehaviour
{
	public delegate void SendClick(int level_id);
	public event SendClick MouseClick = null;

	public UILabel ui_label;
	public UISprite background;
	public UISprite starSprite;
	public GameObject arrow;
	public GameObject placeholderAnimation;
	[HideInInspector]public GameObject arrow_go;

	public GameObject avatarPlaceholder;

	public int min_depth;
	public int max_depth;

	public int level_id;
	public AvatarPosition avatarPosition;
	
	private UITexture ui_texture;
	
	private string _mode;
	private bool reInited;
	
	private int stars;
	private GameObject currLevelAnim;
	
	void Awake()
	{
		reInited = false;
		Vector3 label_pos = ui_label.transform.localPosition;
		label_pos.z = -2;
		ui_label.transform.localPosition = label_pos;	
		ui_label.transform.localScale *= AppConfig.Instance.dialogsMulty;
		
		ui_texture = null;
		
		UIDragObjectNoLate drag = gameObject.GetComponent<UIDragObjectNoLate>();
		// Dragging is switched off at start, and nothing in this class turns it back on.
		drag.enabled = false;
	}

	void OnEnable()
	{
		StartCoroutine(ReinitPlaceholder());
	}
	
	IEnumerator ReinitPlaceholder()
	{
		// The setup runs only once; later enables leave at once because reInited stays true.
		if (reInited) yield break;
		
		background.MakePixelPerfect();
		
		yield return new WaitForEndOfFrame();
		
		BoxCollider bx = gameObject.GetComponent<BoxCollider>();
		bx.size *= AppConfig.Instance.dialogsMulty;
		
		reInited = true;
		
		// Applies any star count that ShowStars stored before setup finished.
		ShowStars(stars);
		
		// The arrow appears only for levels 2 and 3, and only while the player's max_level equals
		// this level. The arrow_go check keeps a second arrow from being added.
		if ((level_id == 2 && PlayerModel.Instance.player.max_level == 2) || (level_id == 3 && PlayerModel.Instance.player.max_level == 3))
		{
			if (arrow_go == null)
			{
				yield return new WaitForEndOfFrame();
				
				arrow_go = NGUITools.AddChild(gameObject, arrow);
				
				// Sits 100 units above the placeholder, scaled by dialogsMulty.
				arrow_go.transform.localPosition = new Vector3(0, 100 * AppConfig.Instance.dialogsMulty, 0);
				
				TutorialView tutManager = arrow_go.GetComponent<TutorialView>();
				tutManager.DressMe(TextUtil.Instance.GetText("Tutorial.Text.Touch"), -1, gameObject, gameObject);

				NGUITools.SetActive(arrow_go, true);
			}
		}
		
		yield break;
	}
	
	void OnClick()
	{
		// With no subscriber the click does nothing, and the arrow stays.
		if (MouseClick != null)
		{			
			MouseClick(level_id);
			if (arrow_go != null) Destroy(arrow_go);
		}
	}
	
	public void SetLevelId(int id)
	{
		level_id = id;
		if (ui_label != null) ui_label.text = level_id.ToString();
	}
	
	public void Hide()
	{
		_mode = "hide";
		NGUITools.SetActive(gameObject, false);
	}
	
	public void LookNew()
	{
		_mode = "new";
		background.spriteName = "level_placeholder_back_current";
		
		if (placeholderAnimation != null)
		{
			currLevelAnim = NGUITools.AddChild(gameObject, placeholderAnimation);
			UISprite anim_sprite = currLevelAnim.GetComponent<UISprite>();
			if (anim_sprite != null) anim_sprite.MakePixelPerfect();
			currLevelAnim.transform.localScale *= 0.9f;
		}
	}
	
	public void LookNormal()
	{
		_mode = "normal";
		background.spriteName = "level_placeholder_back";
		
		if (currLevelAnim != null)
		{
			NGUITools.Destroy(currLevelAnim);
			currLevelAnim = null;
		}
	}
	
	public void LookDisabled()
	{
		_mode = "disabled";
		background.spriteName = "level_placeholder_back";
		background.alpha = 0.5f;
		ui_label.alpha = 0.8f;
		if (currLevelAnim != null)
		{
			NGUITools.Destroy(currLevelAnim);
			currLevelAnim = null;
		}
		
	}

	public void HidePhoto()
	{
	}

	public void ShowPhoto(string photo_path, UserVO user)
	{
		// Before any Look method (_mode still null) or after Hide, no avatar is added.
		if (_mode != "new" && _mode != "normal" && _mode != "disabled")
		{
			return;
		}
		if (user != null)
		{
			GameObject avatarP = NGUITools.AddChild(gameObject, avatarPlaceholder);
			LevelPlaceholderAvatar avatarScript = avatarP.GetComponent<LevelPlaceholderAvatar>();
			avatarScript.levelPlaceholder = this;
			avatarScript.Init(photo_path, user);
		}
		else
		{
			Debug.Log("[ShowPhoto] user is null");
		}
	}
	
	public void ShowStars(int a)
	{
		stars = a;
		// Until setup has run the value is only stored; ReinitPlaceholder applies it later.
		if (!reInited) return;
		
		// 1, 2 or 3 picks a star sprite; 0 or any other value hides the star object. The star's
		// local position is then scaled by dialogsMulty each time this point is reached.
		if (a == 1) starSprite.spriteName = "level_placeholder_star_1";
		else if (a == 2) starSprite.spriteName = "level_placeholder_star_2";
		else if (a == 3) starSprite.spriteName = "level_placeholder_star_3";
		else
		{
			NGUITools.SetActive(starSprite.gameObject, false);
		}
		starSprite.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		starSprite.MakePixelPerfect();
	}
	
	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
		// The placeholder spans four depths, e.g. 10 gives 10 to 13.
		max_depth = min_depth + 3;
	}
}
