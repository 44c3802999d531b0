/*
 * Setting Animated starts or stops a TweenScale on this object; without one, only the flag is
 * stored.
 */
using UnityEngine;

public class ViewFinderManager : MonoBehaviour
{
	public UISprite sprite;
	
	private bool _animated;
	private int shakeCounter;
	private bool isBlack;
	private float delta = -0.003f;
	
	// Use this for initialization
	void Start ()
	{
		
	}

	public bool Animated
	{
		set
		{
			_animated = value;
			
			TweenScale ts = this.gameObject.GetComponent<TweenScale>();
			if (ts == null) return;
			if (_animated)
			{
				ts.duration = 1.0f;
				// A random 0.1 to 0.4 s delay keeps instances started together out of step as they
				// scale between 0.9 and 1.3.
				ts.delay = Random.Range(0.1f, 0.4f);
				ts.method = UITweener.Method.EaseInOut;
				ts.from = new Vector3(0.9f, 0.9f, 1.0f);
				ts.to = new Vector3(1.3f, 1.3f, 1.0f);
				ts.Reset();
				ts.enabled = true;
			}
			else
			{
				ts.enabled = false;
			}
		}
	}
}
