/*
 * Polls a sprite animation every frame and, once it has stopped playing, raises AnimCompleted with
 * the stored event args and destroys its own game object.
 */
using UnityEngine;

public class AnimContainer: MonoBehaviour {

	public GameObject anim;

	private UISpriteAnimation _anim_cs;

	public GameEventArgs game_event_args = new GameEventArgs();

	public delegate void SendEvent(GameEventArgs gea);

	public event SendEvent AnimCompleted;

	private void Start() {
		_anim_cs = anim.GetComponent<UISpriteAnimation>();
	}

	private void Update() {
		if (!_anim_cs.isPlaying) {
			if(AnimCompleted != null) {
				AnimCompleted(game_event_args);
			}
			Destroy(gameObject);
		}
	}
}
