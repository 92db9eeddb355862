/*
 * Shows the book packages held in GlobalVars.bookList as a fixed pool of tiles inside a scroll
 * view. Awake caches the UI parts, the number of preset tiles and the content's starting height,
 * and plays an intro clip. Each time the object is enabled, ShowUpdate sets the title and
 * background cover from the first entry, hides all tiles, shrinks the content to fit and fills one
 * BookZIPItem per entry. The cover arrives later through WWWCallBack, which also stores it and its
 * size in the download model that the tiles read on click.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BookZIPView : MonoBehaviour
{
    private Image BGIcon;
    private ScrollRect ScrollViewObj;
    private GridLayoutGroup ContentGrid;
    private RectTransform ContentRect;
    private Text Title;
    private Button Return;
    private int ItemCount;
    private float InitContentHeight;
    private float ItemHeigh;
    private float CurTexureWidth;
    private float CurTextureHeight;


    #region MonoBehaviour

    void Awake()
    {
        BGIcon = transform.FindChild("BGIcon").GetComponent<Image>();
        ScrollViewObj = transform.FindChild("Scroll View").GetComponent<ScrollRect>();
        ContentGrid = ScrollViewObj.transform.FindChild("Viewport/Content").GetComponent<GridLayoutGroup>();
        ContentRect = ContentGrid.GetComponent<RectTransform>();
        Title = transform.FindChild("TitleBG/Title").GetComponent<Text>();
        Return = transform.FindChild("Return").GetComponent<Button>();
        // The pool size is the number of children present in the content at start; no tiles are
        // created beyond it.
        ItemCount = ContentGrid.transform.childCount;
        Return.onClick.AddListener(OnClickReturn);
        // Starting height and cell height are captured once, so SetContentRect always shrinks from
        // the original size rather than from an already reduced one.
        InitContentHeight = ContentRect.sizeDelta.y;
        ItemHeigh = ContentGrid.cellSize.y;
        SingletonMonoBehaviour<CanvasSizeManager>.Instance.Init();
        // The group clip plays once: the flag is cleared after use, so the next Awake returns to
        // the default clip.
        if (!GlobalVars.IsPlayListSockAudio)
        {          
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/selectbookreadcn", "Audio/NewFunction/selectbookreaden", null);
        }
        else
        {
            
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/groupsockcn", "Audio/NewFunction/groupsocken", null);
            GlobalVars.IsPlayListSockAudio = false;
        }
    }

    void OnEnable()
    {
        ShowUpdate(GlobalVars.bookList);
        
    }
    #endregion

    #region private void

    void InitContentItem()
    {
        for (int i = 0; i < ItemCount; i++)
        {
            ContentGrid.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    void SetContentRect(int count)
    {
        // Every two empty slots remove one cell height, and an odd leftover slot is dropped. With
        // 10 tiles and 5 entries, 5 empty slots give 2 rows, so the height drops by two cell
        // heights. Zero or negative empty slots restore the starting height.
        int emptySlots = ItemCount - count;
        if (emptySlots > 0)
        {
            int emptyRows = 0;
            if (emptySlots % 2 == 0)
            {
                emptyRows = emptySlots / 2;
            }
            else
            {
                emptyRows = (emptySlots - 1) / 2;
            }
            Debug.Log(InitContentHeight+"=="+ItemHeigh+"=="+emptyRows);
            ContentRect.sizeDelta = new Vector2(ContentRect.sizeDelta.x, InitContentHeight - ItemHeigh * emptyRows);
        }
        else
        {
            ContentRect.sizeDelta = new Vector2(ContentRect.sizeDelta.x, InitContentHeight);
        }
    }

    void ShowUpdate(JArray info)
    {     
        // Expects at least one entry, since title and cover come from the first; the title keeps
        // its previous text when book_bunch_name is absent.
        if (info[0].Value<JObject>()["book_bunch_name"] != null)
            {
                Title.text = info[0].Value<JObject>()["book_bunch_name"].Value<string>();
            }
        LoadIcon(info[0].Value<JObject>()["book_thumb"].Value<string>());
        InitContentItem();
        SetContentRect(info.Count);
        // With more entries than tiles nothing is filled and only an error is logged, so every
        // tile stays hidden after InitContentItem.
        if (info.Count <= ItemCount)
        {
            for (int i = 0; i < info.Count; i++)
            {
                Transform child = ContentGrid.transform.GetChild(i);
                BookZIPItem item = child.GetComponent<BookZIPItem>();
                // A tile without a BookZIPItem gets one added, and later refreshes reuse that
                // component.
                if (item == null)
                {
                    item = child.gameObject.AddComponent<BookZIPItem>();
                }
                item.SetInfo(info[i].Value<JObject>(), this);
                child.gameObject.SetActive(true);
            }
        }
        else
        {
            Debug.LogError("超出预设值范围");
        }

    }

    void OnClickReturn()
    {
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE,true, false);
    }

    void LoadIcon(string url)
    {
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(url, BGIcon, null, WWWCallBack);
    }

    /// <summary>
    /// Resizes the cover to the texture's pixel size and builds a full-texture sprite with a
    /// centered pivot; the sprite and its size are stored in DownloadModel.
    /// </summary>
    void WWWCallBack(WWW www)
    {
        Texture2D tex = www.texture;
        BGIcon.rectTransform.sizeDelta = new Vector2(tex.width, tex.height);
        Sprite icon = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        BGIcon.sprite = icon; 
        Singleton<DownloadModel>.Instance.CurDownloadIcon = icon;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BGIcon, 0f, 0f);
        BGIcon.gameObject.SetActive(true);
        CurTexureWidth = tex.width;
        CurTextureHeight = tex.height;
        Singleton<DownloadModel>.Instance.CurDownloadIcon = icon;
        Singleton<DownloadModel>.Instance.TextureSize = new Vector2(CurTexureWidth,CurTextureHeight);
    }

    #endregion

    #region public void

    /// <summary>
    /// Before the first cover download finishes, this returns whatever sprite BGIcon already has.
    /// </summary>
    public Sprite GetIconSprite()
    {
        return BGIcon.sprite;
    }

    /// <summary>
    /// Returns zero until the first cover download has finished.
    /// </summary>
    public Vector2 GetTexureSize()
    {
        return new Vector2(CurTexureWidth, CurTextureHeight);
    }
    #endregion
}
