using UnityEngine;

public class Cobweb : MonoBehaviour
{
	public UISprite cobweb_pf;
	
	// Use this for initialization
	void Start()
	{
		cobweb_pf.MakePixelPerfect();
		// Sized to the sprite's pixels first, then snapped onto the parent's origin.
		transform.localPosition = Vector3.zero;
	}
}
