using UnityEngine;
using System.Collections.Generic;

// The bear eating the honey: then all sand is cleared, honey and bear go.
public class SandCureAnim : MonoBehaviour {
	[HideInInspector] public List<Card> sand_cards = new List<Card>();
	[HideInInspector] public GameObject honey;

	/// <summary>
	/// Clears the sand 1 s after Start, then removes honey and bear.
	/// </summary>
	void Start() { Invoke("Cure", 1f); }

	void Cure() {
		foreach (Card c in sand_cards) c.CureSand();
		if (honey != null) Destroy(honey);
		Destroy(gameObject);
	}
}
