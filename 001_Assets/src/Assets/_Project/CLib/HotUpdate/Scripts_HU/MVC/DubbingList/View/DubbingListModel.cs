using System.Collections.Generic;
using Newtonsoft.Json.Linq;

// The dubbing list (75): its rows' data and view.
public class DubbingListModel : Singleton<DubbingListModel> {

    public List<JObject> DubbingInfoList = new List<JObject>();
    public int CurStarNum;
    public DubbingListView dubbingListView;
}
