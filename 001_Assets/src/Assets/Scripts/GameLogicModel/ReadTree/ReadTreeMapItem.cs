/*
 * Drives one book node on the reading-tree map. SetInfo takes the node's JSON, resets the star and
 * play widgets, starts loading the cover, and then picks a display from is_finish and from whether
 * this book matches ReadTreeMapModel.CurPlayBookId. Clicking an unfinished book when bookType is
 * not NOBUY stores this item in ReadTreeModel.MapItemView and this book in CurPlayBookId, then
 * starts an audition with PlayEnd as its end callback. While that plays, Update fills the progress
 * image from ReadTreeModel's PlayAudioNum, ProcessStartTime and MultipleIndex. When a finished
 * book's reading has just ended, its stars animate one by one through MapLevelStarItem and
 * ShowStarEffect, and the chain ends with View.StarEffectEnd.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ReadTreeMapItem : MonoBehaviour {

    private Image BookFrame;
    private Image BookIcon;
    private Button BookBtn;
    private GameObject Star;

    private GameObject ReadState;
    private GameObject Play;
    private GameObject PlayBG;
    private Button Playing;
    private Image PlayProcess;
    private bool IsInit;
    private ReadTreeMapView View;
    private JObject Info;
    private int curState;
    private string bookId;
    public int StarCount;
    /// <summary>
    /// Finds the child widgets once and wires both click listeners; the IsInit guard stops repeated
    /// SetInfo calls from adding the listeners twice.
    /// </summary>
    private void Init()
    {
        if (!IsInit)
        {
            BookFrame = transform.GetComponent<Image>();
            BookBtn = transform.GetComponent<Button>();
            BookIcon = transform.Find("Icon").GetComponent<Image>();
            Star = transform.Find("Star").gameObject;

            ReadState = transform.Find("ReadState").gameObject;
            Play = transform.Find("Play").gameObject;
            PlayBG = transform.Find("PlayBG").gameObject;
            Playing = transform.Find("Playing").GetComponent<Button>();
            PlayProcess = transform.Find("Process").GetComponent<Image>();

            BookBtn.onClick.AddListener(OnClickBook);
            Playing.onClick.AddListener(OnClickPlaying);
            IsInit = true;
        }
    }

    public void SetInfo(JObject info, ReadTreeMapView view)
    {
        Init();
        // Runs before the new info is applied, so a reused item drops the previous book's read,
        // play and star widgets.
        InitState();
        Info = info;
        View = view;
        LoadIcon(info["book_cover_big"].Value<string>());

        // is_finish 0 shows the read and play widgets only when bookType is not NOBUY, 1 means
        // finished, and any other value shows ReadState and Play whatever the purchase type.
        curState = info["is_finish"].Value<int>();
        bookId = info["book_id"].Value<string>();
        if (curState == 0)
        {
            if (Singleton<BuyBookZIPModel>.Instance.bookType != BookType.NOBUY)
            {
                ReadState.SetActive(true);
                PlayBG.SetActive(true);
                Play.gameObject.SetActive(true);
            }
        }
        else if (curState == 1)
        {
            curState = 1;
            ReadState.SetActive(false);
            PlayBG.SetActive(false);
            Play.gameObject.SetActive(false);
            //是绘本出口&&在该绘本阅读结束进入星图页面&&未初始化星星
            if (GlobalVars.BookId == bookId && view.EnterMapMark == 1 && !Singleton<ReadTreeMapModel>.Instance.IsInitShowStar)
            {
                Singleton<UserDataManageModel>.Instance.TreeMap_UserData6(bookId);
                Star.SetActive( true);
                // StarCount is set before ShowStarEffect(0, StarCount), so the chain stops after
                // child_star stars; IsInitShowStar then prevents a second animation.
                StarCount = info["child_star"].Value<int>();
                ShowStarEffect(0, StarCount);
                Singleton<ReadTreeMapModel>.Instance.IsInitShowStar = true;
            }
            else
            {
                if (info["child_star"].Value<int>() > 0)
                {
                    Star.SetActive(true);

                    // Shows the first child_star star children with no animation, e.g. child_star
                    // 2 turns on children 0 and 1.
                    for (int i = 0; i < info["child_star"].Value<int>(); i++)
                    {
                        Star.transform.GetChild(i).gameObject.SetActive(true);
                    }

                }
            }

        }
        else
        {
            ReadState.SetActive(true);
            Play.gameObject.SetActive(true);
        }
        // Overrides what the is_finish branch set. The item whose bookId equals CurPlayBookId
        // shows Playing and the progress bar; other items hide both, and unfinished ones show Play
        // only when bookType is not NOBUY.
        if (Singleton<ReadTreeMapModel>.Instance.CurPlayBookId == bookId)
        {
            Playing.gameObject.SetActive(true);
            PlayProcess.gameObject.SetActive(true);
            Play.SetActive(false);
        }
        else
        {
            if (curState == 1)
            {
                Playing.gameObject.SetActive(false);
                PlayProcess.gameObject.SetActive(false);
                Play.SetActive(false);
            }
            else
            {
                Playing.gameObject.SetActive(false);
                PlayProcess.gameObject.SetActive(false);
                Play.SetActive(Singleton<BuyBookZIPModel>.Instance.bookType != BookType.NOBUY);
            }

        }
    }

    /// <summary>
    /// Each step passes index and this item to that star's MapLevelStarItem. Once index reaches
    /// count, it resets every star's size and tells the view the effect has ended. The defaults
    /// cover three stars, starting from the first.
    /// </summary>
    public void ShowStarEffect(int index=0,int count=3)
    {
        if (index < count)
        {
            Transform star = Star.transform.GetChild(index);
            MapLevelStarItem itemScript = star.GetComponent<MapLevelStarItem>();
            itemScript.SetInfo(index, this);
        }
        else
        {
            Singleton<UserDataManageModel>.Instance.TreeMap_UserData7();
            DebugLogManager.DebugInfo("星星效果展示完成");
            InitStarSize();
            View.StarEffectEnd();
        }
    }

    private void InitStarSize()
    {
        for (int i = 0; i < Star.transform.childCount; i++)
        {
            Transform star = Star.transform.GetChild(i);
            MapLevelStarItem itemScript = star.GetComponent<MapLevelStarItem>();
            itemScript.InitStar();
        }
    }



    private void InitState()
    {
        ReadState.SetActive(false);
        PlayBG.SetActive(false);
        Play.gameObject.SetActive(false);
        InitStar();
    }

    /// <summary>
    /// A finished book opens the cover UI with its star count. An unfinished book, when bookType is
    /// not NOBUY, resets the other items through View.InitOtherState, marks itself as playing and
    /// starts its intro as MP4 if book_intro_type is "video", otherwise as MP3. If bookType is
    /// NOBUY, a click on an unfinished book does nothing.
    /// </summary>
    private void OnClickBook()
    {
        if (curState == 1)
        {
            Singleton<UserDataManageModel>.Instance.TreeMap_UserData4(bookId);
            Singleton<CoverModel>.Instance.OpenCoverUI(3.0f, Info["child_star"].Value<int>(), Info["book_cover_big"].Value<string>());
        }
        else if (Singleton<BuyBookZIPModel>.Instance.bookType != BookType.NOBUY)
        {
            View.InitOtherState();
            Singleton<ReadTreeMapModel>.Instance.CurPlayBookId = bookId;
            Singleton<ReadTreeModel>.Instance.MapItemView = this;
            Singleton<UserDataManageModel>.Instance.TreeMap_UserData5(bookId);
            Singleton<CoverModel>.Instance.IsMapEnter = true;
            Singleton<ReadTreeModel>.Instance.CurInfo = Info["book_intro"].Value<JArray>();
            if (Info["book_intro_type"].Value<string>() == "video")
            {
                Singleton<ReadTreeModel>.Instance.AuditionMethod( FileType.MP4, PlayEnd);
            }
            else
            {
              Singleton<ReadTreeModel>.Instance.AuditionMethod(FileType.MP3, PlayEnd);
            }
               
        }

    }

    private void OnClickPlaying()
    {
        // "-1" is the model's initial value, so no item matches it on its next SetInfo.
        Singleton<ReadTreeMapModel>.Instance.CurPlayBookId = "-1";
        HidePlaying();
    }
    public void ShowPlaying()
    {
        // Clears IsPlayEnd in ReadTreeModel, then swaps Play for the Playing button and progress
        // bar.
        Singleton<ReadTreeModel>.Instance.IsPlayEnd = false;
        Playing.gameObject.SetActive(true);
        PlayProcess.gameObject.SetActive(true);
        Play.SetActive(false);
    }

    public void Update()
    {
        // Updates only while PlayAudioNum is positive and audio is playing with a positive length,
        // so the division by AudioLengh never uses zero.
        if (Singleton<ReadTreeModel>.Instance.PlayAudioNum > 0 && AudioManager.Instance.GetAudioPlay() && AudioManager.Instance.AudioLengh() > 0.0f)
        {
            if (Singleton<ReadTreeModel>.Instance.PlayAudioNum == 1)
            {
                // One file: elapsed real time over clip length, e.g. 3 s into a 12 s clip gives
                // 0.25. At 1 the value is clamped and PlayAudioNum is set to 0, so later frames
                // skip the update.
                float progress = (Time.realtimeSinceStartup - Singleton<ReadTreeModel>.Instance.ProcessStartTime) / AudioManager.Instance.AudioLengh();
                if (progress >= 1.0f)
                {
                    progress = 1.0f;
                    Singleton<ReadTreeModel>.Instance.PlayAudioNum = 0;
                }
                PlayProcess.fillAmount = progress;
            }
            else
            {
                //each file fills its share of the bar
                float share = 1f / Singleton<ReadTreeModel>.Instance.PlayAudioNum;
                // Several files: with PlayAudioNum 4 each file's share is 0.25. At 6 s into a 12 s
                // clip this gives 0.5 × 0.25 = 0.125, and with MultipleIndex 2 the bar shows 0.125
                // + 0.5 = 0.625.
                float progress = (Time.realtimeSinceStartup - Singleton<ReadTreeModel>.Instance.ProcessStartTime) / AudioManager.Instance.AudioLengh()*share;
                if (progress >= (Singleton<ReadTreeModel>.Instance.MultipleIndex + 1) * share)
                {
                    progress = (Singleton<ReadTreeModel>.Instance.MultipleIndex + 1) * share;
                }
                PlayProcess.fillAmount = progress + Singleton<ReadTreeModel>.Instance.MultipleIndex * share;
            }
        }
    }

    /// <summary>
    /// Marks playback as ended, stops audio and shows Play without checking is_finish or bookType,
    /// unlike InitPlayState.
    /// </summary>
    public void HidePlaying()
    {
        Singleton<ReadTreeModel>.Instance.IsPlayEnd = true;
        AudioManager.Instance.StopAudio();
        Playing.gameObject.SetActive(false);
        PlayProcess.gameObject.SetActive(false);
        Play.SetActive(true);
    }

    /// <summary>
    /// Runs when the audition finishes. It copies this book's id, plan name, book name and link
    /// into CoverModel before opening the video-end cover, so CoverModel holds them when the cover
    /// opens.
    /// </summary>
    private void PlayEnd()
    {
        Singleton<CoverModel>.Instance.PlanId = bookId;
        Singleton<CoverModel>.Instance.PlanName = Info["plan_name"].Value<string>();
        Singleton<CoverModel>.Instance.BookName = Info["book_name"].Value<string>();
        Singleton<CoverModel>.Instance.MoreURL = Info["book_url"].Value<string>();
        Debug.LogError(Singleton<CoverModel>.Instance.MoreURL);
        Singleton<CoverModel>.Instance.OpenCoverUI(CoverType.VIDEOEND, Info["book_cover_big"].Value<string>(), CloseCallType.None, true);
    }
    private void InitStar()
    {
        Star.SetActive(false);
        int starCount = Star.transform.childCount;
        for (int i = 0; i < starCount; i++)
        {
            Star.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void LoadIcon(string url) {
        LoadIconManager.Instance.GetServerCover(url, BookIcon, BookFrame, WWWCallBack);
    }

    /// <summary>
    /// Sizes the icon to the texture's pixel size, wraps the texture in a sprite pivoted at its
    /// centre, lets ImageEffectManager fit it to the frame's size, and then shows it.
    /// </summary>
    private void WWWCallBack(WWW www) {
        Texture2D texture = www.texture;
        BookIcon.rectTransform.sizeDelta = new Vector2(texture.width , texture.height );
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        BookIcon.sprite = sprite;
        ImageEffectManager.Instance.GetImageData(BookIcon, BookFrame.rectTransform.sizeDelta.x, BookFrame.rectTransform.sizeDelta.y);
        BookIcon.gameObject.SetActive(true);
    }
    /// <summary>
    /// Returns an unfinished book to the idle Play state when bookType is not NOBUY; finished and
    /// NOBUY items are left as they are.
    /// </summary>
    public void InitPlayState()
    {
        if (curState != 1 && Singleton<BuyBookZIPModel>.Instance.bookType != BookType.NOBUY)
        {
            Playing.gameObject.SetActive(false);
            PlayProcess.gameObject.SetActive(false);
            Play.SetActive(true);
        }
    }
}
