/*
 * Fills one recycled grid cell of the category list from the JSON entry at its index in
 * GlobalVars.bookList, showing the category name and a cover fetched through LoadIconManager. Init
 * looks up the child widgets once per cell, so UpdateItem can run again each time the grid reuses
 * the object. A tap posts the category id to GlobalVars.GETBOOK_URL. On a valid reply, the
 * returned info array replaces GlobalVars.bookList and the category panel is swapped for the book
 * list panel.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.UI;

public class BookClassifiyItemInfo : UILoopGridItem
{
    private string BookId = string.Empty;
    private string BookIconUrl = string.Empty;
    private string BookName = string.Empty;

    private bool IsInit = false;
    private Button ListBtn;
    private Text BookNameText;
    private Image FrameIcon;
    private Image BookIcon;

    private int Index;

    /// <summary>
    /// Runs its body only on the first call. The IsInit guard keeps the click handler from being
    /// added again each time the cell is refilled.
    /// </summary>
    private void Init()
    {
        if (!IsInit)
        {
            ListBtn = GetComponent<Button>();
            ListBtn.onClick.AddListener(OnClickListBtn);
            SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(ListBtn.gameObject, OnClickListBtn);

            BookNameText = transform.Find("Text").GetComponent<Text>();
            FrameIcon = transform.Find("BG").GetComponent<Image>();
            BookIcon = transform.Find("Icon").GetComponent<Image>();

            IsInit = true;
        }
    }

    public override void UpdateItem(int _index, GameObject _item)
    {
        Init();
        Index = _index;

        // The entry at _index is cast to a JSON object. Its category_id, category_name and
        // category_thumb keys are read without any presence check.
        JObject bookJson = (JObject)GlobalVars.bookList[_index];

        BookId = bookJson["category_id"].Value<string>();
        BookName = bookJson["category_name"].Value<string>();
        BookIconUrl = bookJson["category_thumb"].Value<string>();

        BookNameText.text = BookName;

        LoadIcon();
    }

    private void OnClickListBtn()
    {
        BookInfo();
    }

    private void LoadIcon()
    {
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(BookIconUrl, BookIcon, FrameIcon, WWWCallBack);
    }

    private void WWWCallBack(WWW www)
    {
        Texture2D mTexture = www.texture;
        // The icon is sized to the texture's pixel size before the frame's width and height are
        // passed to ImageEffectManager along with it.
        BookIcon.rectTransform.sizeDelta = new Vector2(mTexture.width, mTexture.height);
        Sprite mSprite = Sprite.Create(mTexture, new Rect(0, 0, mTexture.width, mTexture.height), new Vector2(0.5f, 0.5f));
        BookIcon.sprite = mSprite;

        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BookIcon, FrameIcon.rectTransform.sizeDelta.x, FrameIcon.rectTransform.sizeDelta.y);
        BookIcon.gameObject.SetActive(true);
    }

    private void BookInfo()
    {
        // When GetNetworkState returns false, the tap does nothing.
        if (SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            string feature = "voidar";
            // The recognition value sent is voidar when GlobalVars.IsShowBookList is set and voice
            // otherwise.
            if(GlobalVars.IsShowBookList)
            {
                feature = "voidar";
            }
            else
            {
                feature = "voice";
            }
            SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.GETBOOK_URL,new NameValueCollection() 
            {
                 {"category_id", BookId},
                 {"recognition", feature},
                 { "camera", GlobalVars.CameraDevice_Idx.ToString()},
                 { "app_assetbundle", "android"}
            }
            ,
            (response) =>
            {
                // A transport error is only logged, so the panels stay as they are.
                if (!string.IsNullOrEmpty(response.ErrorText))
                {
                    DebugLogManager.DebugErrorInfo(response.ErrorText);
                    return;
                }
                string result = response.getData<string>();
                DebugLogManager.DebugInfo("Result =" + result);
                OnBookInfoResponse(result, GlobalVars.BookId);
            }
            , true);
        }
    }

    private void OnBookInfoResponse(string jsonStr, string bookId)
    {
        JObject bookJson = JsonConvert.DeserializeObject<JObject>(jsonStr);

        // A non-zero errorcode means the server refused the request, and its msg text is shown to
        // the user.
        if (bookJson["errorcode"].Value<int>() != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(bookJson["msg"].Value<string>());
            return;
        }
        
        JArray dataArray = bookJson["info"].Value<JArray>();

        // An info array that is missing or empty counts as an error, so an empty list never
        // replaces GlobalVars.bookList.
        if (dataArray == null || dataArray.Count == 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("no data");
            return;
        }

        // This is the same shared list that UpdateItem indexes. It is overwritten only after the
        // reply passes both checks, just before the category panel closes.
        GlobalVars.bookList = dataArray;
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.BookClassifyUI);
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.BookListUI, false, false, false);

        BookListView view = ResManager.GetInstance().GetCompentForID<BookListView>((int)ModuleID.BookListUI);
    }
}
