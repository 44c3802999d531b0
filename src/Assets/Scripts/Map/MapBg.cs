/*
 * A component whose Start method contains no statements.
 */
using UnityEngine;

public class MapBg : MonoBehaviour {
	
	void Start () {
		
	}
}
