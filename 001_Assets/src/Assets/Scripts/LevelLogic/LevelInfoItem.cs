/*
 * A single cell of the level grid, showing one entry of GlobalVars.levelBookList. Each time the
 * grid binds the cell, UpdateItem caches the child widgets once and reads the entry's JSON. It
 * then asks for the cover image and sets the lock, progress and purchase markers. When the cover
 * arrives, WWWCallBack resizes the icon to the texture and hands it to the image effect manager
 * with the frame size captured at init. A click on a locked entry shows an error. Otherwise it
 * writes the chosen game into MapModel and opens the loading panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class LevelInfoItem : UILoopGridItem
{
    /// <summary>
    /// Guards Init so the child lookups and the click listener run once per cell, even though
    /// UpdateItem runs every time the cell is rebound; without it each rebind would add another
    /// onClick listener.
    /// </summary>
    private bool IsInit;

    private Button ListBtn;
    private Image BookIcon;
    private Image FrameIcon;
    private Text UserTotal;
    private Slider UserSlider;
    private GameObject BuyIcon;
    private GameObject SockIcon;
    private GameObject FillArea;
    private string Id;
    /// <summary>
    /// Copied from lock_status in UpdateItem and read by OnClickListBtn, so a click follows
    /// whichever entry was bound last.
    /// </summary>
    private int SockState;   //判断是否解锁，0为解锁，1是锁住

    /// <summary>
    /// Icon size as laid out in the prefab, read before WWWCallBack overwrites sizeDelta with the
    /// texture's pixel size, then passed on as the target frame.
    /// </summary>
    private float InitFrameWidth;
    private float InitFrameHeight;

    void Init()
    {
        if (!IsInit)
        {
            ListBtn = gameObject.GetComponent<Button>();
            FrameIcon = transform.GetComponent<Image>();
            BookIcon = transform.Find("Icon").GetComponent<Image>();
            UserTotal = transform.Find("Text").GetComponent<Text>();
            UserSlider = transform.Find("Slider").GetComponent<Slider>();
            FillArea = UserSlider.transform.Find("FillArea").gameObject;
            BuyIcon = transform.Find("BuyIcon").gameObject;
            SockIcon = transform.Find("SockIcon").gameObject;

            ListBtn.onClick.AddListener(OnClickListBtn);

            InitFrameWidth = BookIcon.rectTransform.sizeDelta.x;
            InitFrameHeight = BookIcon.rectTransform.sizeDelta.y;
            IsInit = true;
        }
    }

    /// <summary>
    /// The grid's callback; the passed GameObject is ignored because this component is already on
    /// the cell.
    /// </summary>
    public override void UpdateItem(int _index, GameObject _item)
    {
        UpdateItem(_index);
    }

    public void UpdateItem(int index)
    { 
        Init();
        // The index points into the array LevelView stores just before it binds cells; a
        // non-object element makes this cast throw.
        JObject item = (JObject)GlobalVars.levelBookList[index];

        Id = (string)item["game_id"];
        // The cover loads asynchronously; WWWCallBack may run after the cell has been rebound to
        // another entry.
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover((string)item["game_img"], BookIcon, FrameIcon, WWWCallBack);
        UserTotal.text = "已参加" + (string)item["game_user_all"] + "人";
        SockState = (int)item["lock_status"];
        if ((int)item["lock_status"] == 1)
        {
            SockIcon.SetActive(true);
            UserSlider.gameObject.SetActive(false);
        }
        else
        {
            float finish = (float)item["game_book_finished"];
            float all = (float)item["game_book_all"];

            // With nothing finished the fill area is hidden outright, so an empty bar shows no
            // fill at all.
            if(finish == 0)
            {
                FillArea.SetActive(false);
            }
            else
            {
                FillArea.SetActive(true);
            }

            // For example, 3 finished of 10 gives 0.3.
            UserSlider.value = finish / all;

            SockIcon.SetActive(false);
            UserSlider.gameObject.SetActive(true);
        }

        if ((int)item["buy_status"] == 1)
        {
            BuyIcon.SetActive(true);
        }
        else
        {
            BuyIcon.SetActive(false);
        }
    }

    void OnClickListBtn()
    {
        DebugLogManager.DebugInfo("当前的游戏ID：" + Id);
        if (SockState == 1)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("未解锁关卡");
        }
        else
        {
            // LoadingView reads CurGameId when it is enabled, so these MapModel values must be set
            // before the panel opens.
            Singleton<MapModel>.Instance.IsUpgrade = false;
            Singleton<MapModel>.Instance.CurGameId = Id;
            Singleton<MapModel>.Instance.IsLevelEntermMap = true; 
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.LoadingUI);
        }
    }

    void WWWCallBack(WWW www)
    {
        Texture2D texture2D = www.texture;
        // The icon first takes the texture's native size; GetImageData then gets the original
        // frame size alongside it.
        this.BookIcon.rectTransform.sizeDelta = new Vector2(texture2D.width, texture2D.height);
        Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
        this.BookIcon.sprite = sprite;

        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BookIcon, InitFrameWidth, InitFrameHeight);
        BookIcon.gameObject.SetActive(true);
    }

    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jObj = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(text);
        if ((int)jObj["errorcode"] != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jObj["msg"]);
            return;
        }

        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.MapUI);
        MapView mapView = ResManager.GetInstance().GetCompentForID<MapView>((int)ModuleID.MapUI);
        mapView.SetInfo(jObj);
    }
}
