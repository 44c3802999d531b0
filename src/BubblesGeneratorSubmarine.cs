/*
 * Emits bubbles behind the submarine while allowGeneration is set. On about 9 of 49 frames it
 * clones the bubble prefab as a sibling of this object, gives its BubbleManager a type from 1 to
 * 3, and places it 50 to 100 scaled units left of this object and 50 above it.
 */
using UnityEngine;






public class BubblesGeneratorSubmarine : MonoBehaviour
{
	public GameObject bubble;
	
	[HideInInspector]
	public bool allowGeneration;
	
	// Update is called once per frame
	void Update () {
		if(allowGeneration && Random.Range(1,50)>40){
			GameObject newBubble = NGUITools.AddChild(transform.parent.gameObject, bubble);
			
			BubbleManager script = newBubble.GetComponent<BubbleManager>();
			
			script.bubbleType = Random.Range(1,4);
			
			float randX = Random.Range( transform.localPosition.x-100f*AppConfig.Instance.dialogsMulty,
				transform.localPosition.x-50.0f*AppConfig.Instance.dialogsMulty );
			
			newBubble.transform.localPosition = new Vector3(randX, transform.localPosition.y+50f*AppConfig.Instance.dialogsMulty, transform.localPosition.z);
		}
	}
}
