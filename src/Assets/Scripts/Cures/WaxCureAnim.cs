using UnityEngine;

// The caterpillar eating the wax of a card (TableWithCards.OnFinishedCureWax cures it).
public class WaxCureAnim : MonoBehaviour {
	/// <summary>
	/// The card whose wax goes; this class never cures it itself.
	/// </summary>
	[HideInInspector] public Card card_to_cure;
}
