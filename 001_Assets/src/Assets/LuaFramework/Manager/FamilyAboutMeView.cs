using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 42 ("UI_FamilyAboutMe"); nothing else uses it.
/// </summary>
public class FamilyAboutMeView : MonoBehaviour {
}
