// The booster tutorials' overlay of both scenes: a full-screen blocker, the bobbing arrow, the speech bubble, the circle
// over a booster and the box over Play (inactive until a tutorial places them), and the in-level arrow hints.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the body both tutorial panels share and leaves it inactive; the arrow object is also
	/// created inactive, while the bubble and background follow the root. The out parameters return
	/// the pieces each panel manager must be given, so the caller assigns them right after this
	/// returns.
	/// </summary>
	static GameObject TutorialOverlay(GameObject parent, out Transform arrow, out TutorialTextPanelManager text, out UISprite background)
	{
		GameObject go = Obj("tutorialPanel", parent, false);
		go.AddComponent<BoxCollider>();
		TutArrowManager am = Add<TutArrowManager>("arrow", go, false);
		am.arrowSprite = am.gameObject.AddComponent<UISprite>();
		am.gameObject.AddComponent<UILabel>().text = "arrow";
		arrow = am.transform;
		text = Add<TutorialTextPanelManager>("textPanel", go);
		text.title = Add<UILabel>("title", text.gameObject);
		text.description = Add<UILabel>("description", text.gameObject);
		background = Add<UISprite>("background", go);
		return go;
	}

	/// <summary>
	/// Creates the target inactive with a BoxCollider, so it can take a click once a tutorial
	/// activates it. T may be the circle or any subclass of it, such as the box.
	/// </summary>
	static T TutorialTarget<T>(string name, GameObject parent) where T : TutorialCircleManager
	{
		T t = Add<T>(name, parent, false);
		t.gameObject.AddComponent<BoxCollider>();
		// The label text follows the name: only "tutorial1Boxes" gets "box", and any other name
		// gets "circle".
		t.gameObject.AddComponent<UILabel>().text = name == "tutorial1Boxes" ? "box" : "circle";
		return t;
	}

	/// <summary>
	/// Differs from PreLevelTutorialPanel only in the manager it adds and in using the in-level
	/// circle type.
	/// </summary>
	static TutorialPanelManager LevelTutorialPanel(GameObject parent)
	{
		GameObject go = TutorialOverlay(parent, out Transform arrow, out TutorialTextPanelManager text, out UISprite background);
		TutorialPanelManager p = go.AddComponent<TutorialPanelManager>();
		p.arrow = arrow;
		p.textPanel = text;
		p.background = background;
		p.tutorialCircle = TutorialTarget<TutorialCircleManagerInLevel>("tutorialCircle", go);
		p.tutorial1Boxes = TutorialTarget<TutorialBoxesManager>("tutorial1Boxes", go);
		return p;
	}

	public static PreLevelTutorialPanelManager PreLevelTutorialPanel(GameObject parent)
	{
		GameObject go = TutorialOverlay(parent, out Transform arrow, out TutorialTextPanelManager text, out UISprite background);
		PreLevelTutorialPanelManager p = go.AddComponent<PreLevelTutorialPanelManager>();
		p.arrow = arrow;
		p.textPanel = text;
		p.background = background;
		p.tutorialCircle = TutorialTarget<TutorialCircleManager>("tutorialCircle", go);
		p.tutorial1Boxes = TutorialTarget<TutorialBoxesManager>("tutorial1Boxes", go);
		return p;
	}

	// An arrow hint (TutorialView): its bubble's text, its arrows.
	static GameObject TutorialViewPrefab(string name)
	{
		GameObject go = Engine.Prefab(name);
		TutorialView tv = go.AddComponent<TutorialView>();
		tv.bg_go = Obj("bubble", go);
		tv.arrow_go = Obj("arrow", go);
		tv.arrow_go.AddComponent<UILabel>().text = "arrow";
		// The second arrow starts inactive, while the first arrow and the bubble start active.
		tv.arrow_2_go = Obj("arrow 2", go, false);
		tv.arrow_2_go.AddComponent<UILabel>().text = "arrow";
		tv.label_go = Add<UILabel>("text", go).gameObject;
		return go;
	}
}
