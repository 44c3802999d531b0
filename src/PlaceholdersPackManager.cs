/*
 * Holds an inspector-set array of LevelPlaceholder components and has no logic.
 */
using UnityEngine;


using GAF;


public class PlaceholdersPackManager : MonoBehaviour
{
	public LevelPlaceholder[] levels;
	
}
