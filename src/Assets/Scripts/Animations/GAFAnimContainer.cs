/*
 * Plays a GAF movie clip from frame 0 after waiting to the end of the first frame, scaled by the
 * dialog multiplier. Non-looping clips report completion through AnimCompleted and then remove
 * this object.
 */
using UnityEngine;
using System.Collections;
using GAF.Core;

public class GAFAnimContainer: MonoBehaviour {

	public GAFBakedMovieClip GAFMovie;

	public bool isLoop;
	
	public GameEventArgs game_event_args = new GameEventArgs();
	
	public delegate void SendEvent(GameEventArgs gea);
	
	public event SendEvent AnimCompleted;
	
	private void Start() {
		StartCoroutine(InitAnimation());
	}

	public void ReStart() {
		if (GAFMovie != null) {
			GAFMovie.gotoAndPlay(0);
		}
	}

	private IEnumerator InitAnimation() {
		yield return new WaitForEndOfFrame();
		if(GAFMovie != null) {
			GAFMovie.gameObject.transform.localScale *= AppConfig.Instance.dialogsMulty;
			GAFMovie.gotoAndPlay(0);
			// Only non-looping clips subscribe to on_stop_play. A looping clip never raises
			// AnimCompleted here and never destroys this object.
			if(!isLoop) {
				GAFMovie.on_stop_play += (mc) => {
		 			if(AnimCompleted != null) {
						AnimCompleted(game_event_args);
					}
					Destroy(gameObject);
				};
			}
		}
	}

}
