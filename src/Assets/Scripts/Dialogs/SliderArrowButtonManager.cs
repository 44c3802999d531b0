/*
 * Nudges a scroll bar by step times direction on each click and keeps nudging every 0.2 s while
 * the button is held.
 */
using UnityEngine;

public class SliderArrowButtonManager : MonoBehaviour
{
	public UIScrollBar scrollBar;	
	public int direction; // 1 or -1
		
	private float touchStarted;

	private float step = 0.1f;
	private float touchDelta = 0.2f;

	private void OnClick()
	{
	    scrollBar.scrollValue += this.step * this.direction;
	}
	
	private void OnPress(bool isDown)
	{
		if (isDown == true)
		{
			this.touchStarted = Time.time;
		}
		else
		{
			this.touchStarted = 0;	
		}
	}
	
	private void Update()
	{
		// touchStarted is 0 when released; pressed at 3.0 s, the first repeat comes at 3.2 s and
		// the next at 3.4 s.
		if (this.touchStarted > 0 && Time.time - this.touchStarted >= this.touchDelta)
		{
			this.OnClick();
			this.touchStarted = Time.time;
		}
	}
}
