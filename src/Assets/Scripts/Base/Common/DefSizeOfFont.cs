using UnityEngine;

// The design size of a dynamic font, scaled to the screen by Login.
public class DefSizeOfFont : MonoBehaviour {
	public int size = 24;
}
