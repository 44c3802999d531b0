using UnityEngine;
using System.Collections.Generic;

// The ice breaking (TableWithCards plays the clip): when it stops, the ice cards crack (or break, final cure).
public class IceCureAnim : MonoBehaviour {
	public GAF.Core.GAFBakedMovieClip GAFMovie;
	[HideInInspector] public bool final_cure;
	[HideInInspector] public List<Card> ice_cards = new List<Card>();

	void Awake() {
		if (GAFMovie != null) {
			GAFMovie.on_stop_play += (GAFInternal.Core.IGAFMovieClip mc) => Cure();
		} else {
			// Without a clip, the cure happens after a fixed 1 s.
			Invoke("Cure", 1f);
		}
	}

	void Cure() {
		// An empty mode means a single pass cracks the ice, unless final_cure is set.
		foreach (Card c in ice_cards) c.CureIce(string.Empty, final_cure);
		Destroy(gameObject);
	}
}
