using UnityEngine;

// A "selected booster" slot on top of the pre-level panel (slot_1..4); the panel only looks up its ClickSender.
public class BoosterSlot : MonoBehaviour
{
}
