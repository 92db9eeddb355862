using UnityEngine.UI;

/// <summary>
/// An Image shown round (the users' avatars).
/// </summary>
public class CircleImage : Image {
}
