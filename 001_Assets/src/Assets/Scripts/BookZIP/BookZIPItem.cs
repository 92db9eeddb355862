/*
 * Fills one book tile in the package grid from a JSON entry and handles its two click targets.
 * BookZIPView calls SetInfo for each entry. SetInfo binds child components once through Init,
 * copies the fields it needs from the JObject, then redraws the tile in ShowUI. Sprites are picked
 * by two tests on the stored values: IsQuality checks the feature type against a fixed set of
 * GlobalVars constants, and IsRead checks for a star count above zero. The icon click goes to the
 * purchase model and the details click to the shared detail panel. Both first fill the download
 * model with the thumbnail, hash and cover sprite, and both are ignored for locked tiles.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BookZIPItem : MonoBehaviour
{
    private string UIPath = "UIImage/BookZIP/";
    private Image Icon;
    private Button IconBtn;
    private Text Name;
    private Text ReadCount;
    private Image BlackBG;
    private Image Lock;
    private GameObject BGStarObj;
    private GameObject ShowStarObj;
    private Image Details;
    private Button DetailsBtn;
    private Image DownloadIcon;
    /// <summary>
    /// Guards Init so child lookups and listeners happen once, even though SetInfo runs on every
    /// refresh of the view.
    /// </summary>
    private bool IsInit = false;
    private JObject JObj;
    private string CurType;
    private int CurStar;
    private string Id;
    private string Version;
    private int LockState;
    private BookZIPView ZIPView;
    private string BookId;
    private string BookVersion;
    private string URL;
    private string BookName;
    private int groupId;

    void Init()
    {
        if (!IsInit)
        {
            Icon = transform.GetComponent<Image>();
            IconBtn = Icon.GetComponent<Button>();
            Name = transform.FindChild("Name").GetComponent<Text>();
            ReadCount = transform.FindChild("ReadCount").GetComponent<Text>();
            BlackBG = transform.FindChild("BG").GetComponent<Image>();
            Lock = transform.FindChild("Lock").GetComponent<Image>();
            BGStarObj = transform.FindChild("StarBG").gameObject;
            ShowStarObj = transform.FindChild("ShowStar").gameObject;
            Details = transform.FindChild("Details").GetComponent<Image>();
            DetailsBtn = Details.GetComponent<Button>();
            DownloadIcon = transform.FindChild("DownloadIcon").GetComponent<Image>();
            // Listeners are added only here; registering them again would make each click buy or
            // open details twice.
            IconBtn.onClick.AddListener(OnClickIcon);
            DetailsBtn.onClick.AddListener(OnClickDetails);
            IsInit = true;
        }
    }

    public void SetInfo(JObject jObj, BookZIPView view)
    {
        Init();
        ZIPView = view;
        JObj = jObj;
        // Only quality_union_id is checked for presence; the other keys are read without a null
        // check.
        CurType = JObj["book_feature"].Value<string>();
        CurStar = JObj["book_star"].Value<int>();
        Id = JObj["book_id"].Value<string>();
        Version = JObj["book_version"].Value<string>();
        LockState = JObj["quality_union_lock"].Value<int>();
        BookId = JObj["book_id"].Value<string>();
        BookVersion = JObj["book_version"].Value<string>();
        URL = JObj["book_zip"].Value<string>();
        BookName = JObj["book_name"].Value<string>();
        groupId = 0;
        if (jObj["quality_union_id"] != null)
        {
            groupId = jObj["quality_union_id"].Value<int>();
        }
        ShowUI();
    }

    void OnClickIcon()
    {
        // Only state 1 blocks the click, while ShowUI shows the lock for any nonzero state.
        if (LockState == 1)
            return;
        GlobalVars.BookId = BookId;
        // The download model is filled before BuyBookZIP, so it already holds this book's
        // thumbnail URL, zip hash and the view's cover sprite when the purchase call runs.
        Singleton<DownloadModel>.Instance.CurDownloadURL = JObj["book_thumb"].Value<string>();
        Singleton<DownloadModel>.Instance.CurMd5 = JObj["book_zip_hash"].Value<string>();
        Singleton<DownloadModel>.Instance.CurDownloadIcon = ZIPView.GetIconSprite();     
        // DownLoadBook is the callback; it opens the download panel and selects the package with
        // the URL, id, name and version copied in SetInfo.
        Singleton<BuyBookZIPModel>.Instance.BuyBookZIP(JObj, DownLoadBook, true);
        // A nonzero quality_union_id marks the book as a group package; the flag is written only
        // after BuyBookZIP returns.
        if (groupId != 0)
        {
            GlobalVars.IsGroupPackage = true;          
        }
        else
        {           
            GlobalVars.IsGroupPackage = false;
        }
    }

    void OnClickDetails()
    {	    
        
        if (LockState == 1)
            return;
        GlobalVars.BookId = BookId;
        Singleton<DownloadModel>.Instance.CurDownloadURL = JObj["book_thumb"].Value<string>();
        Singleton<DownloadModel>.Instance.CurMd5 = JObj["book_zip_hash"].Value<string>();
        Singleton<DownloadModel>.Instance.CurDownloadIcon = ZIPView.GetIconSprite(); 
        
        // The panel is opened first so its BookZIPDetailView component can be fetched by panel id
        // and given the same entry and view.
        Singleton<PanelManager>.Instance.OpenPanel(UIPANEL_ID.PublicUIDetail, false, false, false);
        BookZIPDetailView detailView = ResManager.GetInstance().GetCompentForID<BookZIPDetailView>(UIPANEL_ID.PublicUIDetail);
        detailView.SetInfo(JObj, ZIPView);
    }

    void ShowUI()
    {
        // Each branch below picks a Q or NOQ sprite by IsQuality; every IsRead call also toggles
        // the dark background and download icon, so those objects are set even where only its
        // result is used.
        Name.text = JObj["book_short_name"].Value<string>();
        ReadCount.text = "阅读人数：" + JObj["book_download_num"].Value<string>();
        if (IsQuality())
        {
            if (IsRead())
            {
                Icon.sprite = LoadSprite("ReadQ");
            }
            else
            {
                Icon.sprite = LoadSprite("Q");
            }
            Details.sprite = LoadSprite("QD");
            DownloadIcon.sprite = LoadSprite("DownQ");
        }
        else
        {
            Details.sprite = LoadSprite("NOQD");
            if (IsRead())
            {
                Icon.sprite = LoadSprite("ReadNOQ");
            }
            else
            {
                Icon.sprite = LoadSprite("NOQ");
            }
            DownloadIcon.sprite = LoadSprite("DownNOQ");
        }
        // The background sprite changes only when the cache reports a new package for this id and
        // version; otherwise BlackBG keeps its current sprite, which on a reused tile may come
        // from an earlier entry.
        if (CacheManager.isNewBookPackage(Id, Version))
        {
            if (IsQuality())
            {
                BlackBG.sprite = LoadSprite("QBG");
            }
            else
            {
                BlackBG.sprite = LoadSprite("NOQBG");
            }
        }
        if (LockState == 0)
        {
            Lock.gameObject.SetActive(false);
        }
        else
        {
            if (IsQuality())
            {
                Lock.sprite = LoadSprite("QLock");
            }
            else
            {
                Lock.sprite = LoadSprite("NOQLock");
            }
            Lock.gameObject.SetActive(true);
        }
        // Stars appear only for read books: all star children are hidden, then the first CurStar
        // are switched on, so a CurStar of 3 with five children leaves two hidden.
        if (IsRead())
        {
            InitShowStar();
            BGStarObj.SetActive(true);
            ShowStarObj.SetActive(true);
            UpdateShowStar();
        }
        else
        {
            BGStarObj.SetActive(false);
            ShowStarObj.SetActive(false);
        }
    }

    /// <summary>
    /// Any feature value other than these five constants counts as not quality.
    /// </summary>
    bool IsQuality()
    {
        if (CurType == GlobalVars.INTERSCTREAD || CurType == GlobalVars.QUALITYREAD || CurType == GlobalVars.NEWQUALITYREAD
            || CurType == GlobalVars.NEWQUALITYREAD3 || CurType == GlobalVars.UNITREAD)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when CurStar is above zero. A read book hides the dark background and shows the
    /// download icon only when the cache reports a new package. An unread book always shows both.
    /// </summary>
    bool IsRead()
    {
        if (CurStar > 0)
        {
            BlackBG.gameObject.SetActive(false);
            if (CacheManager.isNewBookPackage(BookId, BookVersion))
            {
                DownloadIcon.gameObject.SetActive(true);
            }
            else
            {
                DownloadIcon.gameObject.SetActive(false);
            }
            Debug.Log("BookId=" + BookId+" BookVersion=BookVersion showDownLoad="+ CacheManager.isNewBookPackage(BookId, BookVersion));
            return true;
        }
        Debug.Log("DownloadIcon.gameObject.SetActive (true);");
        BlackBG.gameObject.SetActive(true);
        DownloadIcon.gameObject.SetActive(true);
        return false;
    }

    /// <summary>
    /// Loads from the Resources folder under UIImage/BookZIP/; a missing name yields null through
    /// the as cast.
    /// </summary>
    Sprite LoadSprite(string name)
    {
        return Resources.Load(UIPath + name, typeof(Sprite)) as Sprite;
    }

    void InitShowStar()
    {
        for (int i = 0; i < ShowStarObj.transform.childCount; i++)
        {
            ShowStarObj.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Children are indexed directly, so CurStar must not exceed the number of ShowStar children.
    /// </summary>
    void UpdateShowStar()
    {
        for (int i = 0; i < CurStar; i++)
        {
            Image icon = ShowStarObj.transform.GetChild(i).GetComponent<Image>();
            if (IsQuality())
            {
                icon.sprite = LoadSprite("QStar");
            }
            else
            {
                icon.sprite = LoadSprite("NOQStar");
            }
            icon.gameObject.SetActive(true);
        }
    }

    void DownLoadBook()
    {
        Singleton<PanelManager>.Instance.OpenPanel(UIPANEL_ID.DownloadView, false, false, false);
        PackageController.Instance.SelectBook(URL, BookId, BookName, BookVersion, false);
    }
}
