using UnityEngine;
using System.Collections.Generic;

// The honey pot growing over the table before the sand is cleared (TableWithCards tweens it).
public class SandCure : MonoBehaviour {
	public GameObject sand_cure_pf;
	[HideInInspector] public List<Card> sand_cards = new List<Card>();

	void Awake() {
		// Added disabled when missing, so the tween exists without playing.
		if (GetComponent<TweenPosition>() == null) gameObject.AddComponent<TweenPosition>().enabled = false;
	}
}
