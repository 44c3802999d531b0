/*
 * Slides its object from the right screen edge to the left edge with iTween. When the move
 * finishes, it raises AnimCompleted with the stored event args and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class AnimWizardContainer: MonoBehaviour {

	public GameObject anim;

	private UISpriteAnimation _anim_cs;

	public GameEventArgs game_event_args = new GameEventArgs();

	public delegate void SendEvent(GameEventArgs gea);
	
	public event SendEvent AnimCompleted;

	private void Start() {
		_anim_cs = anim.GetComponent<UISpriteAnimation>();

		// Converts half the screen width to local units with pixelSize, then negates it for the
		// target. For example, 800 px at pixelSize 1 starts at x 400 and ends at x -400.
		Vector3 pos = transform.localPosition;
		pos.x = Screen.width * 0.5f * AppConfig.Instance.pixelSize;
		transform.localPosition = pos;
		pos.x *= -1f;

		Hashtable iTParams = new Hashtable();
		iTParams.Add("position", pos);
		iTParams.Add("islocal", true);
		iTParams.Add("time", 1.5f);
		iTParams.Add("easetype", iTween.EaseType.easeInCirc);
		// iTween calls AnimationFinished by name on this object, so renaming that method breaks
		// completion.
		iTParams.Add("oncomplete", "AnimationFinished");
		iTParams.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(gameObject, iTParams);
	}

	private void AnimationFinished () {
		if(AnimCompleted != null) {
			AnimCompleted(game_event_args);
		}
		Destroy(gameObject);
	}
}
