/*
 * Drives one row of the dubbing history list: it binds the row to an entry of
 * DubbingListModel.DubbingInfoList by index, shows its name, date, score, cover and stars, and
 * handles opening details and deleting. Init wires child references and buttons and must come
 * before SetItemData, which binds the row to an index. Tapping the background fetches the dubbing
 * details from the server and hands them, with the fields cached here, to the details panel.
 * Delete goes through a confirmation prompt and a server call, then removes the model entry and
 * calls the list view's DeleteInfo.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DubbingItemInfo : MonoBehaviour
{
    private Text Name;
    private Image Icon;
    private Button Delete;
    private Button BG;
    private Text Date;
    private Text Score;

    /// <summary>
    /// Guards Init, so repeated calls do not add duplicate click listeners.
    /// </summary>
    private bool IsInit;

    private JObject DubbingData;
    private int Id;
    private string BookId;
    private string IconURL;
    private string BookName;
    private string BookScore;
    private string BookTitle;
    private string BookDesc;
    private string BookDate;

    private GameObject StarObj;
    private int CurStarNum;

    /// <summary>
    /// Frame size the cover is fitted into by ImageEffectManager.
    /// </summary>
    private float FrameWidth = 90;
    private float FrameHeight = 90;
    /// <summary>
    /// Stays -1 until SetItemData binds the row; the delete path uses this index for both the
    /// scroll-view item and the model list.
    /// </summary>
    private int mItemDataIndex = -1;
    public void Init()
    {
        if (!IsInit)
        {
            Name = transform.FindChild("Content/Name").GetComponent<Text>();
            Date = transform.FindChild("Content/Date").GetComponent<Text>();
            Score = transform.FindChild("Content/Score").GetComponent<Text>();
            Delete = transform.FindChild("Content/Delete").GetComponent<Button>();
            BG = transform.FindChild("Content/BG").GetComponent<Button>();
            Icon = transform.FindChild("Content/Icon").GetComponent<Image>();
            StarObj = transform.FindChild("StarObj").gameObject;
            Delete.onClick.AddListener(OnClickDelete);
            BG.onClick.AddListener(OnClickBG);
            IsInit = true;
        }
    }

    public void SetItemData(SuperScrollView.ItemData itemData, int itemIndex)
    {
        this.mItemDataIndex = itemIndex;
        // Reads every field straight from the JSON entry, so each key must exist with a value that
        // converts to the requested type.
        DubbingData = Singleton<DubbingListModel>.Instance.DubbingInfoList[mItemDataIndex];
        Id = DubbingData["id"].Value<int>();
        BookId = DubbingData["book_id"].Value<string>();
        BookName = DubbingData["book_name"].Value<string>();
        BookScore = DubbingData["score"].Value<string>();
        BookTitle = DubbingData["book_dubbing"].Value<string>();
        BookDesc = DubbingData["book_provider"].Value<string>();
        BookDate = DubbingData["time"].Value<string>();


        Name.text = BookName;
        Date.text = BookDate;
        Score.text = BookScore;
        IconURL = DubbingData["book_cover"].Value<string>();
       
        LoadIcon();

        // The star count sets how many star children ShowStar turns on.
        CurStarNum = DubbingData["star"].Value<int>();
        ShowStar(CurStarNum);
    }

    private void LoadIcon()
    {
        Debug.Log(mItemDataIndex+"======"+IconURL);
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(IconURL, Icon,null, WWWCallBack);
    }
    private void WWWCallBack(WWW www)
    {
        var texture = www.texture;
        // Sizes the image to the texture's pixel size before creating a centre-pivoted sprite,
        // then lets ImageEffectManager fit it into the 90 by 90 frame.
        Icon.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        Icon.sprite = sprite;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, FrameWidth, FrameHeight);
        Icon.gameObject.SetActive(true);
    }

    private void OnClickDelete()
    {
        // DeleteDeal is handed to the prompt, and the server delete is only made from there.
        Singleton<DubbingListModel>.Instance.dubbingListView.OpenDeletePrompt(Id, DeleteDeal);
     }

    private void OnClickBG()
    {
        // Stored in the model before the request, so it is in place when the details panel is
        // filled.
        Singleton<DubbingListModel>.Instance.CurStarNum = CurStarNum;
        SingletonMonoBehaviour<NetManager>.Instance.getDubbingDetailsInfoToServer(Id, DetailsInfoCallBack);
    }

    private void DetailsInfoCallBack(string str)
    {
        Debug.Log("绘本详情数据="+str);
        JObject jObject = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObject != null)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.DubbingListDetailsUI, false, false, false);
            var detailsView = ResManager.GetInstance().GetCompentForID<DubbingListDetailsView>((int)ModuleID.DubbingListDetailsUI);
            // Passes the current Icon.sprite, which is whatever cover has been set on the row so
            // far.
            detailsView.SetInfo(jObject["info"].Value<JArray>(), Id, Icon.sprite, BookName, BookTitle, BookDesc, BookDate, BookScore);
        }
    }

    private void DeleteDeal()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getDeleteDubbingToServer(Id, DeleteCallBack);
    }

    private void DeleteCallBack(string str)
    {
        JObject jObject = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObject != null)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("删除成功！");
            SuperScrollView.ItemData itemData = SuperScrollView.DataSourceMgr.Get.GetItemDataByIndex(mItemDataIndex);
            // If the scroll view has no item at this index, nothing is marked or removed.
            if (itemData == null)
            {
                return;
            }
            // Marks the scroll item as checked before the model entry is removed and DeleteInfo is
            // called on the list view.
            itemData.mChecked = true;
            Singleton<DubbingListModel>.Instance.DubbingInfoList.Remove(Singleton<DubbingListModel>.Instance.DubbingInfoList[mItemDataIndex]);
            Singleton<DubbingListModel>.Instance.dubbingListView.DeleteInfo();
        }
    }

    /// <summary>
    /// 显示星星数
    /// </summary>
    /// <param name="starNum"></param>
    private void ShowStar(int starNum)
    {
        int childCount = StarObj.transform.childCount;
        // Hides every star first, so a rebound row never keeps stars from its previous entry.
        for (int i = 0; i < childCount; i++)
        {
            StarObj.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Turns on the first starNum children in order: a value of 3 lights children 0, 1 and 2.
        for (int i = 0; i < starNum; i++)
        {
            StarObj.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
