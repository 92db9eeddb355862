using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// Panel 76 ("UI_DubbingListDetails"): one dubbing in detail (opened by a DubbingItemInfo row with the
/// GETDETAILSINFO_URL reply): cover, book name, title, provider, date, score and the row's stars.
/// </summary>
public class DubbingListDetailsView : MonoBehaviour {
    private Image Icon;
    private Text Name;
    private Text Title;
    private Text Desc;
    private Text Date;
    private Text Score;
    private GameObject StarObj;
    private Button Close;

    void Awake() {
        Icon = transform.Find("Icon").GetComponent<Image>();
        Name = transform.Find("Name").GetComponent<Text>();
        Title = transform.Find("Title").GetComponent<Text>();
        Desc = transform.Find("Desc").GetComponent<Text>();
        Date = transform.Find("Date").GetComponent<Text>();
        Score = transform.Find("Score").GetComponent<Text>();
        StarObj = transform.Find("StarObj").gameObject;
        Close = transform.Find("Close").GetComponent<Button>();
        Close.onClick.AddListener(OnClickClose);
    }

    /// <summary>
    /// Shows dubbing id: its pages (info), cover, book name, title, description, date and score; the stars are the
    /// row's (DubbingListModel.CurStarNum).
    /// </summary>
    public void SetInfo(JArray info, int id, Sprite icon, string bookName, string bookTitle, string bookDesc, string bookDate, string bookScore) {
        DebugLogManager.DebugInfo("配音详情 " + id + ": " + (info != null ? info.Count : 0) + " 页");
        Icon.sprite = icon;
        Name.text = bookName;
        Title.text = bookTitle;
        Desc.text = bookDesc;
        Date.text = bookDate;
        Score.text = bookScore;
        int stars = Singleton<DubbingListModel>.Instance.CurStarNum;
        for (int i = 0; i < StarObj.transform.childCount; i++) {
            StarObj.transform.GetChild(i).gameObject.SetActive(i < stars);
        }
    }

    private void OnClickClose() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingListDetailsUI);
    }
}
