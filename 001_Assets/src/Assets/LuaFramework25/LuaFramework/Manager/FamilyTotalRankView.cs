using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 63 ("UI_FamilyTotalRank"); nothing else uses it.
/// </summary>
public class FamilyTotalRankView : MonoBehaviour {
}
