/*
 * Plays a game-over animation, then hides itself and asks the pop-up controller to show the result
 * panel. Two paths lead there: anim_go scales up from 1 to its scene scale over 2 seconds and
 * closes one second after the tween ends, and GAFMovie closes at once when it stops playing.
 */
using UnityEngine;
using System.Collections;

public class GameOver : MonoBehaviour {
	
	public GameObject pop_ups_controller_go;
	public GameObject anim_go;
	public UISprite background;
	public GAF.Core.GAFBakedMovieClip GAFMovie;
	
	private PopUpsControllerBase _pop_ups_controller;

	
	void Start () {
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerBase>();
		if (anim_go != null) {
			// The scale set in the scene is kept as the tween's target.
			Vector3 pos_store = anim_go.transform.localScale;
			anim_go.transform.localScale = new Vector3(1f, 1f, 1f);
			TweenScale ts_w = TweenScale.Begin(anim_go, 2f, pos_store);
			ts_w.method = UITweener.Method.EaseIn;
			ts_w.onFinished += CloseMe;
		}
		
		StartCoroutine(InitBackground());
	}
	
	IEnumerator InitBackground()
	{
		yield return new WaitForEndOfFrame();
		if (background != null) {
			background.transform.localScale = new Vector3(2048, 2048, 0) * AppConfig.Instance.dialogsMulty;
		}
		
		if (GAFMovie != null) {
			GAFMovie.gameObject.transform.localScale *= AppConfig.Instance.dialogsMulty;
			
			GAFMovie.gotoAndPlay(0);
			GAFMovie.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip mc) {
				Finish();
			};
		}
			
		// After the first frame, the panel's local position moves 15 units lower on z.
		transform.localPosition += new Vector3(0f, 0f, -15f);
	}
	
	public void Finish()
	{
		CloseMeCore();
	}
	
	void CloseMe(UITweener ui_tweener) {
		Invoke("CloseMeCore", 1f);
	}
	
	void CloseMeCore() {
		NGUITools.SetActive(gameObject, false);
		_pop_ups_controller.ShowPanel("result");
	}
}
