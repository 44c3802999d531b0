/*
 * Percent bar that eases toward currentScore, which callers set; Reset reruns Start to zero the
 * score, the shown percent and the fill. Each frame Update closes part of the gap, faster when the
 * gap is wide or the score is past 80. The label and the sprite fill move in step, one percent per
 * 0.01 of fill.
 */
using UnityEngine;





using GAF;


public class LoaderCapsuleManager : MonoBehaviour
{
	public UISprite activeSprite;
	
	public GameObject backgroundGO;
	public UILabel counter;
	
	public int maxScore;
	public int currentScore;
	
	private float currentSize;
	public float activeFillAmount;
	private float scoreToFillAmount;
	
	
	// Use this for initialization
	void Start ()
	{
		activeSprite.MakePixelPerfect();
		
		currentScore = 0;
		currentSize = 0;
		activeFillAmount = 0;
		
		counter.text = Mathf.RoundToInt(currentSize).ToString() + "%";
		activeSprite.fillAmount = activeFillAmount;
		float width = backgroundGO.transform.localScale.x;
		scoreToFillAmount = 1.0f / 100.0f;
	}
	
	public void Reset()
	{
		Start();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(activeFillAmount < 1.0f && currentScore > currentSize){
			
			float delta = currentScore - currentSize;
			float speed = 0.0f;			
			if(delta>=40){
				speed = 25.0f;
			}
			if(delta>=20 && delta<40){
				speed = 15.0f;
			}
			if(delta>=10 && delta<20){
				speed = 5.0f;
			}
			if(delta <10){
				speed = 3.0f;
			}
			if(currentScore>80){
				speed = 30.0f;
			}
			
			float toAdd = ((delta) / 100.0f) * speed * scoreToFillAmount ;
			
			// Small gaps are floored to one percent per frame, e.g. a gap of 5 gives 5/100*3*0.01
			// = 0.0015, raised to 0.01, while a gap of 50 gives 0.125, so 12.5 percent.
			if(toAdd<scoreToFillAmount ){
				toAdd = scoreToFillAmount ;
			}
			currentSize += toAdd / scoreToFillAmount;
			if(currentSize>100){
				currentSize = 100.0f;
			}
			
			counter.text = Mathf.RoundToInt(currentSize).ToString() + "%";
			
			activeFillAmount += toAdd;
			if(activeFillAmount>1.0f){
				activeFillAmount = 1.0f;
			}
			
			activeSprite.fillAmount = activeFillAmount;
		}
	}
}
