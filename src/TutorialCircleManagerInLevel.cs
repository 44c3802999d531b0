using UnityEngine;

// The circle of the in-level booster tutorials: the same circle, calling back the TutorialPanelManager above it.
public class TutorialCircleManagerInLevel : TutorialCircleManager
{
}
