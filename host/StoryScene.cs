// Scene "Story": the story pictures in a dragged grid (StoryPanel) with their captions, the arrows and close.
using UnityEngine;

public static partial class Scenes
{
	// The renderer's part: the picture in view and the size of its texture ("loading" until it has one).
	class StoryLook : MonoBehaviour
	{
		public StoryPanel story;
		public UILabel look;

		void Update()
		{
			StoryImg[] imgs = story._imgs;
			if (imgs == null || imgs.Length == 0) return;
			int n = (int)Mathf.Clamp(Mathf.RoundToInt(-(story.panel.transform.localPosition.x + imgs[0].transform.localPosition.x) / story.grid.cellWidth), 0, imgs.Length - 1);
			Texture t = imgs[n].ui_texture.material == null ? null : imgs[n].ui_texture.material.mainTexture;
			look.text = "picture " + (n + 1) + " of " + imgs.Length + ": " + (t == null ? "loading" : t.width + "x" + t.height);
		}
	}

	// A button with its sprite (the story arrows and close).
	static GameObject Arrow(string name, GameObject parent)
	{
		GameObject go = Button(name, parent);
		Add<UISprite>("sprite", go);
		return go;
	}

	// A story picture: the StoryImg, its texture and its caption.
	static StoryImg Picture(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIDragPanelContents>();
		StoryImg img = go.AddComponent<StoryImg>();
		img.ui_texture = Add<UITexture>("image", go);
		return img;
	}

	static void BuildStory()
	{
		StoryPanel story = Add<StoryPanel>("StoryPanel");
		GameObject root = story.gameObject;
		story.container = Obj("container", root);
		story.container.AddComponent<TweenPosition>().enabled = false;
		story.panel = Add<UIDraggablePanel>("panel", story.container);
		story.panel.gameObject.AddComponent<UIPanel>();
		story.grid = Add<UIGrid>("grid", story.panel.gameObject);
		story.grid.gameObject.AddComponent<UICenterOnChild>();
		story._imgs = new StoryImg[4];
		story._labels = new UILabel[4];
		for (int i = 0; i < 4; i++) {
			story._imgs[i] = Picture("story " + (i + 1), story.grid.gameObject);
			story._labels[i] = Add<UILabel>("caption", story._imgs[i].gameObject);
		}
		story.close_btn_go = Arrow("Close", root);
		story.arrow_left_btn_go = Arrow("Left", root);
		story.arrow_right_btn_go = Arrow("Right", root);
		story.waiting_go = Add<UILabel>("waiting", root).gameObject;
		story.waiting_go.GetComponent<UILabel>().text = "Loading...";
		StoryLook look = root.AddComponent<StoryLook>();
		look.story = story;
		look.look = Add<UILabel>("look", root);
	}
}
