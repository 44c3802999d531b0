using UnityEngine;
using System.Collections.Generic;

// The monkey taking the banana: then the card (or every card of the list) is cured, banana and monkey go.
public class InfectedCureAnim : MonoBehaviour {
	[HideInInspector] public Card card_to_cure;
	[HideInInspector] public List<Card> infected_cards = new List<Card>();
	[HideInInspector] public GameObject banana;

	/// <summary>
	/// Cures 1 s after Start: the single card first, then every card in the list.
	/// </summary>
	void Start() { Invoke("Cure", 1f); }

	void Cure() {
		if (card_to_cure != null) card_to_cure.CureInfected();
		foreach (Card c in infected_cards) c.CureInfected();
		if (banana != null) Destroy(banana);
		Destroy(gameObject);
	}
}
