// The Facebook panels of the map and level scenes: the login offer, gifts, select friends (send lives, invite), friend
// passed, the friends' top list of the pre-level and result panels, and a friend's avatar on the map.
using UnityEngine;

public static partial class Scenes
{
	// The renderer's part of a sprite or a check mark: its text while it shows; a friend box is named after its friend.
	class Mark : MonoBehaviour
	{
		[HideInInspector] public Behaviour sprite;
		[HideInInspector] public UICheckbox check;
		[HideInInspector] public string text;

		void Update()
		{
			bool on = check != null ? check.isChecked : sprite.enabled && sprite.gameObject.activeSelf;
			GetComponent<UILabel>().text = on ? text : "";
			FriendBoxManager box = transform.parent.GetComponent<FriendBoxManager>();
			if (box != null && box.friendData != null)
				box.gameObject.name = box.friendData.FirstName();
		}
	}

	// NGUI's UICheckbox event receiver: the function called on a receiver when the box is clicked.
	class CheckboxEvent : MonoBehaviour
	{
		[HideInInspector] public GameObject receiver;
		[HideInInspector] public string function;

		void OnClick() { receiver.SendMessage(function, null, SendMessageOptions.DontRequireReceiver); }
	}

	static void Marked(GameObject parent, Behaviour sprite, UICheckbox check, string text)
	{
		Mark m = Add<UILabel>("look", parent).gameObject.AddComponent<Mark>();
		m.sprite = sprite;
		m.check = check;
		m.text = text;
	}

	public static GameObject FacebookLoginPrefab()
	{
		GameObject go = Panel<FacebookLoginPanel>("facebook login");
		FacebookLoginPanel p = go.GetComponent<FacebookLoginPanel>();
		p.close_btn = Button("Close", go);
		p.login_btn = Button("Log in", go);
		return go;
	}

	// Gifts: the "Gift" tab (send lives) and the "Received" tab, a slot per received gift with its accept/send back button.
	public static GameObject GiftsPrefab()
	{
		GameObject go = Panel<Gifts>("gifts");
		Gifts g = go.GetComponent<Gifts>();
		g.close_btn = Button("Close", go);
		g.gift_btn_go = Button("Gift", go);
		g.received_btn_go = Button("Received", go);
		g.give_tab_go = Obj("give", go);
		g.send_life_go = Button("Send lives", g.give_tab_go);
		g.received_tab_go = Obj("received", go, false);
		g.grid = Add<UIGrid>("grid", g.received_tab_go);
		g.askButton = Button("Ask friends", g.received_tab_go).GetComponent<ClickSender>();
		g.askDescription = Add<UILabel>("ask", g.received_tab_go);
		g.gift_slot_pf = Engine.Prefab("gift");
		GiftSlot slot = g.gift_slot_pf.AddComponent<GiftSlot>();
		slot.accept_btn_go = Button("Accept", g.gift_slot_pf);
		slot.click_sender = slot.accept_btn_go.GetComponent<ClickSender>();
		return go;
	}

	// SelectFriendsDialog: a box per friend (checked = selected), select all, search (typed on the touch keyboard), send.
	public static GameObject SelectFriendsPrefab()
	{
		GameObject go = Panel<SelectFriendsDialog>("select friends");
		SelectFriendsDialog d = go.GetComponent<SelectFriendsDialog>();
		d.closeButton = Button("Close", go).GetComponent<ClickSender>();
		d.sendButton = Button("Send", go).GetComponent<ClickSender>();
		GameObject all = Obj("Select all", go);
		all.AddComponent<BoxCollider>();
		d.selectAllCheckbox = all.AddComponent<UICheckbox>();
		CheckboxEvent e = all.AddComponent<CheckboxEvent>();
		e.receiver = go;
		e.function = "OnSelectAll";
		d.selectAllLabel = Add<UILabel>("label", all);
		Marked(all, null, d.selectAllCheckbox, "checked");
		SearchManager search = Add<SearchManager>("Search", go);
		search.gameObject.AddComponent<BoxCollider>();
		search.dialog = d;
		search.action = "StartSearch";
		d.searchText = Add<UILabel>("text", search.gameObject);
		d.grid = Add<UIGrid>("friends", go);
		GameObject box = Obj("friend", go);
		box.AddComponent<BoxCollider>();
		d.defFriendBox = box.AddComponent<FriendBoxManager>();
		d.defFriendBox.checkbox = box.AddComponent<UICheckbox>();
		Marked(box, null, d.defFriendBox.checkbox, "selected");
		return go;
	}

	public static GameObject FriendPassedPrefab()
	{
		GameObject go = Panel<FriendPassedDialog>("friend passed");
		FriendPassedDialog d = go.GetComponent<FriendPassedDialog>();
		d.shareButton = Button("Share", go).GetComponent<ClickSender>();
		d.closeButton = Button("Close", go).GetComponent<ClickSender>();
		return go;
	}

	// The top list of a level on a pre-level or result panel: 7 slots, a heart on a friend who can get a life.
	public static void FriendsListOn(GameObject list)
	{
		FriendsList fl = list.AddComponent<FriendsList>();
		for (int i = 1; i <= 7; i++) {
			GameObject slot = Obj("friend " + i, list);
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<ClickSender>();
			FriendSlot s = slot.AddComponent<FriendSlot>();
			s.heart_go = Add<UISprite>("heart", slot);
			Marked(slot, s.heart_go, null, "send a life");
			typeof(FriendsList).GetField("slot_" + i).SetValue(fl, slot);
		}
	}

	// A friend's avatar beside a level placeholder: a click sends a life while the gift shows.
	public static void FriendAvatar(GameObject avatar)
	{
		LevelPlaceholderAvatar a = avatar.AddComponent<LevelPlaceholderAvatar>();
		a.collider = avatar.AddComponent<BoxCollider>();
		a.collider.enabled = false; // on for a friend only, by the avatar itself
		a.gift = Add<UISprite>("gift", avatar, false);
		Marked(avatar, a.gift, null, "send a life");
	}
}
