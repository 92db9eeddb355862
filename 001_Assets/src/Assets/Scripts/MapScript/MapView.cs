using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Panel 8 ("UI_Map"): a level map with its levels and the child's avatar.
/// </summary>
public class MapView : MonoBehaviour {
    /// <summary>Whether the current level is shown on the map.</summary>
    public bool IsShowCurLevel;
    /// <summary>The height of the map picture.</summary>
    public float MapHeight;
    /// <summary>The "new" tag put on the level just reached.</summary>
    public RectTransform NewImage;

    /// <summary>
    /// Shows the map of the reply (GETMAP_URL): picture, levels, avatar and the other children.
    /// </summary>
    public void SetInfo(JObject json) {
        throw new NotImplementedException("see issue 13");
    }

    /// <summary>
    /// Resumes the avatar's walk.
    /// </summary>
    public void ContinueShow() {
        throw new NotImplementedException("see issue 13");
    }

    /// <summary>
    /// Plays the all-levels-passed effect.
    /// </summary>
    public void ShowCompleteEffect() {
        throw new NotImplementedException("see issue 13");
    }
}
