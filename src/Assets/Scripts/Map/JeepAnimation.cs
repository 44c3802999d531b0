/*
 * Animates a jeep travelling between two map levels. RunJeep places it at the source level. After
 * one frame, Init picks a facing clip from the angle of travel. The jeep then fades in, moves to
 * the target with iTween, and shrinks and fades out. Halfway through that fade it reveals the
 * target level with the player's photo, then destroys itself.
 */
using System.Collections;
using GAF.Core;
using UnityEngine;

public class JeepAnimation : MonoBehaviour {

	public GAFBakedMovieClip jeepUp;
	public GAFBakedMovieClip jeepUpLeft;
	public GAFBakedMovieClip jeepUpRight;
	public GAFBakedMovieClip jeepRight;
	public GAFBakedMovieClip jeepLeft;
	public GAFBakedMovieClip jeepDown;
	public GAFBakedMovieClip jeepDownLeft;
	public GAFBakedMovieClip jeepDownRight;

	public UIPanel panel;

	GAFBakedMovieClip currentAnim;

	Vector3 fromPosition;
	Vector3 toPosition;
	GameObject toLevelGo;

	private void Start() {
	}

	public void RunJeep(Transform toLevel, Transform fromLevel) {
		if(panel == null) {
			panel = gameObject.GetComponent<UIPanel>();
		}
		// Hidden until StartAnimation fades it in. Both positions use z -5 to draw above the map.
		panel.alpha = 0f;


		toPosition = toLevel.localPosition;
		toPosition.z = -5f;

		toLevelGo = toLevel.gameObject;

		fromPosition = fromLevel.localPosition;
		fromPosition.z = -5f;

		transform.localPosition = fromPosition;

		StartCoroutine(Init());
	}

	private IEnumerator Init() {
		yield return new WaitForEndOfFrame();
		// Angle in degrees of the vector from target to source, in eight 45° sectors. For example,
		// source (0,100) and target (0,0) give 90°, so the jeep faces down. A source to the right
		// gives 0°, so it faces left.
		float angle = Mathf.Atan2(fromPosition.y - toPosition.y, fromPosition.x - toPosition.x) * 180f / Mathf.PI;
		if (angle >= -22.5f && angle < 22.5f) {
			currentAnim = jeepLeft;
		} else if (angle >= 22.5f && angle < 22.5f + 45f) {
			currentAnim = jeepDownLeft;
		} else if (angle >= 22.5f + 45f && angle < 22.5f + 90f) {
			currentAnim = jeepDown;
		} else if (angle >= 22.5f + 45f * 2f && angle < 22.5f + 45f * 3f) {
			currentAnim = jeepDownRight;
		} else if (angle >= 22.5f + 45f * 3f || angle < 22.5f - 90f * 2f) {
			currentAnim = jeepRight;
		} else if (angle >= 22.5f - 90f && angle < 22.5f - 45f) {
			currentAnim = jeepUpLeft;
		} else if (angle >= 22.5f - 45f * 3f && angle < 22.5f - 90f) {
			currentAnim = jeepUp;
		} else if (angle >= 22.5f - 90f * 2f && angle < 22.5f - 45f * 3f) {
			currentAnim = jeepUpRight;
		}
		
		if (currentAnim != null) {
			NGUITools.SetActive(currentAnim.gameObject, true);
			// Clones the chosen clip as a child and keeps the clone in currentAnim. EndAnimation
			// needs currentAnim set, so a missing clip fails there.
			currentAnim = NGUITools.AddChild(gameObject, currentAnim.gameObject).GetComponent<GAFBakedMovieClip>();
		}
		StartCoroutine(StartAnimation());
	}

	private IEnumerator StartAnimation() {
		for(int i = 1; i <= 10; i ++) {
			yield return new WaitForEndOfFrame();
			panel.alpha = i / 10f; 

			// Starts the move on the fifth of ten frames, when alpha is 0.5.
			if(i == 5) {
				StartMove();
			}
		}
	}

	private void StartMove() {
		Hashtable iTParams = new Hashtable();
		iTParams.Add("position", toPosition);
		iTParams.Add("isLocal", true);
		iTParams.Add("time", 1.5f);
		iTParams.Add("oncomplete", "EndAnimation");
		iTParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, iTParams);
	}

	/// <summary>
	/// Shrinks by 1/25 of the starting x scale on each of 20 frames, ending at 20% of the original.
	/// Alpha falls from 1 to 0.05 over the same frames.
	/// </summary>
	private IEnumerator EndAnimation() {
		float scaleStep = transform.localScale.x / 25f;
		for(int i = 20; i >= 1; i--) {
			yield return new WaitForEndOfFrame();
			panel.alpha = i / 20f;
			transform.localScale -= new Vector3(scaleStep, scaleStep, scaleStep);

			// At the halfway frame it activates the target level, shows the player's photo on it
			// and stops and hides the jeep clip.
			if(i == 10) {
				NGUITools.SetActive(toLevelGo, true);
				LevelPlaceholder lp = toLevelGo.GetComponent<LevelPlaceholder>();
				if(lp != null) {
					lp.ShowPhoto(PlayerModel.Instance.player.photo_Path, PlayerModel.Instance.player);
				}
				currentAnim.stop();
				NGUITools.SetActive(currentAnim.gameObject, false);
			}
		}
		Destroy(gameObject);
	}
}
