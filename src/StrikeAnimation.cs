/*
 * Sprays strike bubbles under this object once power reaches 5, with more bubble types at higher
 * power. Each bubble gets the power value and is placed within 40 scaled units in x and 50 below
 * this object.
 */
using UnityEngine;






public class StrikeAnimation : MonoBehaviour
{
	
	public GameObject bubble;
	
	[HideInInspector]
	public int power;
	
	private int skeep = 0;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update() {
		if(power>=5){
			// A frame passes when the roll of 20 to 39+power tops 40, e.g. power 5 passes on 4 of
			// 25 frames. Each pass counts skeep up to 30-2*power before spawning, so from power 15
			// every pass spawns.
			int percent = Random.Range(20 , 40 + power);
			
			if(percent>40){
				if(skeep < 30-power*2){
					skeep++;
				}else{
					skeep = 0;
					
					GameObject newBubble = NGUITools.AddChild(transform.parent.gameObject, bubble);
					
					BubbleManagerStrike script = newBubble.GetComponent<BubbleManagerStrike>();
					
					int maxRange = 1, maxPower = 1;
					if(power>=9){
						maxRange = 2;
					}
					if(power>=13){
						maxRange = 3;
					}
					if(power>=17){
						maxPower = 2;
						maxRange = 4;
					}
					
					// The maximum is exclusive, so the type is 1 below power 13, 1 to 2 below 17,
					// and 1 to 3 after that.
					script.bubbleType = Random.Range(1,maxRange);
					script.power = power;
					
					float randX = Random.Range(
					transform.localPosition.x-40f*AppConfig.Instance.dialogsMulty,
					transform.localPosition.x+40f*AppConfig.Instance.dialogsMulty );
					
					newBubble.transform.localPosition =
						new Vector3(randX, transform.localPosition.y-50f*AppConfig.Instance.dialogsMulty, transform.localPosition.z);
				}
			}
		}
		
	}
}
