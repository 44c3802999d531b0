using UnityEngine;

// An area gate of the map, kept by Intro by area number.
public class Gate : MonoBehaviour
{
}
