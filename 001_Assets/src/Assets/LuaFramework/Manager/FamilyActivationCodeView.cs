using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 43 ("UI_FamilyActivationCode"); nothing else uses it.
/// </summary>
public class FamilyActivationCodeView : MonoBehaviour {
}
