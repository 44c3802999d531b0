// The map's settings and other small panels: the settings dialog with its language flags and menu buttons, the older
// language selector, rate us, simple message, cross promo; the rest of each panel is left to blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	// The languages in the order of LanguageSelector/LanguagesPanel, with the country flag fields that stand for them.
	static readonly string[] Codes = { "de", "el", "en", "es", "fr", "it", "nb", "nl", "pt", "sv", "tr" };
	static readonly string[] Countries = { "germany", "greece", "us", "spain", "france", "italy", "norway", "belgium", "portugal", "sweden", "turkey" };

	// A button that reacts to NGUI's OnClick itself (its label is the manager's blank placeholder).
	public static GameObject MenuButton<T>(string name, GameObject parent) where T : MonoBehaviour
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<T>();
		return go;
	}

	// SettingsDialogNew: a flag per language ("flag de"), close, and the contact/more games/like/logout/quit buttons.
	public static GameObject SettingsPrefab()
	{
		GameObject go = Engine.Prefab("settings");
		SettingsDialogNew dialog = go.AddComponent<SettingsDialogNew>();
		dialog.closeButton = Button("Close", go);
		dialog.flags = new FlagManager[Codes.Length];
		for (int i = 0; i < Codes.Length; i++) {
			dialog.flags[i] = MenuButton<FlagManager>("flag " + Codes[i], go).GetComponent<FlagManager>();
			dialog.flags[i].language = Codes[i];
		}
		MenuButton<ContactUsButtonManager>("Contact us", go);
		MenuButton<MoreGamesButtonManager>("More games", go).GetComponent<MoreGamesButtonManager>().closeParent = true;
		MenuButton<LikeButtonManager>("Like", go);
		MenuButton<LogoutButtonManager>("Logout", go).GetComponent<LogoutButtonManager>().go_settingsPanel = go;
		MenuButton<QuitButtonManager>("Quit", go);
		return go;
	}

	// FlagButtonManager on the HUD's settings button: the flag of the current language, a material per language.
	public static void FlagButton(GameObject button)
	{
		FlagButtonManager flag = button.AddComponent<FlagButtonManager>();
		flag.flagTexture = Add<UITexture>("flag", button);
		string[] order = { "en", "de", "fr", "pt", "it", "el", "es", "tr", "sv", "nl", "nb" };
		flag.materials = new Material[order.Length];
		for (int i = 0; i < order.Length; i++)
			flag.materials[i] = new Material { name = "flag_" + order[i] };
	}

	// The older flag selector: its "Language" button opens the controller's "language" panel (LanguagesPanel, a button
	// per language), whose choice is saved and shown as the selector's flag; it takes effect at the next start.
	public static LanguageSelector LanguageSelectorButton(GameObject parent, PopUpsController controller)
	{
		GameObject panel = Engine.Prefab("languages");
		LanguagesPanel languages = panel.AddComponent<LanguagesPanel>();
		LanguageSelector selector = Add<LanguageSelector>("language selector", parent);
		selector.pop_ups_controller_go = controller.gameObject;
		selector.change_lang_go = Button("Language", selector.gameObject);
		selector.languages_go = controller.language_go = panel;
		languages.language_selector_go = selector.gameObject;
		for (int i = 0; i < Codes.Length; i++) {
			typeof(LanguagesPanel).GetField(Countries[i] + "_go").SetValue(languages, Button(Codes[i], panel, Codes[i]));
			GameObject flag = Obj("flag", selector.gameObject);
			flag.AddComponent<UILabel>().text = "flag " + Codes[i];
			typeof(LanguageSelector).GetField(Countries[i] + "_go").SetValue(selector, flag);
		}
		return selector;
	}

	public static GameObject RateUsPrefab()
	{
		GameObject go = Engine.Prefab("rate us");
		RateUsPanel panel = go.AddComponent<RateUsPanel>();
		panel.rateButton = Button("Rate", go).GetComponent<ClickSender>();
		panel.closeButton = Button("Close", go).GetComponent<ClickSender>();
		return go;
	}

	// SimpleMessageDialog; the controller never gives it its pop_ups_controller, the prefab does (for the click sound).
	public static GameObject SimpleMessagePrefab(GameObject popups)
	{
		GameObject go = Engine.Prefab("simple message");
		SimpleMessageDialog dialog = go.AddComponent<SimpleMessageDialog>();
		dialog.pop_ups_controller = popups;
		dialog.close_btn = Button("Close", go);
		dialog.reload_btn = Button("OK", go);
		return go;
	}

	// CrossPromoPanel: the promoted game's picture (ExternalImage) is a button too.
	public static GameObject CrossPromoPrefab()
	{
		GameObject go = Engine.Prefab("cross promo");
		CrossPromoPanel panel = go.AddComponent<CrossPromoPanel>();
		panel.playButton = Button("Play", go).GetComponent<ClickSender>();
		panel.closeButton = Button("Close", go).GetComponent<ClickSender>();
		GameObject image = Button("Game", go);
		panel.imageButton = image.GetComponent<ClickSender>();
		panel.gameView = image.AddComponent<ExternalImage>();
		return go;
	}
}
