using System;
using Newtonsoft.Json.Linq;

// Whether the user may download a book's edition (bought, VIP or free), else the buy panel; the book being read.
public class BuyBookZIPModel : Singleton<BuyBookZIPModel> {

    public BookListView bookListView;

    public BookType bookType;

    // The reading plan's book being read (its plan_info, before_info).
    public JObject CurPlanBookInfo;

    // Allowed: the download panel and onAllowed; else the buy panel.
    public void BuyBookZIP(JObject book, Action onAllowed, bool flag) {
        throw new NotImplementedException("see issue 7");
    }

    // On Wi-Fi.
    public bool NetworkCheckState() {
        throw new NotImplementedException("see issue 7");
    }

    public void OpenDownloadPrompt(Action onConfirm) {
        throw new NotImplementedException("see issue 7");
    }

    public void SetCheckBookCallBack(Action callback) {
        throw new NotImplementedException("see issue 7");
    }

    // The CHECKDOWNLOADBOOK_URL reply: the SetCheckBookCallBack callback if it agrees, else its message.
    public void CheckBookCall(string reply) {
        throw new NotImplementedException("see issue 7");
    }

    // Return from the family settings opened from a book's download.
    public void FamilySetCallback() {
        throw new NotImplementedException("see issue 15");
    }

    // On leaving VIP or balance: the book being bought sees the new VIP/balance.
    public void UpdatePayData() {
        throw new NotImplementedException("see issue 16");
    }

    public void PayDownloadCallBack() {
        throw new NotImplementedException("see issue 16");
    }
}
