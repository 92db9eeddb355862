using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 33 ("UI_BuyDiamonds"); nothing else uses it.
/// </summary>
public class BuyDiamondsView : MonoBehaviour {
}
