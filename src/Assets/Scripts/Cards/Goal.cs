/*
 * Every four seconds, a coroutine started from Update flashes goal_pf red twice. It does this by
 * fading the green and blue channels down and back up, one step per frame.
 */
using UnityEngine;
using System.Collections;

public class Goal : MonoBehaviour
{
	public UISprite goal_pf;
	
	private float lastTime;
	private float timeDelta = 4;
	// Use this for initialization
	void Start()
	{
		goal_pf.MakePixelPerfect();
	}
	
	void Update()
	{
		// lastTime starts at 0, so the first flash begins once Time.time passes 4 seconds.
		if (lastTime + timeDelta < Time.time)
		{
			lastTime = Time.time;
			StartCoroutine(ShowTilt());
		}
	}
	
	IEnumerator ShowTilt()
	{
		int steps = 20;
		float delta = 4.0f;
		float current = 255.0f;
			
		// 18 steps of 4 take current from 255 to 183, about 0.72 for green and blue. The while
		// loop then climbs back to exactly 255.
		for (int i = 0; i < steps - 2; i++)
		{  
			current -= delta;
			goal_pf.color = new Color(1.0f, current / 255.0f, current / 255.0f);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		while (current < 255.0f)
		{  
			current += delta;
			goal_pf.color = new Color(1.0f, current / 255.0f, current / 255.0f);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		for (int i = 0; i < steps - 2; i++)
		{  
			current -= delta;
			goal_pf.color = new Color(1.0f, current / 255.0f, current / 255.0f);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		while (current < 255.0f)
		{  
			current += delta;
			goal_pf.color = new Color(1.0f, current / 255.0f, current / 255.0f);
			yield return new WaitForEndOfFrame();
		}
	}
}
