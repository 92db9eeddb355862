using System;
using UnityEngine;

/// <summary>
/// Panel 65 ("UI_Award"): the deer coins a reading-plan chest gave.
/// </summary>
public class AwardView : MonoBehaviour {
    /// <summary>
    /// Shows the deer coins won.
    /// </summary>
    public void SetInfo(string deerMoney) {
        throw new NotImplementedException("see issue 14");
    }
}
