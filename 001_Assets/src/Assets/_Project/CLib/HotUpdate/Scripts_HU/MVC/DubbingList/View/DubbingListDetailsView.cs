using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Panel 76 ("UI_DubbingListDetails"): one dubbing in detail.
/// </summary>
public class DubbingListDetailsView : MonoBehaviour {
    /// <summary>
    /// Shows dubbing id: its pages (info), cover, book name, title, description, date and score.
    /// </summary>
    public void SetInfo(JArray info, int id, Sprite icon, string bookName, string bookTitle, string bookDesc, string bookDate, string bookScore) {
        throw new NotImplementedException("see issue 11");
    }
}
