/*
 * Map bubble emitter: while allowGeneration is set, on about 9 of 49 frames it spawns a bubble at
 * the position field, jitters it by up to 3 scaled units in x, gives it deep as its draw depth,
 * and moves it into the scene's Bubbles Container.
 */
using UnityEngine;






public class BubblesGeneratorSubmarineMap : MonoBehaviour
{
	public GameObject bubble;
	
	[HideInInspector]
	public bool allowGeneration;
	
	[HideInInspector]
	public int deep;
	
	[HideInInspector]
	public Vector3 position;
	
	
	Transform bubblesContainer = null;
	
	// Update is called once per frame
	void Update () {
		if(allowGeneration && Random.Range(1,50)>40){
			GameObject newBubble = NGUITools.AddChild(transform.gameObject, bubble);
			
			BubbleManagerMap script = newBubble.GetComponent<BubbleManagerMap>();
			
			script.bubbleType = Random.Range(1,4);
			
			
			script.bubbleDeep = deep;
			
			float randX = Random.Range( -3f,  3f)*AppConfig.Instance.dialogsMulty;
			newBubble.transform.localPosition = new Vector3(
				position.x + randX,
				position.y,
				position.z
			);
			
			
			if(bubblesContainer==null){
				GameObject b = GameObject.Find("Bubbles Container");
				bubblesContainer = b.transform;
			}
			
			// Reparenting keeps the world position, so the spot set relative to this object holds
			// after the move; the container is looked up by name once and then cached.
			newBubble.transform.parent = bubblesContainer;
		}
	}
}
