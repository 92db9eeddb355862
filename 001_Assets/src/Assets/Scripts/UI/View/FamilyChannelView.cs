using System;
using UnityEngine;

/// <summary>
/// Panel 56 ("UI_FamilyChannel"): sending the channel label.
/// </summary>
public class FamilyChannelView : MonoBehaviour {
    /// <summary>
    /// Opened from the family settings, which it updates on success.
    /// </summary>
    public void SetInfo(FamilySetView familySetView) {
        throw new NotImplementedException("see issue 15");
    }

    /// <summary>
    /// Opened from elsewhere (isEnter); closing runs callBack.
    /// </summary>
    public void SetEnter(bool isEnter, Action callBack) {
        throw new NotImplementedException("see issue 15");
    }
}
