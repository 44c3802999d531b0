// The scene table: for each scene the root objects, their components and the references and values the game needs;
// the engine fills every other reference with a blank placeholder.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Hands the engine four scene names, each with the method that builds its objects.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Start", BuildStart);
		Engine.RegisterScene("MapScene", BuildMap);
		Engine.RegisterScene("LevelScene", BuildLevel);
		Engine.RegisterScene("Story", BuildStory);
	}

	// The waiting overlay: a dimming background and a sand-glass.
	static WaitingManager Waiting(GameObject parent)
	{
		// The overlay and its background are children of the given parent.
		WaitingManager waiting = Add<WaitingManager>("waiting", parent);
		waiting.background = Add<UISprite>("background", waiting.gameObject);
		return waiting;
	}

	static GameObject ConnectionProblemPrefab()
	{
		GameObject go = Engine.Prefab("connection problem");
		ConnectionProblemPanel panel = go.AddComponent<ConnectionProblemPanel>();
		panel.close_btn = Button("Close", go);
		panel.reload_btn = Button("Reload", go);
		return go;
	}

	static GameObject SelectLanguagePrefab()
	{
		GameObject go = Engine.Prefab("select language");
		SelectLanguagePanel panel = go.AddComponent<SelectLanguagePanel>();
		panel.selectButton = Button("Select", go).GetComponent<ClickSender>();
		panel.closeButton = Button("Close", go).GetComponent<ClickSender>();
		GameObject grid = Obj("languages", go);
		// Eleven slots, one for each language. All checkboxes share the grid as their radio root,
		// so checking one unchecks the others.
		panel.slots = new LanguageItem[11];
		for (int i = 0; i < panel.slots.Length; i++) {
			GameObject slot = Obj("language " + (i + 1), grid);
			slot.AddComponent<BoxCollider>();
			panel.slots[i] = slot.AddComponent<LanguageItem>();
			panel.slots[i].checkbox = slot.AddComponent<UICheckbox>();
			panel.slots[i].checkbox.radioButtonRoot = grid.transform;
			panel.slots[i].label = Add<UILabel>("label", slot);
		}
		return go;
	}

	static void BuildStart()
	{
		// The controller root carries an AudioSource and holds the waiting overlay and the panels
		// below.
		GameObject popups = Obj("Pop Ups Controller");
		popups.AddComponent<AudioSource>();
		PopUpsController controller = popups.AddComponent<PopUpsController>();
		controller.waiting = Waiting(popups);
		controller.connectionProblemPanel = ConnectionProblemPrefab();
		controller.selectLanguagePanel = SelectLanguagePrefab();
		// The tutorial panel starts inactive.
		controller.tutorialPanel = Add<PreLevelTutorialPanelManager>("tutorialPanel", popups, false);

		GameObject init = Obj("Init");
		ApplicationInitCommand command = init.AddComponent<ApplicationInitCommand>();
		command.popUpsController = controller;
		// Init carries the same remote managers that Panel adds to panel prefabs.
		init.AddComponent<RemoteManager>();
		init.AddComponent<RemoteManagerSimple>();

		GameObject login_go = Obj("Login");
		Login login = login_go.AddComponent<Login>();
		login.command = command;
		login.pop_ups_controller_go = popups;
		login.wManager = controller.waiting;
		// Login and the init command share one AudioSource for music.
		login.music = command.music = login_go.AddComponent<AudioSource>();
		login.background = Add<UITexture>("background", login_go);
		// The background gets an 8 by 8 Texture2D instead of an unset mainTexture.
		login.background.mainTexture = new Texture2D(8, 8);
		// The login text, the loader and the register panel all start inactive.
		login.login_txt = Add<UILabel>("login_txt", login_go, false);
		login.loaderCapsule = Add<LoaderCapsuleManager>("loaderCapsule", login_go, false);
		login.loaderCapsule.counter = Add<UILabel>("counter", login.loaderCapsule.gameObject);
		login.registerUser = Add<RegisterUser>("registerUser", login_go, false);
		// Play fills fb_register_go and Guest fills register_btn_go.
		login.registerUser.fb_register_go = Button("Play", login.registerUser.gameObject);
		login.registerUser.register_btn_go = Button("Guest", login.registerUser.gameObject);
	}
}
