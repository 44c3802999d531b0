/*
 * Bobs the tutorial arrow endlessly: it moves 0.1 × dialogsMulty along local y over 0.6 s, then
 * ping-pongs back.
 */
using UnityEngine;
using System.Collections;

public class TutArrowManager : MonoBehaviour {

	public UISprite arrowSprite;
	
	void Start () {
		arrowSprite.MakePixelPerfect();
		
		Hashtable jumpArgs = new Hashtable();
		jumpArgs.Add("amount", new Vector3(0, 0.1f, 0) * AppConfig.Instance.dialogsMulty);
		jumpArgs.Add("time", 0.6f);
		jumpArgs.Add("islocal", true);
		jumpArgs.Add("easetype", iTween.EaseType.easeInOutCirc);
		jumpArgs.Add("looptype", iTween.LoopType.pingPong);
		
		iTween.MoveBy(arrowSprite.gameObject, jumpArgs);	}
}
