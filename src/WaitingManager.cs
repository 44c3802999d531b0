/*
 * Blocking wait overlay: shows and hides a 3000-unit background and a sand glass, with isActive
 * refusing repeat fades. FadeIn fades the background up from 0.1, and FadeOut fades it down and
 * deactivates everything at the end; the NoBack variants switch at once. FadeIn stops running
 * coroutines, so it cuts short a fade-out still under way. FadeOut clears isActive right away, so
 * FadeIn can follow it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;




using GAF;



public class WaitingManager : MonoBehaviour
{
	public GameObject sandGlass;
	public UISprite background;
	
	[HideInInspector]
	public bool isActive = false;
	
	void Awake()
	{
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		isActive = false;
		
		if(sandGlass != null){
			// The sand glass is scaled and repositioned by dialogsMulty once, in Awake; later
			// calls only toggle it.
			sandGlass.transform.localScale *= AppConfig.Instance.dialogsMulty;
			sandGlass.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		}
		
		// An overlay already on screen at load is marked active, so a later FadeOut is not
		// refused.
		if(sandGlass != null && sandGlass.activeInHierarchy){
			StartCoroutine(InitInOneFrame());
		}
		
	}
	
	IEnumerator InitInOneFrame()
	{
		isActive = true;
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
	}
	
	public void FadeIn() {
		if(isActive){
			return;
		}
		
		StopAllCoroutines();
		// The object is switched on before StartCoroutine, because Unity cannot start a coroutine
		// on an inactive object.
		NGUITools.SetActive(this.gameObject, true);
		
		NGUITools.SetActive(background.gameObject, true);
		NGUITools.SetActive(sandGlass, true);
		background.alpha = 0.1f;
		
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		StartCoroutine(FadeInBackground());
		isActive = true;
	}
	
	public void FadeInNoBack() {
		if(isActive){
			Debug.LogWarning("[WaitingManager] [FadeIn] is active");
			return;
		}
		
		StopAllCoroutines();
		NGUITools.SetActive(this.gameObject, true);
		
		NGUITools.SetActive(background.gameObject, true);
		NGUITools.SetActive(sandGlass, true);
		background.alpha = 0.5f;
		
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		isActive = true;
	}
	
	public void FadeOut(float speed = 0.04f, float delay = 0.0f) {
		if(!isActive){
			Debug.LogWarning("[WaitingManager] [FadeOut] already not active");
			return;
		}
		
		// Activation comes first here too, so the fade-out coroutine can start even if the overlay
		// was hidden.
		NGUITools.SetActive(this.gameObject, true);
		
		NGUITools.SetActive(background.gameObject, true);
		NGUITools.SetActive(sandGlass, true);
		background.alpha = 1.0f;
		
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		StartCoroutine(FadeOutBackground(speed,delay));
		isActive = false;
	}
	
	public void FadeOutNoBack(float speed = 0.04f, float delay = 0.0f) {
		if(!isActive){
			return;
		}
		
		NGUITools.SetActive(background.gameObject, false);
		NGUITools.SetActive(sandGlass, false);
		NGUITools.SetActive(this.gameObject, false);
		
		isActive = false;
	}
	
	IEnumerator FadeInBackground()
	{
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		// Starting from 0.1, adding 0.08 per frame reaches 1 after 12 frames, and the alpha is
		// then pinned at 1.
		do{
			background.alpha += 0.08f;
			yield return new WaitForEndOfFrame();
		}while(background.alpha < 1.0f);
		
		background.alpha = 1.0f;
	}
	
	IEnumerator FadeOutBackground(float speed, float delay)
	{
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale = new Vector3(3000f,3000f,1.0f);
		
		if(delay>0){
			yield return new WaitForSeconds(delay);
		}
		
		// With the default speed of 0.04, the alpha drops below 0.05 after about 24 frames, and
		// the sand glass is hidden once the alpha is under 0.2.
		do{
			background.alpha -= speed;
			if(background.alpha < 0.2f){
				NGUITools.SetActive(sandGlass, false);
			}
			yield return new WaitForEndOfFrame();
		}while(background.alpha >= 0.05f);
		
		NGUITools.SetActive(background.gameObject, false);
		NGUITools.SetActive(sandGlass, false);
		NGUITools.SetActive(this.gameObject, false);
	}
	
}
