using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 62 ("UI_FamilyBuyRecord"); nothing else uses it.
/// </summary>
public class FamilyBuyRecordView : MonoBehaviour {
}
