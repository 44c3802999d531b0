using UnityEngine;
using System.Collections.Generic;

// The torch growing and shaking (shakes times) over the table before the ice breaks (TableWithCards tweens it).
public class IceCure : MonoBehaviour {
	public GameObject ice_cure_pf;
	[HideInInspector] public bool final_cure;
	[HideInInspector] public List<Card> ice_cards = new List<Card>();
	[HideInInspector] public int shakes;

	void Awake() {
		// The tweens are ensured and left disabled, so they exist before being driven and do not
		// play on creation.
		if (GetComponent<TweenScale>() == null) gameObject.AddComponent<TweenScale>().enabled = false;
		if (GetComponent<TweenRotation>() == null) gameObject.AddComponent<TweenRotation>().enabled = false;
	}
}
