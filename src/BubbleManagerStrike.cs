/*
 * Strike bubble: Start sets its sprite from bubbleType, draws it at depth 99999 so it sits over
 * other widgets, and picks a size and a speed that grows with power. Update then lifts it with a
 * per-frame zigzag of one unit until it has risen 110 times dialogsMulty, then destroys it.
 */
using UnityEngine;





public class BubbleManagerStrike : MonoBehaviour
{
	public UISprite bubbleSprite;
	
	[HideInInspector]
	public int bubbleType;
	[HideInInspector]
	public int power;
	
	private Transform bubbleTransform;
	private float bubbleSpeed;
	private float totalHeight;
	private bool allowMove;
	private float lastXdelta = -1.0f;
	
	// Use this for initialization
	void Start ()
	{
		bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
		bubbleSprite.depth = 99999;
		bubbleSprite.enabled = true;
		
		
		bubbleSprite.MakePixelPerfect();
		bubbleSprite.enabled = true;
		
		// Base speed is 10 to 40 plus 3 per power point, e.g. power 10 gives 50 to 70; the boost
		// below fires on 6 to 9 out of 1 to 9, four times in nine.
		bubbleSpeed = Random.Range(10.0f,40.0f) + 3f*power;
		if(Random.Range(1,10)>5){
			bubbleSpeed += 20*bubbleType;
		}
		
		bubbleTransform = bubbleSprite.transform;
		bubbleTransform.localScale *= Random.Range(1.0f,1.4f);
		
		
		if(Random.Range(1,10)>7){
			bubbleTransform.localScale *= 1.5f;
			bubbleSpeed += 20*bubbleType;
		}
		
		allowMove = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(allowMove){
			
			float yDelta = Time.deltaTime * bubbleSpeed;
			float xDelta = 0.0f;
			if(Random.Range(1,10)>6){
				xDelta = lastXdelta * -1.0f;
				lastXdelta = xDelta;
			}
			
			bubbleTransform.localPosition += new Vector3(xDelta, yDelta, 0.0f);
			totalHeight += yDelta;
			
			if(totalHeight> 110f*AppConfig.Instance.dialogsMulty){
				Destroy(this.gameObject);
			}
			
		}
	}
}
