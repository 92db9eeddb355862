using System;
using UnityEngine;

/// <summary>
/// Panel 75 ("UI_DubbingList"): the child's dubbings.
/// </summary>
public class DubbingListView : MonoBehaviour {
    /// <summary>
    /// Asks whether to delete dubbing id; yes runs deleteCallBack.
    /// </summary>
    public void OpenDeletePrompt(int id, Action deleteCallBack) {
        throw new NotImplementedException("see issue 11");
    }

    /// <summary>
    /// Redraws the list after a dubbing was removed from DubbingListModel.
    /// </summary>
    public void DeleteInfo() {
        throw new NotImplementedException("see issue 11");
    }
}
