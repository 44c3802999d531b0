/*
 * Rising map bubble: Start sets the sprite, depth, size and speed from bubbleType and bubbleDeep,
 * which the spawner sets before Start runs. Update then floats it up with a sideways zigzag and
 * destroys it once it has climbed far enough.
 */
using UnityEngine;






public class BubbleManagerMap : MonoBehaviour
{
	public UISprite bubbleSprite;
	
	[HideInInspector]
	public int bubbleType;
	[HideInInspector]
	public int bubbleDeep;
	
	private Transform bubbleTransform;
	private float bubbleSpeed;
	private float totalHeight;
	private bool allowMove;
	private float lastXdelta = -0.5f;
	
	// Use this for initialization
	void Start ()
	{
		bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
		bubbleSprite.MakePixelPerfect();
		bubbleSprite.depth = bubbleDeep;
		
		if(bubbleDeep==10){
			transform.localPosition -= new Vector3(0.0f, 0.0f, 4.0f);
		}
		
		bubbleSprite.enabled = true;
		
		bubbleSpeed = Random.Range(50.0f,70.0f);
		// Random.Range(1,10) yields 1 to 9, so this boost fires one time in three and the one
		// below two in nine; e.g. type 3 adds 30 each time.
		if(Random.Range(1,10)>6){
			bubbleSpeed += 10*bubbleType;
		}
		
		bubbleTransform = bubbleSprite.transform;
		bubbleTransform.localScale *= Random.Range(1.0f,1.4f);
		
		
		if(Random.Range(1,10)>7){
			bubbleTransform.localScale *= 1.5f;
			bubbleSpeed += 10*bubbleType;
		}
		
		allowMove = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(allowMove){
			
			float yDelta = Time.deltaTime * bubbleSpeed;
			float xDelta = 0.0f;
			// The x step is per frame, not per second: it flips between +0.5 and -0.5 on about a
			// third of frames, so the bubble jitters within half a unit.
			if(Random.Range(1,10)>6){
				xDelta = lastXdelta * -1.0f;
				lastXdelta = xDelta;
			}
			
			bubbleTransform.localPosition += new Vector3(xDelta, yDelta, 0.0f);
			totalHeight += yDelta;
			
			// The height limit is re-rolled every frame, between 160 and 199 times dialogsMulty.
			if(totalHeight>(150 + Random.Range(10,50))*AppConfig.Instance.dialogsMulty){
				Destroy(this.gameObject);
			}
			
		}
	}
}
