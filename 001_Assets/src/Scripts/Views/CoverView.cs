/*
 * A cover popup that scales in a book cover loaded from a URL and shows one overlay, chosen by the
 * SetInfo overload used: read-all buttons, video-end buttons, an incomplete-plan recommendation,
 * an award claim, or stars. LoadIcon starts the download, and WWWCallBack builds the sprite, fits
 * it to a 300 by 300 frame, shows the cover and starts the scale effect. Closing stops audio, may
 * open the read tree map or the scanner scene based on CoverModel flags and the stored close type,
 * then deletes the panel. OnEnable starts a pulse on the video-end right button image by
 * alternating two effect segments, and OnDisable hides every overlay and resets the scale and
 * close type.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Newtonsoft.Json.Linq;


public class CoverView : MonoBehaviour {

    /// <summary>
    /// Set by the audio overload of SetInfo and run by AudioEnd after the panel closes.
    /// </summary>
    Action AudioEndCallBack;          //音量播放完的回调
    /// <summary>
    /// Run after Close by both CloseWaitTimeMethod and WaitTimeMethod, when non-null.
    /// </summary>
    Action TimeEndCallBack;            //时间结束的回调

    Image BGIcon;               //背景图
    Image BookIcon;             //书封面图
    GameObject ReadAll;         //阅读完成
    Button ReadAllLeftBtn;      //封面显示按钮
    Text ReadAllRightText;       //右按钮文本
    Button ReadAllRightBtn;     //封面显示按钮

    /// <summary>
    /// Passed unchanged to ImageEffectManager.GetImageEffect by ScaleMethod once a cover texture
    /// arrives.
    /// </summary>
    string BigScaleConfig = "S,1/1/1,1";         //放大配置
    string SmallScaleConfig = "S,0/0/0,0.5";     //缩小配置


    GameObject VideoEnd;         //视频结束体现
    Button VideoEndLeftBtn;      //视频结束返回按钮
    Button VideoEndRightBtn;      //视频结束想看按钮
    Image VideoEndRightImg;      //视频结束想看按钮图片
    GameObject Star;            //小星星
    GameObject NoCompleteRecommed;  //未完成推荐视频显示
    Button ContinueBtn;             //继续按钮
    GameObject Award;               //领取蛇皮
    Button AwardLeft;                //蛇皮领取按钮
    GameObject Effect;
    Button BG;

    GameObject InfoObj;
    Text PlanName;
    Text BookName;
    Button MoreBtn;


    /// <summary>
    /// Set by the CoverType overload. Close reads it so that only VIDEOEND triggers the read tree
    /// map return.
    /// </summary>
    CoverType ShowType;         //展示类型
    float WaitTime;               //等待多少秒，关闭。
    /// <summary>
    /// Reset to None in OnDisable, so a cover opened by another overload never inherits an earlier
    /// HomePage close.
    /// </summary>
    CloseCallType mCloseCallType;   //关闭时的回调类型

    /// <summary>
    /// Picks whether the video started from the read-all button ends with CoverModel.VideoEndCall,
    /// which closes to HomePage, or VideoEnd.
    /// </summary>
    bool WantIsCall;        //播放完是否按调取想看按钮

    /// <summary>
    /// Frame size in which ImageEffectManager fits the cover after loading and again for the scale
    /// effect.
    /// </summary>
    float FrameWidth = 300;
    float FrameHeight = 300;
    //循环效果
    string loopConfig = "S,1/1/1,0.5|S,1.2/1.2/1.2,0.5";

    /// <summary>
    /// Checked at the start of each loop step; setting it lets the current step finish and then
    /// restores the image scale to one.
    /// </summary>
    bool isStopLoopEffect;  //是否停止循环

    /// <summary>
    /// All overlays are looked up under CoverIcon. The background, read-all left button and
    /// video-end left button all go through Close.
    /// </summary>
    void Awake()
    {
        BG = transform.FindChild("BG").GetComponent<Button>();
        //背景图
        BGIcon = transform.Find("CoverIcon").GetComponent<Image>();
        //读的书
        BookIcon = BGIcon.transform.Find("BookIcon").GetComponent<Image>();
        //读完之后显示
        ReadAll = BGIcon.transform.Find("ReadAll").gameObject;
        ReadAllLeftBtn = ReadAll.transform.Find("LeftBtn").GetComponent<Button>();
        ReadAllRightBtn = ReadAll.transform.Find("RightBtn").GetComponent<Button>();
        ReadAllRightText = ReadAllRightBtn.transform.Find("Text").GetComponent<Text>();
        //视频结束
        VideoEnd = BGIcon.transform.Find("VideoEnd").gameObject;
        VideoEndLeftBtn = VideoEnd.transform.Find("LeftBtn").GetComponent<Button>();
        VideoEndRightBtn = VideoEnd.transform.Find("RightBtn").GetComponent<Button>();
        VideoEndRightImg = VideoEndRightBtn.GetComponent<Image>();
        //星星
        Star = BGIcon.transform.Find("Star").gameObject;

        //没完成推荐视频
        NoCompleteRecommed = BGIcon.transform.Find("NoCompleteRecommed").gameObject;
        ContinueBtn = NoCompleteRecommed.transform.Find("Continue").GetComponent<Button>();

        //领取蛇皮
        Award = BGIcon.transform.Find("Award").gameObject;
        AwardLeft = Award.transform.Find("LeftBtn").GetComponent<Button>();
        Effect = transform.Find("EffectCamera/Effect").gameObject;

        //封面显示信息
        InfoObj = BGIcon.transform.Find("Info").gameObject;
        PlanName = InfoObj.transform.Find("PlanName").GetComponent<Text>();
        BookName = InfoObj.transform.Find("BookName").GetComponent<Text>();
        MoreBtn = InfoObj.transform.Find("More").GetComponent<Button>();

        ReadAllLeftBtn.onClick.AddListener(Close);
        ReadAllRightBtn.onClick.AddListener(OnClickReadAllRight);
        VideoEndLeftBtn.onClick.AddListener(Close);
        VideoEndRightBtn.onClick.AddListener(OnClickVideoEndRight);
        ContinueBtn.onClick.AddListener(OnClickContinue);
        AwardLeft.onClick.AddListener(OnClickAwardLeft);
        MoreBtn.onClick.AddListener(OnClickMore);
        BG.onClick.AddListener(Close);
    }

    /// <summary>
    /// 打开封面界面,几秒后关闭 显示星星数量
    /// </summary>
    /// <param name="time"></param>
    /// <param name="starnum"></param>
    public void SetInfo(float time,int starnum,string url)
    {
        // Shows the first starnum children of Star, so starnum 2 shows children 0 and 1; starnum
        // must not exceed the child count or GetChild throws. After time seconds the wait
        // coroutine uses ClosePanel rather than Close, so no audio stop or map navigation happens.
        LoadIcon(url);
        WaitTime = time;
        Star.SetActive(true);

        for (int i = 0; i < starnum; i++)
        {
            Star.transform.GetChild(i).gameObject.SetActive(true);
        }
        StartCoroutine(wait(time));
    }
    IEnumerator wait(float time)
    { yield return new WaitForSeconds(time);Singleton<PanelManager>.Instance.ClosePanel(ResManager.RESOURCE.COVER); }


    /// <summary>
    /// 设置数据(音频播放完后关闭此界面并执行指定方法)
    /// </summary>
    /// <param name="time">时间</param>
    /// <param name="CallBack">回调方法</param>
    public void SetInfo(float time = 0, Action CallBack = null)
    {
        // The panel closes when local clip 18 finishes, through CloseWaitTimeMethod; time is only
        // stored in WaitTime here.
        LoadIcon(Singleton<CoverModel>.Instance.IconURL);
        WaitTime = time;
        TimeEndCallBack = CallBack;
        
        //播放音量
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "18", CloseWaitTimeMethod);
    }

    /// <summary>
    /// 设置封面与显示类型
    /// </summary>
    /// <param name="type"></param>
    public void SetInfo(CoverType type, string url, CloseCallType closeCall = CloseCallType.None, bool isVideo = true, bool wantIsCall = false)
    {
        // The background stays non-clickable unless the NOCOMPLETERECOMMED case turns it back on,
        // so only that overlay can be dismissed by tapping outside.
        BG.interactable = false;
        ShowType = type;
        mCloseCallType = closeCall;
        Debug.Log("mCloseCallType=" + mCloseCallType);
        WantIsCall = wantIsCall;
        if (isVideo)
        {
            ReadAllRightText.text = "看一看";
        }
        else
        {
            ReadAllRightText.text = "听一听";
        }
        LoadIcon(url);
        // COMIC and NONE match no case, so only the cover icon is loaded for them.
        switch (ShowType)
        {
            case CoverType.READALL:
                ReadAll.SetActive(true);

                InfoObj.SetActive(true);
                PlanName.gameObject.SetActive(true);
                PlanName.text = Singleton<CoverModel>.Instance.PlanName;
                BookName.text = Singleton<CoverModel>.Instance.BookName;
                break;
            case CoverType.VIDEOEND:
                VideoEnd.SetActive(true);

                InfoObj.SetActive(true);
                // From the map entry, the plan and book names show with clip 2; otherwise the
                // plan-name line is hidden, the plan name goes in the book-name text, and clip 1
                // plays.
                if (Singleton<CoverModel>.Instance.IsMapEnter)
                {
                    PlanName.gameObject.SetActive(true);
                    PlanName.text = Singleton<CoverModel>.Instance.PlanName;
                    BookName.text = Singleton<CoverModel>.Instance.BookName;
                } else
                {
                    PlanName.gameObject.SetActive(false);
                    BookName.text = Singleton<CoverModel>.Instance.PlanName;
                }
                
                if (Singleton<CoverModel>.Instance.IsMapEnter)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "2");
                }
                else
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "1");
                }
                break;

            case CoverType.NOCOMPLETERECOMMED:
                SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "5");
                NoCompleteRecommed.SetActive(true);
                BG.interactable = true;

                InfoObj.SetActive(true);
                PlanName.gameObject.SetActive(true);
                PlanName.text = Singleton<CoverModel>.Instance.PlanName;
                BookName.text = Singleton<CoverModel>.Instance.BookName;
                break;
            case CoverType.AWARD:
                Award.SetActive(true);
                Effect.SetActive(true);
                // The claim button appears only when clip 19 ends: EndShowButton shows it and
                // hides the effect.
                SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "19",EndShowButton);

                InfoObj.SetActive(false);
                break;
        }
    }

    void EndShowButton()
    {
        AwardLeft.gameObject.SetActive(true);
        Effect.SetActive(false);
    }

    /// <summary>
    /// 播放音频，播放完后执行方法
    /// </summary>
    /// <param name="audioUrl"></param>
    /// <param name="cover"></param>
    /// <param name="audioEndCallBack"></param>
    public void SetInfo(string audioUrl, string cover, Action audioEndCallBack)
    {
        // The callback is stored before playback starts, so AudioEnd can run it after the clip
        // finishes.
        AudioEndCallBack = audioEndCallBack;
        LoadIcon(cover);
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(audioUrl, AudioEnd);
    }

    private void LoadIcon(string url)
    {
        Debug.Log("封面地址=" + url);
        // The download result comes back in WWWCallBack, which shows the cover; until then BGIcon
        // stays hidden from OnDisable's reset.
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(url, BookIcon, null, WWWCallBack);
    }

    private void WWWCallBack(WWW www)
    {             
        // BookIcon first takes the texture's native size, so a 600 by 800 texture gives sizeDelta
        // 600 by 800. The sprite uses the whole texture with a centered pivot, and only then is it
        // fitted to the 300 by 300 frame.
        Texture2D texture = www.texture;
        BookIcon.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        BookIcon.sprite = sprite;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BookIcon, FrameWidth, FrameHeight);
        BGIcon.gameObject.SetActive(true);
        ScaleMethod(BigScaleConfig);
    }
    private void AudioEnd()
    {
        // Close runs before the callback, so the callback sees the cover panel already deleted.
        Close();

        if (AudioEndCallBack != null)
        {
            AudioEndCallBack();
        }
    }


    /// <summary>
    /// 初始化star
    /// </summary>
    void InitStar()
    {
        // Hides the container and every star child, so the next star count starts from none.
        Star.SetActive(false);
        int childCount = Star.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Star.transform.GetChild(i).gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Info is hidden on every enable; the SetInfo cases that need plan or book names turn it back
    /// on.
    /// </summary>
    private void OnEnable()
    {
        StartLoopEffect();
        InfoObj.SetActive(false);
    }
    /// <summary>
    /// Puts every overlay, the stars, the cover visibility, the scale, the close type and
    /// background clickability back to their defaults so a reused panel starts clean.
    /// </summary>
    private void OnDisable()
    {
        ReadAll.SetActive(false);
        VideoEnd.SetActive(false);
        NoCompleteRecommed.SetActive(false);
        Award.SetActive(false);
        InitStar();
        BGIcon.gameObject.SetActive(false);
        mCloseCallType = CloseCallType.None;
        BGIcon.rectTransform.localScale = Vector3.zero;

        BG.interactable = false;
    }
    private void ScaleMethod(string config)
    {
        // A one-second tween to full size is created and the scale is then set to zero. The
        // completion hook is attached to whatever sequence ImageEffectManager now holds, and is
        // skipped if it has none.
        BGIcon.rectTransform.DOScale(Vector3.one, 1);
        BGIcon.rectTransform.localScale = Vector3.zero;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageEffect(config);
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageScaleData(BookIcon, FrameWidth, FrameHeight);
        if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(ScaleEnd);
        }
    }


    /// <summary>
    /// 关闭
    /// </summary>
    void Close()
    {
        // Steps run in order: stop audio, shrink the cover, handle the read tree return, handle
        // the HomePage return, then delete the panel. For example, VIDEOEND with IsReadTreeEnter
        // true and HomePage with IsNewReadPlan false opens the map with 0, then requests the
        // scanner scene, then deletes the panel.
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        if (BGIcon != null)
            BGIcon.rectTransform.localScale = Vector3.zero;

        if (Singleton<CoverModel>.Instance.IsReadTreeEnter && ShowType == CoverType.VIDEOEND)
        {
            Singleton<CoverModel>.Instance.IsReadTreeEnter = false;

            Singleton<ReadTreeMapModel>.Instance.OpenReadTreeMapUI(0,Singleton<CoverModel>.Instance.PlanId);
        }

        //回退到主页
        if(mCloseCallType == CloseCallType.HomePage)
        {
            // HomePage either loads the scanner scene or, for a new plan, clears the flag and
            // opens the read tree map in mode 2 with the current PlanId.
            if(Singleton<CoverModel>.Instance.IsNewReadPlan == false)
            {
                SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
            } else
            {
                Debug.Log("刷新新的推荐地图界面"+ Singleton<CoverModel>.Instance.PlanId);
                Singleton<CoverModel>.Instance.IsNewReadPlan = false;
                Singleton<ReadTreeMapModel>.Instance.OpenReadTreeMapUI(2, Singleton<CoverModel>.Instance.PlanId);
            }
                
        }

        Singleton<PanelManager>.Instance.DeletePanel(ResManager.RESOURCE.COVER);
    }
    void ScaleEnd()
    {
    }

    /// <summary>
    /// Coroutine version of CloseWaitTimeMethod: it waits WaitTime seconds, zeroes it, closes, then
    /// runs TimeEndCallBack.
    /// </summary>
    IEnumerator WaitTimeMethod()
    {
        yield return new WaitForSeconds(WaitTime);
        WaitTime = 0;
        Close();
        if (TimeEndCallBack != null)
        {
            TimeEndCallBack();
        }
    }

    void CloseWaitTimeMethod()
    {
        WaitTime = 0;
        Close();
        if (TimeEndCallBack != null)
        {
            TimeEndCallBack();
        }
    }

    /// <summary>
    /// 点击看一看/听一听按钮
    /// </summary>
    void OnClickReadAllRight()
    {
        // Deletes the panel directly instead of calling Close, so no map or scene navigation
        // happens here. Playback of VideoURL then starts with an end callback that reopens this
        // cover in VIDEOEND mode.
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        BGIcon.rectTransform.localScale = Vector3.zero;
        Singleton<PanelManager>.Instance.DeletePanel(ResManager.RESOURCE.COVER);
        if (WantIsCall)
        {
            Singleton<ReadTreeModel>.Instance.AuditionMethod(FileType.MP4, Singleton<CoverModel>.Instance.PlanId, Singleton<CoverModel>.Instance.VideoURL, Singleton<CoverModel>.Instance.VideoEndCall);
            
        }
        else
        {
            Singleton<ReadTreeModel>.Instance.AuditionMethod(FileType.MP4, Singleton<CoverModel>.Instance.PlanId, Singleton<CoverModel>.Instance.VideoURL, Singleton<CoverModel>.Instance.VideoEnd);
        }
    }
    void OnClickVideoEndRight()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        // The want request is sent and the panel closes without waiting; WantCallBack later only
        // shows the server's message.
        SingletonMonoBehaviour<NetManager>.Instance.GeWantToServer(Singleton<CoverModel>.Instance.PlanId, WantCallBack);
        Debug.Log("当前关闭的回调=="+ mCloseCallType);
        Close();
    }

    private void WantCallBack(string str)
    {
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if(json != null)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(json["msg"].Value<string>());
        }
    }

    /// <summary>
    /// 点击继续 再看一个
    /// </summary>
    void OnClickContinue()
    {
        // Loads the scanner scene directly, without going through Close.
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
    }

    /// <summary>
    /// 点击领取奖励
    /// </summary>
    void OnClickAwardLeft()
    {
        // Closes first, then reports the plan as complete, then hides the claim button so it stays
        // hidden until the next award clip ends.
        Close();
        Singleton<ReadTreeModel>.Instance.ReadPlanAllComplete();
        AwardLeft.gameObject.SetActive(false);
    }

    void OnClickMore()
    {
        Debug.LogError("====="+Singleton<CoverModel>.Instance.MoreURL);
        WebPageController.Instance.OpenURL(Singleton<CoverModel>.Instance.MoreURL);
    }


    #region 循环指定动画
    public void StartLoopEffect()
    {
        // Restores the image to full scale and clears the stop flag before the first segment, so a
        // loop stopped earlier can start again.
        VideoEndRightImg.rectTransform.localScale = Vector3.one;
        isStopLoopEffect = false;
        LoopEffect();
    }

    public void StopLoopEffect()
    {
        isStopLoopEffect = true;
    }

    void LoopEffect()
    {
        // When stopped, the image is restored to full scale and the chain ends here.
        if (isStopLoopEffect)
        {
            VideoEndRightImg.rectTransform.localScale = Vector3.one;
            return;

        }
        string[] effect = loopConfig.Split('|');
        if (VideoEndRightImg != null)
        {
            VideoEndRightImg.gameObject.SetActive(true);
            // ImageEffectManager is pointed at the button image before segment 0 runs; OnLoopEnd
            // is chained only if a sequence was produced, otherwise the loop ends.
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImage(VideoEndRightImg);

            SingletonMonoBehaviour<ImageEffectManager>.Instance.EffectDataAnalysis(effect[0]);
            if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
            {
                SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(OnLoopEnd);
            }
        }
    }

    void OnLoopEnd()
    {

        if (isStopLoopEffect)
        {
            VideoEndRightImg.rectTransform.localScale = Vector3.one;
            return;

        }
        string[] effect = loopConfig.Split('|');
        if (VideoEndRightImg != null)
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImage(VideoEndRightImg);

            // Plays segment 1 and chains back to LoopEffect, so the two segments alternate until
            // StopLoopEffect is called or no sequence is returned.
            SingletonMonoBehaviour<ImageEffectManager>.Instance.EffectDataAnalysis(effect[1]);
            if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
            {
                SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(LoopEffect);
            }
        }
    }

    #endregion
}
