using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 86 ("UI_ReadAchievement"); nothing else uses it.
/// </summary>
public class AchievementView : MonoBehaviour {
}
