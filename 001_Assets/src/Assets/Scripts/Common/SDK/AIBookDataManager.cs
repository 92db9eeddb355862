using Newtonsoft.Json.Linq;
using UnityEngine;

// Downloads the edition of the book the AI (voice) asked for: installed, the app goes back to the scanner.
public class AIBookDataManager : SingletonMonoBehaviour<AIBookDataManager> {

    private JObject book;

    /// <summary>
    /// The bookList edition that is GlobalVars.BookId (else the first) goes through the entitlement gate,
    /// then PackageController installs it with isAILoad.
    /// </summary>
    public void AIDownLoadZIP() {
        book = null;
        foreach (JToken edition in GlobalVars.bookList) {
            if (edition.Value<string>("book_id") == GlobalVars.BookId) {
                book = (JObject)edition;
                break;
            }
        }
        if (book == null) {
            book = (JObject)GlobalVars.bookList[0];
        }
        Singleton<DownloadModel>.Instance.CurDownloadURL = book.Value<string>("book_thumb");
        Singleton<DownloadModel>.Instance.CurMd5 = book.Value<string>("book_zip_hash");
        Singleton<BuyBookZIPModel>.Instance.BuyBookZIP(book, DownLoad, false);
    }

    private void DownLoad() {
        PackageController.Instance.SelectBook(book.Value<string>("book_zip"), book.Value<string>("book_id"),
            book.Value<string>("book_name"), book.Value<string>("book_version"), true);
    }
}
