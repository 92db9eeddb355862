using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Whether the user may download a book's edition (bought, VIP or free), else the buy panel; the book being read.
public class BuyBookZIPModel : Singleton<BuyBookZIPModel> {

    private const int DownLoadViewPanelId = (int)ModuleID.DownLoadUI;
    private const int ConfirmBuyPanelId = (int)ModuleID.ConfirmBuyUI;

    public BookListView bookListView;

    public BookType bookType;

    // The reading plan's book being read (its plan_info, before_info).
    public JObject CurPlanBookInfo;

    //what runs once the user may download the book asked for last
    private Action curAllowedCall;
    //what runs when the server agrees to the download (CheckBookCall)
    private Action checkBookCall;
    //the book the buy panel was opened for, until it may be downloaded
    private JObject curBuyBook;

    /// <summary>
    /// The entitlement gate before a book's download. Allowed (free, bought, VIP, activated): the download panel
    /// opens and onAllowed runs; else the buy panel (coins, activation code, membership) with onAllowed as its
    /// success. isChosen: the user chose this edition on a list (the item set GlobalVars.BookId and
    /// IsGroupPackage itself); false: the scanned book's only edition, whose id the buy and check requests need.
    /// </summary>
    public void BuyBookZIP(JObject book, Action onAllowed, bool isChosen) {
        // Kept for BoughtCall and PayDownloadCallBack. A later call replaces a book still waiting
        // on the buy panel.
        curAllowedCall = onAllowed;
        // Every gate call resets the type; ReadTreeMapItem hides play controls only for NOBUY.
        bookType = BookType.NormalBook;
        if (!isChosen) {
            GlobalVars.BookId = book.Value<string>("book_id");
            // A missing or 0 quality_union_id means not a group package.
            GlobalVars.IsGroupPackage = book["quality_union_id"] != null && book["quality_union_id"].Value<int>() != 0;
        }
        if (MayDownload(book)) {
            Singleton<PanelManager>.Instance.OpenPanel(DownLoadViewPanelId, false, false, false);
            if (onAllowed != null) {
                onAllowed();
            }
            return;
        }
        // Kept so PayDownloadCallBack can re-check this book after a payment.
        curBuyBook = book;
        Singleton<PanelManager>.Instance.OpenPanel(ConfirmBuyPanelId, true, false, false);
        ConfirmBuyView view = ResManager.GetInstance().GetCompentForID<ConfirmBuyView>(ConfirmBuyPanelId);
        // The price goes through Flag, so a missing book_price passes 0.
        view.SetCallBack(BoughtCall, Flag(book, "book_price"), Flag(book, "only_active_code") == 1);
    }

    //bought or activated through the buy panel: the book is the user's now
    private void BoughtCall() {
        curBuyBook = null;
        Singleton<PanelManager>.Instance.OpenPanel(DownLoadViewPanelId, false, false, false);
        if (curAllowedCall != null) {
            curAllowedCall();
        }
    }

    /// <summary>
    /// The book's access rule (the fields BookZIPDetailView shows; 0 in book_buy, book_active, book_channel,
    /// vipfree means yes): a VIP-only book needs VIP; an activation-code or partner book its activation; a book
    /// sold by the set or priced is bought, or VIP reads it free; anything else is free.
    /// </summary>
    private bool MayDownload(JObject book) {
        // The first flag set decides, in this order. For example, a priced book that is also
        // VIP-only is decided by VIP alone.
        bool isVip = GlobalVars.UserDatas != null && GlobalVars.UserDatas.IsVip;
        if (Flag(book, "only_vip") == 1) {
            return isVip;
        }
        if (Flag(book, "only_active_code") == 1) {
            return Flag(book, "book_active") == 0;
        }
        if (Flag(book, "only_channel") == 1) {
            return Flag(book, "book_channel") == 0;
        }
        if (Flag(book, "sale_by_package") == 1) {
            return Flag(book, "book_buy") == 0 || isVip;
        }
        if (Flag(book, "book_price") > 0) {
            // Example: price 10, book_buy 1, VIP user, vipfree 1 gives false, so the buy panel
            // opens.
            return Flag(book, "book_buy") == 0 || (isVip && Flag(book, "vipfree") == 0);
        }
        return true;
    }

    //a number field of the book; a missing one counts as 1 where 0 means yes (not bought), else 0
    private static int Flag(JObject book, string name) {
        JToken token = book[name];
        if (token == null || token.Type == JTokenType.Null) {
            // Missing fields default to "no": a book without book_buy counts as not bought, and
            // one without only_vip as not VIP-only.
            return name == "book_buy" || name == "book_active" || name == "book_channel" || name == "vipfree" ? 1 : 0;
        }
        return token.Value<int>();
    }

    /// <summary>
    /// Whether a download may start without asking: on Wi-Fi, or the parents allowed mobile data
    /// (the family setting "wifi-mobile").
    /// </summary>
    public bool NetworkCheckState() {
        // Unity reports Wi-Fi and cable as ReachableViaLocalAreaNetwork.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
            return true;
        }
        return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
            && GlobalVars.UserDatas != null && GlobalVars.UserDatas.NetworkState == "wifi-mobile";
    }

    /// <summary>
    /// The prompt (32) before a download over mobile data: Download runs onConfirm, Cancel or the background closes.
    /// </summary>
    public void OpenDownloadPrompt(Action onConfirm) {
        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.TwoBtnType, "流量提醒",
            "当前使用的是移动网络，下载绘本会消耗流量，是否继续下载？", "取消", null, "继续下载", onConfirm);
    }

    public void SetCheckBookCallBack(Action callback) {
        checkBookCall = callback;
    }

    /// <summary>
    /// The CHECKDOWNLOADBOOK_URL reply: the SetCheckBookCallBack callback when it agrees (errorcode 0);
    /// else ToJObject shows its msg and nothing is downloaded.
    /// </summary>
    public void CheckBookCall(string reply) {
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(reply);
        if (json == null) {
            return;
        }
        // Cleared before running, so one agreeing reply runs the callback once and a second reply
        // finds nothing.
        Action callback = checkBookCall;
        checkBookCall = null;
        if (callback != null) {
            callback();
        }
    }

    // Return from the family settings opened from a book's download (FamilySetModel.OpenNetworkSet, IsMainEnter
    // false): the book's screen is under it again; the home's family button counts as the entry from now on.
    public void FamilySetCallback() {
        Singleton<FamilySetModel>.Instance.IsMainEnter = true;
    }

    // On leaving VIP or balance: the shelf of the book being bought shows the new balance and access.
    public void UpdatePayData() {
        if (bookListView != null) {
            bookListView.PayUpdateData();
        }
    }

    // Back from paying for a book's download: the book waiting on the buy panel downloads if the user may now
    // (became VIP); else it stays waiting.
    public void PayDownloadCallBack() {
        if (curBuyBook != null && MayDownload(curBuyBook)) {
            Singleton<PanelManager>.Instance.ClosePanel(ConfirmBuyPanelId);
            BoughtCall();
        }
    }
}
