/*
 * Plays the end-of-level submarine scene. When the object is enabled and noPopup is not set, two
 * coroutines run side by side. PopUpSubmarine flies the submarine in from off-screen left, shows
 * the level text and a failed or complete banner, and plays the exit chosen by isFail. It then
 * stops the bubble generator and calls gameOverManager.Finish. FlashRotation swings the light beam
 * back and forth. Update adds a small vertical bob once the entry has begun.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;







public class SubmarineManager : MonoBehaviour
{
	public GameOver gameOverManager;
	public UISprite levelText;
	public UISprite levelResultText;
	public BubblesGeneratorSubmarine bubblesGenerator;
	public UISprite submarine;
	public UISprite submarineFlash;
	
	public bool noPopup;
	public bool isFail;
	
	private Vector3 submarineBasePosition;
	private Vector3 submarineBaseScale;
	
	private bool animationAllowed;
	private float submarineXTotalDelta;
	private float submarineXDelta = 9.0f;
	
	// Use this for initialization
	void Start()
	{
		submarine.enabled = false;
	}
	
	void OnEnable()
	{
		if(!noPopup){
			StartCoroutine(PopUpSubmarine());
			StartCoroutine(FlashRotation());
		}
	}
	
	IEnumerator PopUpSubmarine()
	{
		// Start hides the submarine sprite; it is shown again here once the frame has ended.
		yield return new WaitForEndOfFrame();
		
		
		submarine.enabled = true;
		
		// The start point is 70 percent of the screen width left of center, converted to local
		// units by pixelSize. The submarine also starts at a fifth of its scale and grows back
		// over the same 2.55 s.
		float posX = -Screen.width * 0.7f * AppConfig.Instance.pixelSize;
		
		 submarineBasePosition = new Vector3(
				posX, 
				0,
				0
			);
		transform.localPosition = submarineBasePosition;
		submarineBaseScale = transform.localScale;
		transform.localScale *= 0.2f;
		
		animationAllowed = true;
		
		// Resting height is -100 scaled units for a failed level and -150 for a complete one.
		float pos = -100.0f;
		if(!isFail){
			pos = -150.0f;
		}
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(
				0,
				pos*AppConfig.Instance.dialogsMulty,
				submarineBasePosition.z
			)
		);
		settings.Add("time", 2.55f);
		settings.Add("islocal",  true);
		settings.Add("easetype",  iTween.EaseType.easeOutCirc);
		
		
		iTween.MoveTo(this.gameObject, settings);
		
		
		settings = new Hashtable();
		settings.Add("scale", submarineBaseScale);
		settings.Add("time", 2.55f);
		settings.Add("islocal",  true);
		settings.Add("easetype",  iTween.EaseType.easeOutCirc);
		
		iTween.ScaleTo(this.gameObject, settings);
		
		if(isFail){
			
			// Fail path: the level text shows at 1.5 s and the level_failed banner a second later.
			// Both are enlarged by 1.3 after MakePixelPerfect has sized the banner. The submarine
			// then sinks toward -590 scaled units and tilts to -20 degrees.
			yield return new WaitForSeconds(1.5f);
			levelText.enabled = true;
			yield return new WaitForSeconds(1.0f);
			levelResultText.enabled = true;
			levelResultText.spriteName = "level_failed";
			levelResultText.MakePixelPerfect();
			
			yield return new WaitForEndOfFrame();
			levelText.transform.localScale *= 1.3f;
			levelResultText.transform.localScale *= 1.3f;
			
			settings = new Hashtable();
			settings.Add("position", new Vector3(
				Screen.width * 0.2f * AppConfig.Instance.pixelSize,
				-590.0f*AppConfig.Instance.dialogsMulty,
				submarineBasePosition.z
			));
			settings.Add("time", 2.95f);
			settings.Add("islocal",  true);
			settings.Add("easetype",  iTween.EaseType.easeInOutCirc);
			
			iTween.MoveTo(this.gameObject, settings);
			
			settings = new Hashtable();
			settings.Add("rotation", new Vector3(0.0f, 0.0f, -20.0f));
			settings.Add("time",  0.5f);
			settings.Add("islocal",  true);
			iTween.RotateTo(this.gameObject, settings);
			
			
			
			// The light flickers off, on, off, on, off with gaps of 0.1, 0.1, 0.3 and 0.2 s, and
			// the beam ends fully transparent.
			submarine.spriteName = "finish_boat_nolight";
			submarineFlash.alpha = 0.1f;
			
			yield return new WaitForSeconds(0.1f);
			
			submarine.spriteName = "finish_boat_light";
			submarineFlash.alpha = 0.9f;
			
			yield return new WaitForSeconds(0.1f);
			
			submarine.spriteName = "finish_boat_nolight";
			submarineFlash.alpha = 0.1f;
			
			yield return new WaitForSeconds(0.3f);
			
			submarine.spriteName = "finish_boat_light";
			submarineFlash.alpha = 0.9f;
			
			yield return new WaitForSeconds(0.2f);
			
			submarine.spriteName = "finish_boat_nolight";
			submarineFlash.alpha = 0.0f;
			
			
			yield return new WaitForSeconds(0.5f);
			// Bubbles stop 0.5 s after the flicker, and Finish follows 2.8 s later, about 6.5 s
			// after the entry tween began plus a few frames.
			bubblesGenerator.allowGeneration = false;
			yield return new WaitForSeconds(2.8f);
			
			gameOverManager.Finish();
		}else{
			// Complete path: the level_complete_2 banner shows at 3.5 s. Half a second after the
			// 1.3 enlargement, the submarine heads off to 1.3 screen widths right and grows to 1.7
			// times its base scale over 2.95 s.
			yield return new WaitForSeconds(1.5f);
			levelText.enabled = true;
			yield return new WaitForSeconds(2.0f);
			levelResultText.enabled = true;
			levelResultText.spriteName = "level_complete_2";
			levelResultText.MakePixelPerfect();
			
			yield return new WaitForEndOfFrame();
			levelText.transform.localScale *= 1.3f;
			levelResultText.transform.localScale *= 1.3f;
			
			yield return new WaitForSeconds(0.5f);
			
			settings = new Hashtable();
			settings.Add("position", new Vector3(
					Screen.width * 1.3f * AppConfig.Instance.pixelSize,
					-190.0f * AppConfig.Instance.dialogsMulty,
					submarineBasePosition.z
				)
			);
			settings.Add("time", 2.95f);
			settings.Add("islocal",  true);
			settings.Add("easetype",  iTween.EaseType.easeInOutCirc);
			
			iTween.MoveTo(this.gameObject, settings);
			
			
			
			settings = new Hashtable();
			settings.Add("scale", submarineBaseScale * 1.7f);
			settings.Add("time", 2.95f);
			settings.Add("islocal",  true);
			settings.Add("easetype",  iTween.EaseType.easeInOutCirc);
			
			iTween.ScaleTo(this.gameObject, settings);
			
			// The beam is cut 0.6 s into the exit, bubbles stop 2 s later, and Finish is called
			// one second after that.
			yield return new WaitForSeconds(0.6f);
			submarineFlash.alpha = 0.0f;
			
			yield return new WaitForSeconds(2.0f);
			bubblesGenerator.allowGeneration = false;
			yield return new WaitForSeconds(1.0f);
			
			
			
			gameOverManager.Finish();
		}
		
	}
	
	IEnumerator FlashRotation()
	{
		yield return new WaitForSeconds(0.5f);
		
		Hashtable settings = new Hashtable();
		// iTween RotateBy amounts are fractions of a full turn, so these are 36, -54, 90 and -72
		// degrees. They sum to zero, so the beam ends where it began; the swings start at 0.5,
		// 1.7, 3.7 and 4.7 s.
		settings.Add("amount", new Vector3(0.0f, 0.0f, 0.1f));
		settings.Add("time",  0.9f);
		settings.Add("islocal",  true);
		iTween.RotateBy(this.submarineFlash.gameObject, settings);
		
		
		yield return new WaitForSeconds(1.2f);
		
		settings = new Hashtable();
		settings.Add("amount", new Vector3(0.0f, 0.0f, -0.15f));
		settings.Add("time",  0.9f);
		settings.Add("islocal",  true);
		iTween.RotateBy(this.submarineFlash.gameObject, settings);
		
		
		
		yield return new WaitForSeconds(2.0f);
		
		settings = new Hashtable();
		settings.Add("amount", new Vector3(0.0f, 0.0f, 0.25f));
		settings.Add("time",  0.9f);
		settings.Add("islocal",  true);
		iTween.RotateBy(this.submarineFlash.gameObject, settings);
		
		
		yield return new WaitForSeconds(1.0f);
		settings = new Hashtable();
		settings.Add("amount", new Vector3(0.0f, 0.0f, -0.2f));
		settings.Add("time",  0.9f);
		settings.Add("islocal",  true);
		iTween.RotateBy(this.submarineFlash.gameObject, settings);
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(animationAllowed){
			// The bob counter runs at 9 units per second and bounces between 0 and 10 times
			// dialogsMulty, flipping direction at each end; with dialogsMulty 1 each leg takes
			// about 1.1 s.
			submarineXTotalDelta += submarineXDelta * Time.deltaTime;
			if(submarineXTotalDelta > 10.0f*AppConfig.Instance.dialogsMulty){
				submarineXTotalDelta = 10.0f*AppConfig.Instance.dialogsMulty;
				submarineXDelta *= -1.0f;
			}
			if(submarineXTotalDelta < (0.0f)){
				submarineXTotalDelta = 0.0f;
				submarineXDelta *= -1.0f;
			}
			
			// The same signed step is added to y, so the submarine rises and sinks over a span of
			// 10 scaled units.
			transform.localPosition += new Vector3( 0.0f, submarineXDelta * Time.deltaTime, 0.0f);
			
		}
	}
}
