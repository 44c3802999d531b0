/*
 * On click, restarts Obj1's TweenPosition so it slides from the origin to x=200 over 1.5 seconds.
 * The finish handler removes itself when the tween ends, so it does not stay attached after that
 * run.
 */
using UnityEngine;

public class DeckFlip : MonoBehaviour {
	public GameObject Obj1;
	private TweenPosition tp;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public virtual void OnFinishedTransitionIn(UITweener tween){
		if (tween != null) tween.onFinished -= OnFinishedTransitionIn;
	}



	void OnClick() {
		tp = Obj1.GetComponent<TweenPosition>();
		if(tp != null)
		{
			tp.duration = 1.5f;
			tp.from = new Vector3(0,0,0);
			tp.to = new Vector3(200,0,0);

			tp.onFinished += OnFinishedTransitionIn;
			tp.Reset();
			tp.enabled = true;
		}
		else
		{
			// With no tween present, the handler is called with null, which it ignores.
			OnFinishedTransitionIn(null);
		}
	}

	public virtual void OnPress(bool isPressed){
		if(isPressed){
		}
		
	}
}
