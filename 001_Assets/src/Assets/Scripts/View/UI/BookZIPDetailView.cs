/*
 * Shows one book's detail panel and decides whether the user can read it directly or must buy it
 * first. SetInfo caches the child widgets on first use and stores the data and the owning
 * BookZIPView. ShowUI then fills in text, stars and icon, and picks Buy or Download by testing
 * access rules in priority order: VIP-only, activation code, channel code, package sale, priced,
 * free. Download opens the download panel and passes the cached id, version, URL and name to
 * PackageController. Buy hands the book data to BuyBookZIPModel with DownLoadBook as the
 * follow-up, and Return closes the panel and clears the stars.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

public class BookZIPDetailView : MonoBehaviour {

    private Text Title;
    private Button Download;
    private Button Buy;
    private Button Return;
    private GameObject StarObj;
    private GameObject BookInfo;
	private Image Icon;
    private Text Name;
    private Text ReadNum;
    private Text PackageSize;
    private Text VIPDesc;
    private Text Gold;
    
    private JObject JObj;
    /// <summary>
    /// Set once Init has run, so repeated SetInfo calls neither repeat the lookups nor add
    /// duplicate click listeners.
    /// </summary>
    private bool IsInit = false;
    private BookZIPView ZIPView;
    /// <summary>
    /// Copied from the book data by ShowUI and read later by DownLoadBook.
    /// </summary>
    private string BookId;
    private string BookVersion;
    private string URL ;
    private string BookName;
    private int Price;

    /// <summary>
    /// Bounds passed with the icon to ImageEffectManager.GetImageData.
    /// </summary>
    private float InitWidth = 350f;
    private float InitHeigh = 350f;

    private void Init() {
        if (!IsInit) {
            Title = transform.FindChild("TitleBG/Title").GetComponent<Text>();
            BookInfo = transform.FindChild("BookInfo").gameObject;
			Icon = BookInfo.transform.FindChild("BookIcon").GetComponent<Image>();
            Name = BookInfo.transform.FindChild("BookName").GetComponent<Text>();
            ReadNum = BookInfo.transform.FindChild("ReadNum").GetComponent<Text>();
            PackageSize = BookInfo.transform.FindChild("PackageSize").GetComponent<Text>();
            VIPDesc = BookInfo.transform.FindChild("VIP").GetComponent<Text>();
            Gold = BookInfo.transform.FindChild("Gold").GetComponent<Text>();
            Download = transform.FindChild("Download").GetComponent<Button>();
            Buy = transform.FindChild("Buy").GetComponent<Button>();
            Return = transform.FindChild("Return").GetComponent<Button>();
            StarObj = transform.FindChild("StarObj").gameObject;

            Download.onClick.AddListener(OnClickDownload);
            Buy.onClick.AddListener(OnClickBuy);
            Return.onClick.AddListener(OnClickReturn);

            IsInit = true;
        }
    }
    /// <summary>
    /// 设置详情
    /// </summary>
    /// <param name="jObj"></param>
    /// <param name="view"></param>
    public void SetInfo(JObject jObj,BookZIPView view) {
        // Init must run first because ShowUI writes to the widgets it finds.
        Init();
        ZIPView = view;
        JObj = jObj;
        ShowUI();
    }

    private void ShowUI() {
        BookId = JObj["book_id"].Value<string>();
        BookVersion = JObj["book_version"].Value<string>();
        URL = JObj["book_zip"].Value<string>();
        BookName = JObj["book_name"].Value<string>();
        Price = JObj["book_price"].Value<int>();
        // The icon sprite and size come from the owning BookZIPView, so ZIPView must be set before
        // this call, as SetInfo does.
        LoadIcon(ZIPView.GetIconSprite());
        // Resets Gold to hidden and VIPDesc to shown, because the branches below change them only
        // in some cases and the panel is reused for later books.
        Gold.gameObject.SetActive(false);
        VIPDesc.gameObject.SetActive(true);
        Title.text = JObj["book_short_name"].Value<string>();
        UpdateStarState(JObj["book_star"].Value<int>());
        Name.text = JObj["book_from"].Value<string>();
        ReadNum.text = "阅读人数：" + JObj["book_download_num"].Value<string>();
        PackageSize.text = "安装包：" + JObj["book_size"].Value<string>()+"M";
        // The first matching flag wins, so a VIP-only book ignores its activation, channel and
        // sale fields; in this data, 0 in book_active, book_channel and book_buy means granted or
        // bought.
        if (JObj["only_vip"].Value<int>() == 1)//vip免费阅读
        {
            VIPDesc.text = "VIP会员免费阅读";
            if (GlobalVars.UserDatas.IsVip)//是vip时
            {
                DownloadState(false);
            }
            else//不是vip时
            {
                DownloadState(true);
            }
        }
        else if (JObj["only_active_code"].Value<int>() == 1)//激活码授权阅读
        {
            if (JObj["book_active"].Value<int>() == 0)//已激活
            {
                VIPDesc.text = "已授权阅读";
                DownloadState(false);
            }
            else
            {
                VIPDesc.text = "激活码授权阅读";
                DownloadState(true);
            }
        }
        else if (JObj["only_channel"].Value<int>() == 1)//合作码授权阅读
        {
            if (JObj["book_channel"].Value<int>() == 0)//已激活
            {
                VIPDesc.text = "已授权阅读";
                DownloadState(false);
            }
            else
            {
                VIPDesc.text = "合作码授权阅读";
                DownloadState(true);
            }
        }
        else if (JObj["sale_by_package"].Value<int>() == 1)
        {
            // Package sale: a bought book still shows Buy to non-VIP users, along with the set
            // count and price, while VIP users get Download either way.
            if (JObj["book_buy"].Value<int>() == 0)//整套购买已购买
            {
                if (GlobalVars.UserDatas.IsVip)//vip
                {
                    VIPDesc.text = "已购买";
                    DownloadState(false);
                }
                else
                {
                    VIPDesc.text = "本册已够买\n全套" + JObj["book_package_count"].Value<string>()
                        + "本共" + JObj["book_package_price"].Value<string>()
                        + "鹿币\nVIP会员免费阅读";
                    DownloadState(true);
                }
            }
            else//整套购买未购买
            {
                if (GlobalVars.UserDatas.IsVip)//vip
                {
                    VIPDesc.text = "VIP会员免费阅读";
                    DownloadState(false);
                }
                else
                {
                    DownloadState(true);
                    Gold.gameObject.SetActive(true);
                    Gold.text = JObj["book_price"].Value<string>()+"鹿币";
                    VIPDesc.text = "全套" + JObj["book_package_count"].Value<string>()
                        + "本共" + JObj["book_package_price"].Value<string>()
                        + "鹿币\nVIP会员免费阅读";
                }
            }  
        }
        else if(JObj["book_price"].Value<int>() > 0)//可以购买
        {
            if (GlobalVars.UserDatas.IsVip)
            {
                if (JObj["vipfree"].Value<int>() == 0)
                {
                    if (JObj["book_buy"].Value<int>() == 0)
                    {
                        VIPDesc.text = "已购买";
                        DownloadState(false);
                    }
                    else
                    {
                        Gold.gameObject.SetActive(true);
                        Gold.text = JObj["book_price"].Value<string>() + "鹿币";
                        VIPDesc.text = "VIP会员免费阅读";
                        DownloadState(true);
                    }
                }
                else
                {
                    Gold.gameObject.SetActive(true);
                    Gold.text = JObj["book_price"].Value<string>() + "鹿币";
                    VIPDesc.gameObject.SetActive(false);
                    DownloadState(true);
                }
            }
            else
            {
                if (JObj["book_buy"].Value<int>() == 0)//已购买
                {
                    VIPDesc.text = "已购买";
                    DownloadState(false);
                }
                else
                {
                    Gold.gameObject.SetActive(true);
                    Gold.text = JObj["book_price"].Value<string>() + "鹿币";
                    VIPDesc.text = "VIP会员免费阅读";
                    DownloadState(true);
                }
            }
        }
        else
        {
            // No flag is set and the price is not positive, so the book is free and Download is
            // shown.
            VIPDesc.text = "免费阅读";
            DownloadState(false);
        }
    }

    private void OnClickDownload() {
        DownLoadBook();
    }

    private void OnClickBuy() {
        BuyDownload();
    }

    private void OnClickReturn() {
        // Clearing the stars here matters because UpdateStarState only turns stars on.
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.BookZIPDetailUI);
        InitStarState();
    }

    private void InitStarState() {
        for (int i = 0; i < StarObj.transform.childCount; i++)
        {
            StarObj.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on the first starNum children of StarObj; starNum must not exceed its child count, or
    /// GetChild throws.
    /// </summary>
    private void UpdateStarState(int starNum) {
        for (int i = 0; i < starNum; i++)
        {
            StarObj.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    private void LoadIcon(Sprite sprite)
    {
        Icon.sprite = sprite;
		Icon.rectTransform.sizeDelta = ZIPView.GetTexureSize();
		SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, InitWidth, InitHeigh);
        Icon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Exactly one of Buy and Download is shown; true means the user must buy first.
    /// </summary>
    private void DownloadState(bool isNeedBuy) {
        Buy.gameObject.SetActive(isNeedBuy);
        Download.gameObject.SetActive(!isNeedBuy);
    }

    /// <summary>
    /// Opens the download panel first, then starts the package fetch with the fields ShowUI cached.
    /// </summary>
    private void DownLoadBook() {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.DownLoadUI, false, false, false);
        PackageController.Instance.SelectBook(URL, BookId, BookName, BookVersion,false);
    }

    private void LoadMainScene() {
        MethodManager.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }

    private void BuyDownload()
    {
        // Hands the whole book record to the purchase model, with DownLoadBook as its callback.
        Singleton<BuyBookZIPModel>.Instance.BuyBookZIP(JObj, DownLoadBook, true);
    }
}
