/*
 * Moves one bubble sprite upward at a random speed with a small side jitter, and destroys it once
 * it has risen 70% of the screen height. Start picks the sprite from bubbleType, randomises speed
 * and size, and then enables Update.
 */
using UnityEngine;

public class BubbleManager : MonoBehaviour
{
	public UISprite bubbleSprite;
	
	[HideInInspector]
	public int bubbleType;
	
	private Transform bubbleTransform;
	private float bubbleSpeed;
	private float totalHeight;
	
	private bool allowMove = false;
    private float lastXdelta = -1f;

	// Use this for initialization
	void  Start ()
	{
		bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
		bubbleSprite.MakePixelPerfect();
		
		bubbleSprite.enabled = true;
		
		bubbleSpeed = Random.Range(60f, 100f);
		// Random.Range on ints excludes the top value, so this picks 6 to 9: 4 chances in 9 of
		// adding 50 * bubbleType.
		if(Random.Range( 1 , 10 ) > 5)
			bubbleSpeed += 50 * (bubbleType);
		
		bubbleTransform = bubbleSprite.transform;
		bubbleTransform.localScale *= Random.Range(1f, 1.4f);
		
		if(Random.Range( 1 , 10 ) > 7)
		{
			bubbleTransform.localScale *= 1.5f;
			bubbleSpeed += 50 * (bubbleType);
		}
		
		allowMove = true;
	}
	
	// Update is called once per frame
	void  Update ()
	{
		if(allowMove)
		{
			float deltaHeight = Time.deltaTime * bubbleSpeed;
			float deltaX = 0f;

			// Three chances in 9 per frame; starting from lastXdelta of -1, deltaX alternates +1,
			// -1, +1, and on other frames it stays 0.
			if(Random.Range(1, 10) > 6)
			{
				deltaX = (lastXdelta * -1f);
				lastXdelta = deltaX;
			}
			
			bubbleTransform.localPosition += new Vector3(deltaX, deltaHeight, 0);
			totalHeight += deltaHeight;

			if(totalHeight > Screen.height * 0.7f)
				Destroy(this.gameObject);
		}
	}
}
