using UnityEngine;

// The banana flying from a played infected-cure card (TableWithCards moves it with its TweenPosition).
public class InfectedCure : MonoBehaviour {
	public GameObject infected_cure_pf;
	[HideInInspector] public Card card_to_cure;

	void Awake() {
		// Added disabled when missing, so the flight tween always exists without playing at
		// creation.
		if (GetComponent<TweenPosition>() == null) gameObject.AddComponent<TweenPosition>().enabled = false;
	}
}
