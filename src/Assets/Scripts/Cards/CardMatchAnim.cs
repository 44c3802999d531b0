/*
 * Destroys its own GameObject as soon as the attached GAF baked clip raises its stop-play event,
 * subscribed once in Start.
 */
using UnityEngine;

public class CardMatchAnim : MonoBehaviour
{
	public GAF.Core.GAFBakedMovieClip GAFMovie;
	
	[HideInInspector]public Card card;
	
	private bool started;
	
	// Use this for initialization
	void Start () 
	{
		GAFMovie.on_stop_play += (GAFInternal.Core.IGAFMovieClip mc) => 
		{
			Destroy(gameObject);
		};
		
		started = true;
	}
	
	public void SetSpeed(int framesPerSecond)
	{

	}
}
