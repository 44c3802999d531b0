/*
 * Serializable snapshot of one card's layout and state: position, rotation, facing, depth, goal
 * flag, and per-effect mode, cure and child-id fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/* **************************************
 * CardProperties is the way to store card data in database
 * as it exists, faces, positions etc.
 ************************************** */

[Serializable]
public class CardProperties
{
    public float iks;
    public float igrek;
    public float rot;
    public bool face_up;
    public bool activated;
    /// <summary>
    /// Ids of other cards. Unlike the per-effect lists, this one starts null.
    /// </summary>
    public List<int> childs_ids;
    public int depth;
    public bool goal;
    public bool wax_mode = false;
    public List<int> wax_childrens = new List<int>();
    public bool wax_cure = false;
    public bool infected_mode = false;
    public List<int> infected_childrens = new List<int>();
    public bool infected_cure = false;
    public bool sand_mode = false;
    public List<int> sand_childrens = new List<int>();
    public bool sand_cure = false;
    public bool ice_mode = false;
    public List<int> ice_childrens = new List<int>();
    public bool ice_cure = false;
    public bool cobweb_mode = false;
    public bool wood_mode = false;
    public bool wild_card = false;
}
