/*
 * Plays a GAF baked clip and destroys its own GameObject once the clip raises its stop-play event,
 * which Start subscribes to.
 */
using UnityEngine;

public class CardDisapAnim : MonoBehaviour
{
	public GAF.Core.GAFBakedMovieClip GAFMovie;
	
	[HideInInspector]public Card card;
	
	private bool started;
	
	private UIPanel cardPanel;
	
	// Use this for initialization
	void Start () 
	{
		GAFMovie.on_stop_play += (GAFInternal.Core.IGAFMovieClip mc) => 
		{
			Destroy(gameObject);
		};
		
		started = true;
	}
	
	void Update()
	{
	}
	
	public void SetSpeed(int framesPerSecond)
	{

	}
}
