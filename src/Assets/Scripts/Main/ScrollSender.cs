/*
 * Forwards NGUI press state to Press subscribers, reusing one event object whose bool_var holds
 * whether the press is down.
 */
using UnityEngine;

public class ScrollSender : MonoBehaviour
{
	public delegate void SendPress(ClickSenderEvent cse);
	public event SendPress Press = null;
	
	public ClickSenderEvent click_sender_event = new ClickSenderEvent();
	
	private void OnPress(bool isDown)
	{
		click_sender_event.bool_var = isDown;
	    if (Press != null) Press(click_sender_event);
	}
}
