/*
 * On Start, scans every GameObject in the scene and indexes by name those whose name starts with
 * "Level Placeholder"; a later duplicate name overwrites the earlier entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelsContainer : MonoBehaviour {

    private Dictionary<string, GameObject> levels;

    void Start ()
    {
        levels = new Dictionary<string, GameObject>();
        string name = string.Empty;
        object[] objs = GameObject.FindSceneObjectsOfType(typeof(GameObject));
        foreach (object o in objs) {
        	GameObject g = (GameObject)o;
        	name = g.name;
            if (name.StartsWith("Level Placeholder")) {
                levels[name] = g;
            }
        }
	}

}
