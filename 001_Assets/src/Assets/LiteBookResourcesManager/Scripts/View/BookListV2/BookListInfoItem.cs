/*
 * Renders one book entry of the book list from its JSON info and starts the buy-and-download flow
 * when tapped. SetInfo stores the entry and the owning BookListView, runs the one-time Init
 * lookup, then UpdateData sets the price, membership, purchase, activation-code, partner-channel
 * and lock badges from the entry's flags. A tap either opens a series through the view, or stores
 * the zip hash, icon and book id in shared state and hands the entry to BuyBookZIPModel with
 * DownloadBookZip as its callback. That callback checks network and cache state, possibly through
 * a prompt, before DownLoad asks the view's PackageController to fetch the zip.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using com.VoidXR.Download;
using com.VoidXR.util;

public class BookListInfoItem : UILoopGridItem
{
    private PackageController packageController;
    private bool IsInit = false;
    private Button ListBtn;
    private Text BookName;
    private Text BookFrom;
    private Image FrameIcon;
    private Image BookIcon;
    private GameObject Member;
    private Text MemberText;
    private GameObject Gold;
    private Text GlodNum;
    private Text GoldNumNo;
    private Text Size;
    private Text DownloadNum;
    private GameObject Star;
    private Text BookNum;
    private GameObject DownloadBG;
    private Image TypeIcon;
    private GameObject FreeObj;
    private Text Date;

    private GameObject BuyedObj;
    private GameObject ActivedObj;
    private Text ActiveText;
    private GameObject ChannelObj;
    private Text ChannelText;

    private JObject Info;
    private BookListView View;
    private string BookId;
    private string BookVersion;
    private string URL;
    private string Name;
    private int Price;
    private bool IsBuyed = false;
    private bool IsActived = false;
    private bool IsChannel = false;
    private Sprite AudioIcon;
    private Sprite VideoIcon;
    private Sprite GameIcon;
    private string BookType;
    private int OnlyVIP;

    private int GroupId;

    private int LockState;
    private GameObject LockObj;
    /// <summary>
    /// Looks up the child objects by fixed names and loads the three type icons from Resources
    /// once. Later SetInfo calls reuse them, so the prefab's child names must match these strings.
    /// </summary>
    private void Init()
    {
        if (!IsInit)
        {
            ListBtn = GetComponent<Button>();
            ListBtn.onClick.AddListener(OnClickListBtn);

            SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(ListBtn.gameObject, OnClickListBtn);

            BookName = transform.Find("BookName").GetComponent<Text>();
            BookFrom = transform.Find("From").GetComponent<Text>();
            FrameIcon = transform.Find("BG").GetComponent<Image>();
            BookIcon = FrameIcon.transform.Find("Icon").GetComponent<Image>();
            Member = transform.Find("Member").gameObject;
            MemberText = Member.transform.Find("num").GetComponent<Text>();
            Gold = transform.Find("Gold").gameObject;
            GlodNum = Gold.transform.Find("num").GetComponent<Text>();
            GoldNumNo = Gold.transform.Find("numNo").GetComponent<Text>();
            Size = transform.Find("Size").GetComponent<Text>();
            DownloadNum = transform.Find("DownloadNum").GetComponent<Text>();
            Star = transform.Find("Star").gameObject;
            BookNum = transform.Find("BookNum").GetComponent<Text>();
            DownloadBG = transform.Find("DownloadBG").gameObject;
            TypeIcon = transform.Find("TypeIcon").GetComponent<Image>();
            FreeObj = transform.Find("Free").gameObject;
            Date = transform.Find("Date").GetComponent<Text>();

            BuyedObj = transform.Find("Buyed").gameObject;
            ActivedObj = transform.Find("Actived").gameObject;
            ActiveText = ActivedObj.GetComponent<Text>();
            ChannelObj = transform.Find("Channel").gameObject;
            ChannelText = ChannelObj.GetComponent<Text>();

            LockObj = transform.FindChild("lock").gameObject;

            AudioIcon = (Sprite)Resources.Load("UIImage/BookList/audio", typeof(Sprite));
            VideoIcon = (Sprite)Resources.Load("UIImage/BookList/video", typeof(Sprite));
            GameIcon = (Sprite)Resources.Load("UIImage/BookList/game", typeof(Sprite));

            IsInit = true;
        }
    }

    /// <summary>
    /// Init must run before UpdateData, which writes to the widgets Init finds.
    /// </summary>
    public void SetInfo(JObject info, BookListView view)
    {
        Init();
        this.Info = info;
        this.View = view;
        UpdateData();
    }

    private void UpdateData()
    {
        // The lock badge is hidden first so a reused cell does not show it before the lock fields
        // are read at the end.
        LockObj.SetActive(false);
        BookId = Info["book_id"].Value<string>();
        BookVersion = Info["book_version"].Value<string>();
        URL = Info["book_zip"].Value<string>();
        Name = Info["book_name"].Value<string>();

        // A short name of "@" means none is set, and the label falls back to book_name.
        if (Info["book_short_name"].Value<string>() != "@")
        {
            BookName.text = Info["book_short_name"].Value<string>();
        }
        else
        {
            char[] nameChars = Info["book_name"].Value<string>().ToCharArray();
            for(int i = 0;i < nameChars.Length;i++)
            {
                if (BookName.preferredWidth < 500)
                {
                    BookName.text += nameChars[i];
                }
                else
                {
                    BookName.text += "...";
                    break;
                }
            }
            BookName.text = Info["book_name"].Value<string>();
        }

        Date.text = Singleton<UserDataManage>.Instance.GetDateTime(Info["book_make_time"].Value<string>()).ToString("yyyy-MM-dd");
        BookFrom.text = "提供者：" + Info["book_from"].Value<string>();
        Size.text = Info["book_size"].Value<string>() + "MB";
        DownloadNum.text = Info["book_download_num"].Value<string>() + "次";
        BookNum.gameObject.SetActive(false);

        LoadIcon(Info["book_thumb"].Value<string>());

        Price = Info["book_price"].Value<int>();
        this.BookType = Info["book_feature"].Value<string>();

        OnlyVIP = Info["only_vip"].Value<int>();

        // These three flags are inverted in the data: 0 means bought, activated or
        // channel-granted, and any other value means not.
        if (Info["book_buy"].Value<int>() == 0)
            IsBuyed = true;
        else
            IsBuyed = false;
        if (Info["book_active"].Value<int>() == 0)
            IsActived = true;
        else
            IsActived = false;
        if (Info["book_channel"].Value<int>() == 0)
            IsChannel = true;
        else
            IsChannel = false;

        GlodNum.text = Price.ToString();
        GoldNumNo.text = Price.ToString();

        // VIP-only books show the members-only badge, with larger text for VIP users, and hide the
        // free and gold badges.
        if (OnlyVIP == 1)
        {
            if (GlobalVars.UserDatas.IsVip)
            {
                MemberText.fontSize = 30;
            }
            else
            {
                MemberText.fontSize = 20;
            }
            Member.SetActive(true);
            MemberText.text = "会员独享";
            FreeObj.SetActive(false);
            Gold.SetActive(false);
        }
        else
        {
            Member.SetActive(false);
            MemberText.text = "会员免费";
            // For a paid book with vipfree 0, both the member and gold badges show, using GlodNum
            // for non-VIP users and GoldNumNo for VIP users. With vipfree 1 only the gold price
            // shows. Other vipfree values leave Gold as it was.
            if (Price > 0)
            {
                FreeObj.SetActive(false);
                if (Info["vipfree"].Value<int>() == 0)
                {
                    if (GlobalVars.UserDatas.IsVip)
                    {
                        MemberText.fontSize = 30;
                        GlodNum.gameObject.SetActive(false);
                        GoldNumNo.gameObject.SetActive(true);
                    }
                    else
                    {
                        MemberText.fontSize = 20;
                        GlodNum.gameObject.SetActive(true);
                        GoldNumNo.gameObject.SetActive(false);
                    }
                    Member.SetActive(true);
                    Gold.SetActive(true);
                }
                else if (Info["vipfree"].Value<int>() == 1)
                {
                    Member.SetActive(false);
                    Gold.SetActive(true);
                    GlodNum.gameObject.SetActive(true);
                    GoldNumNo.gameObject.SetActive(false);
                }
            }
            else
            {
                // The free badge appears only for books priced 0 or less that are not restricted
                // to activation codes or a partner channel.
                if (Info["only_active_code"].Value<int>() == 0 && Info["only_channel"].Value<int>() == 0)
                    FreeObj.SetActive(true);
                Member.SetActive(false);
                Gold.SetActive(false);
            }
        }

        // A series entry shows its book count instead of price badges; for example, three entries
        // give 共3本. The star row is set only for single books.
        if (Info["book_series"] != null && Info["book_series"].Value<JArray>().Count > 0)
        {
            BookNum.text = "共" + Info["book_series"].Value<JArray>().Count.ToString() + "本";
            BookNum.gameObject.SetActive(true);
            Member.SetActive(false);
            Gold.SetActive(false);
            FreeObj.SetActive(false);
        }
        else
        {
            ShowStar(Info["book_star"].Value<int>());
        }

        Debug.Log(BookId + "===" + BookVersion);
        // DownloadBG shows whenever CacheManager.isNewBookPackage returns true for this id and
        // version.
        if (CacheManager.isNewBookPackage(BookId, BookVersion))
            DownloadBG.SetActive(true);
        else
            DownloadBG.SetActive(false);

        // The type icon is audio, video, or game for the three quality-read constants. Any other
        // book_feature hides it.
        if (this.BookType == GlobalVars.AUDIOREAD)
        {
            TypeIcon.gameObject.SetActive(true);
            TypeIcon.sprite = AudioIcon;
        }
        else if (this.BookType == GlobalVars.VIDEOREAD)
        {
            TypeIcon.gameObject.SetActive(true);
            TypeIcon.sprite = VideoIcon;
        }
        else if (this.BookType == GlobalVars.QUALITYREAD || this.BookType == GlobalVars.NEWQUALITYREAD || this.BookType == GlobalVars.NEWQUALITYREAD3)
        {
            TypeIcon.gameObject.SetActive(true);
            TypeIcon.sprite = GameIcon;
        }
        else
        {
            TypeIcon.gameObject.SetActive(false);
        }

        // The bought badge, which also hides gold, is considered only for books with no
        // activation-code or channel restriction.
        if (Info["only_active_code"].Value<int>() == 0 && Info["only_channel"].Value<int>() == 0)
        {
            if(IsBuyed)
            {
                Gold.SetActive(false);
                BuyedObj.SetActive(true);
            }
            else
                BuyedObj.SetActive(false);
        }
        Debug.Log("===========" + Info["only_active_code"].Value<int>());

        // Activation-code books always show ActivedObj, labelled 已激活 when activated and 激活码
        // otherwise, and gold is hidden once activated. The channel block below follows the same
        // pattern.
        if (Info["only_active_code"].Value<int>() == 1)
        {
            if(IsActived)
            {
                Gold.SetActive(false);
                ActivedObj.SetActive(true);
                ActiveText.text = "已激活";
            }
            else
            {
                ActivedObj.SetActive(true);
                ActiveText.text = "激活码";
            }
        }
        else
        {
            ActivedObj.SetActive(false);
        }
        if(Info["only_channel"].Value<int>() == 1)
        {
            if(IsChannel)
            {
                Gold.SetActive(false);
                ChannelObj.SetActive(true);
                ChannelText.text = "已激活";
            }
            else
            {
                ChannelObj.SetActive(true);
                ChannelText.text = "合作方定制";
            }
        }
        else
        {
            ChannelObj.SetActive(false);
        }
        Debug.LogError(Info["quality_union_id"]);
        // GroupId stays 0 when quality_union_id is absent. A non-zero value sets
        // GlobalVars.IsGroupPackage when the book is tapped.
        GroupId = 0;
        if (Info["quality_union_id"] != null)
        {
            GroupId = Info["quality_union_id"].Value<int>();
        }

        if(Info["quality_union_lock"] != null)
        {
            LockState = Info["quality_union_lock"].Value<int>();
        }
        // A lock state of 1 shows the lock badge and makes OnClickListBtn ignore taps.
        if(LockState == 1)
        {
            LockObj.SetActive(true);
        }
        else
        {
            LockObj.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every child of Star, then shows the child at index starNum, or child 0 for zero or
    /// negative values; for example, 3 shows child 3. starNum must be below Star's child count.
    /// </summary>
    private void ShowStar(int starNum)
    {
        int childNum = Star.transform.childCount;

        for (int i = 0; i < childNum; i++)
        {
            Star.transform.GetChild(i).gameObject.SetActive(false);
        }
        if (starNum > 0)
        {
            Star.transform.GetChild(starNum).gameObject.SetActive(true);
        }
        else
        {
            Star.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    private void OnClickListBtn()
    {
        if(LockState == 1)
        {
            return;
        }
        // The view's audio is closed before either branch runs.
        View.CloseAudio();

        if (Info["book_series"] != null && Info["book_series"].Value<JArray>().Count > 0)
        {
            View.MovePageLeft(Info);
        }
        else
        {
            // The hash and icon go into DownloadModel and the id into GlobalVars before BuyBookZIP
            // is called with DownloadBookZip as its callback.
            Singleton<DownloadModel>.Instance.CurMd5 = Info["book_zip_hash"].Value<string>();
            Singleton<DownloadModel>.Instance.CurDownloadIcon = this.BookIcon.sprite;

            GlobalVars.BookId = BookId;

            Singleton<BuyBookZIPModel>.Instance.BuyBookZIP(Info, DownloadBookZip, true);

            if (GroupId != 0)
            {
                GlobalVars.IsGroupPackage = true;
            }
            else
            {
                GlobalVars.IsGroupPackage = false;
            }
        }


    }

    private void LoadIcon(string url)
    {
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(url, BookIcon, FrameIcon, WWWCallBack);
    }

    private void WWWCallBack(WWW www)
    {
        Texture2D mTexture = www.texture;
        BookIcon.rectTransform.sizeDelta = new Vector2(mTexture.width, mTexture.height);
        Sprite mSprite = Sprite.Create(mTexture, new Rect(0, 0, mTexture.width, mTexture.height), new Vector2(0.5f, 0.5f));
        BookIcon.sprite = mSprite;
        // Besides the cell's own image, the loaded sprite also becomes DownloadModel's current
        // download icon.
        Singleton<DownloadModel>.Instance.CurDownloadIcon = mSprite;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BookIcon,FrameIcon.rectTransform.sizeDelta.x,FrameIcon.rectTransform.sizeDelta.y);
        BookIcon.gameObject.SetActive(true);
    }

    private void DownloadBookZip()
    {
        // Goes straight to the server check when NetworkCheckState is true or no new package is
        // reported. Otherwise it opens a download prompt with NetPromptDownload as its callback.
        if (Singleton<BuyBookZIPModel>.Instance.NetworkCheckState() || !CacheManager.isNewBookPackage(BookId, BookVersion))
        {
            Singleton<BuyBookZIPModel>.Instance.SetCheckBookCallBack(DownLoad);
            SingletonMonoBehaviour<NetManager>.Instance.GetCheckDownLoadBookToServer(Singleton<BuyBookZIPModel>.Instance.CheckBookCall);
            
        }
        else
        {
            Debug.Log("打开网络提示界面");
            Singleton<BuyBookZIPModel>.Instance.OpenDownloadPrompt(NetPromptDownload);
        }
    }

    /// <summary>
    /// Repeats the first branch of DownloadBookZip: DownLoad is registered as the check callback
    /// before the server check starts.
    /// </summary>
    private void NetPromptDownload()
    {
        Singleton<BuyBookZIPModel>.Instance.SetCheckBookCallBack(DownLoad);
        SingletonMonoBehaviour<NetManager>.Instance.GetCheckDownLoadBookToServer(Singleton<BuyBookZIPModel>.Instance.CheckBookCall);
    }

    private void DownLoad()
    {
        // Uses the URL, id, name and version cached by UpdateData, so it acts on the entry last
        // set on this cell.
        View.packageController.SelectBook(URL, BookId, Name, BookVersion, false);
    }
}
