/*
 * Turns NGUI's press and click messages on this object into three events that share one
 * ClickSenderEvent record. A press schedules Hold after hold_time seconds. If Hold fires,
 * MouseHold gets "hold", the release sends "up", and the click that follows is dropped. Each time,
 * listeners get the same record with clicked_game_object set to this object.
 */
using UnityEngine;

// NGUI button: OnPress/OnClick on this object raise Press, MouseHold (long press, then "up" on release) and MouseClick.
public class ClickSender : MonoBehaviour
{
	public delegate void SendClick(ClickSenderEvent cse);
	public event SendClick MouseClick = null;
	public event SendClick MouseHold = null;
	public event SendClick Press = null;

	public ClickSenderEvent click_sender_event = new ClickSenderEvent();
	public bool is_locked = false;
	public GameObject label_go;
	public GameObject second_label_go;
	public GameObject colliding_sprite;
	public float hold_time = 0.5f;

	private bool _held = false;

	public int id_int {
		get { return Event().id_int; }
		set { Event().id_int = value; }
	}

	public void SetLabel(string text, string second = "")
	{
		UILabel label = (label_go != null) ? label_go.GetComponent<UILabel>() : GetComponentInChildren<UILabel>();
		if (label != null) label.text = text;
		label = (second_label_go != null) ? second_label_go.GetComponent<UILabel>() : null;
		if (label != null) label.text = second;
	}

	public void SetHitArea(Vector3 size, Vector3 center)
	{
		BoxCollider box = HitArea();
		box.size = size;
		box.center = center;
	}

	public void DoubleHitArea()
	{
		BoxCollider box = HitArea();
		box.size = new Vector3(box.size.x * 2f, box.size.y * 2f, box.size.z);
	}

	private void OnPress(bool isDown)
	{
		if (!enabled) return;
		Event().bool_var = isDown;
		if (Press != null) Press(click_sender_event);
		if (isDown) {
			_held = false;
			// Invoke calls the private Hold by name later. A release before hold_time cancels it,
			// so a short tap ends only in a click.
			Invoke("Hold", hold_time);
		} else {
			CancelInvoke("Hold");
			if (_held) RaiseHold("up");
		}
	}

	private void OnClick()
	{
		// A click after a hold is dropped once, and _held resets so the next tap clicks normally.
		if (_held) {
			_held = false;
			return;
		}
		// is_locked blocks only MouseClick; Press and MouseHold are still raised.
		if (!enabled || is_locked || MouseClick == null) return;
		MouseClick(Event());
	}

	private void Hold()
	{
		// With no MouseHold listener, _held stays false, so a long press still ends in a normal
		// click.
		if (MouseHold == null) return;
		_held = true;
		RaiseHold("hold");
	}

	private void RaiseHold(string action)
	{
		if (MouseHold == null) return;
		ClickSenderEvent cse = Event();
		string own_action = cse.action;
		// The action is swapped only for the call and then restored, so the record keeps its own
		// action for clicks.
		cse.action = action;
		MouseHold(cse);
		cse.action = own_action;
	}

	private ClickSenderEvent Event()
	{
		if (click_sender_event == null) click_sender_event = new ClickSenderEvent();
		click_sender_event.clicked_game_object = gameObject;
		return click_sender_event;
	}

	private BoxCollider HitArea()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) box = gameObject.AddComponent<BoxCollider>();
		return box;
	}
}
