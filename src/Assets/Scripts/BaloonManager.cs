/*
 * Moves a ship object across the map from one level marker to another and then reveals the target
 * level. StartBaloon hides the panel, places this object at the source marker with z at -5 and
 * starts Init. One frame later Init picks the sprite and mirroring from the travel direction, sets
 * up the bubble generator, and starts two coroutines: an endless scale pulse on the ship and a
 * fade-in. Halfway through the fade-in an iTween chain runs StartMoveToTop, MainMove and
 * FinishMove, each started by the previous one's oncomplete. Finish then fades out, shrinks,
 * activates the target level and destroys this object, which also ends the pulse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaloonManager : MonoBehaviour
{
	public GameObject ship;
	public UISprite baloonTop;
	public UISprite baloonScrew;
	public UISprite baloonShadow;
	public UIPanel panel;
	public BubblesGeneratorSubmarineMap bubbleGenerator;
	
	private Vector3 fromPosition;
	private Vector3 toPosition;
	/// <summary>
	/// Captured in Init before BaloonMorphing starts, because every pulse step is computed relative
	/// to it.
	/// </summary>
	private Vector3 baloonTopBaseSize;
	/// <summary>
	/// Activated by Finish halfway through the fade-out.
	/// </summary>
	private GameObject toLevelGo;
	
	private bool isFrontView = false;
	private bool isToRightView = false;
	
	public void StartBaloon(Transform toLevel, Transform fromLevel)
	{
		panel.alpha = 0;
		toPosition = toLevel.localPosition;
		toLevelGo = toLevel.gameObject;
		
		fromPosition = fromLevel.localPosition;
		fromPosition.z = -5;
		transform.localPosition = fromPosition; 
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		
		MakeCorrectView();

		bubbleGenerator.deep = 10;
		// Default bubble settings; the front-view sprite overrides both the depth value and the
		// offset.
		bubbleGenerator.position = new Vector3(-23, 17, 0) * AppConfig.Instance.dialogsMulty;
		if(isFrontView)
		{
			bubbleGenerator.deep = -1;
			bubbleGenerator.position = new Vector3(10, 14, 0) * AppConfig.Instance.dialogsMulty;	
		}

		
		baloonTopBaseSize = ship.transform.localScale;
		StartCoroutine(BaloonMorphing());
		StartCoroutine(StartAnimation());
	}
	
	private void MakeCorrectView()
	{
		// Travelling to a lower y switches to the front sprite and hides the screw sprite.
		if(fromPosition.y > toPosition.y)
		{
			isFrontView = true;
			
			baloonScrew.enabled = false;
			baloonTop.spriteName = "ship_front";
			baloonTop.MakePixelPerfect();
		}
		else
		{
			isFrontView = false;
		}

		
		// Mirroring is a 180° turn around Y. In front view it happens when to.x >= from.x;
		// otherwise it happens when to.x <= from.x.
		if(isFrontView)
		{
			if(fromPosition.x > toPosition.x)
				isToRightView = true;
			else
			{
				isToRightView = false;
				this.transform.eulerAngles = new Vector3(0,180,0);
			}
		}
		else
		{
			if(fromPosition.x < toPosition.x)
				isToRightView = true;
			else
			{
				isToRightView = false;
				this.transform.eulerAngles = new Vector3(0,180,0);
			}
		}
			
	}

	
	
	IEnumerator StartAnimation()
	{
		// Alpha rises from 0.1 to 1.0, one frame per step; at step 5 (alpha 0.5) the climb starts
		// while the fade continues.
		for (int i = 1; i <= 10; i++ )
		{
			yield return new WaitForEndOfFrame();
			panel.alpha = (float)i / 10;
			
			if(i == 5)
				StartMoveToTop();
		}
	}
	
	private void StartMoveToTop()
	{
		GameObject popPanel = GameObject.Find("Pop ups panel");
        PopUpsController popController = popPanel.GetComponent<PopUpsController>();
		if(popController.Audio_Source)
            popController.Audio_Source.PlayOneShot (AppConfig.Instance.GetClipByName("baloon"));

		Hashtable args = new Hashtable();	
		Vector3 toPos = new Vector3(0f ,30f ,0f) * AppConfig.Instance.dialogsMulty;
		args.Add("position", toPos);
		args.Add("isLocal", true);
		args.Add("time", 1.5f);
		// iTween calls MainMove by name on this object when the climb ends.
		args.Add("oncomplete", "MainMove");
		args.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(ship, args);
	}
	
	private void MainMove()
	{
		Hashtable args = new Hashtable();	
		
		Vector3 toPos = toPosition;
		toPos.z = -5;
		
		args.Add("position", toPos);
		args.Add("isLocal", true);
		// Speed rather than time, so the travel duration grows with the distance between the
		// markers.
		args.Add("speed", 40);
		args.Add("oncomplete", "FinishMove");
		args.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(this.gameObject, args);
	}
	
	private void FinishMove()
	{		
		Hashtable args = new Hashtable();
		Vector3 toPos = Vector3.zero - new Vector3(0f ,20f ,0f) * AppConfig.Instance.dialogsMulty;
		args.Add("position", toPos);
		args.Add("isLocal", true);
		args.Add("time", 0.7f);
		iTween.MoveTo(ship.gameObject, args);
		
		StartCoroutine(Finish());
	}
	
	IEnumerator Finish()
	{
		// The fade starts while the 0.7 s drop is still running.
		yield return new WaitForSeconds(0.3f);
		// Eleven steps of two frames each: alpha goes from 1.0 down to 0.0, scale drops by 0.1 per
		// axis each step, and the level object appears at alpha 0.5.
		for (int i = 10; i >= 0; i-- )
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			panel.alpha = (float)i / 10;
			transform.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
			if(i == 5)
				NGUITools.SetActive(toLevelGo, true);
		}
		
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Ship x and y shrink by 0.01 * i * dialogsMulty, with i running 0 to 9 and then 10 back to 0.
	/// With a multiplier of 1 that is down by up to 0.1 and back, two frames per step, and z is
	/// untouched.
	/// </summary>
	IEnumerator BaloonMorphing()
	{
		while(true)
		{
			for (int i = 0; i < 10; i++ )
			{
				yield return new WaitForEndOfFrame();
				ship.transform.localScale = baloonTopBaseSize + new Vector3(-0.01f * i, -0.01f * i, 0) * AppConfig.Instance.dialogsMulty;
				yield return new WaitForEndOfFrame();
			}
			
			for (int i = 10; i >= 0; i-- )
			{
				yield return new WaitForEndOfFrame();
				ship.transform.localScale = baloonTopBaseSize + new Vector3(-0.01f * i, -0.01f * i, 0) * AppConfig.Instance.dialogsMulty;
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
