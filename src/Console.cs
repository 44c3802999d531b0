using UnityEngine;

// On-screen debug console (not shown in release builds).
public class Console : MonoBehaviour {
}
