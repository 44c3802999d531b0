/*
 * Destroys its own GameObject when the attached GAF clip stops playing.
 */
using UnityEngine;

public class CobwebAnim : MonoBehaviour
{
	public GAF.Core.GAFBakedMovieClip GAFMovie;
	
	public Card card_to_cure;
	
	void Start () 
	{
		GAFMovie.on_stop_play += (GAFInternal.Core.IGAFMovieClip mc) => 
		{
			Destroy(gameObject);
		};
	}
}
