/*
 * Full-screen video panel built on a VoidVideoPlayer that Awake adds at runtime. The PlayVideo
 * overloads and OnLinePlayVideo set the URL, the skip-button delay and the options. When the
 * player raises READY, OnReady sizes the RawImage to the canvas at the video's aspect ratio, shows
 * the texture and may schedule the skip button. Natural completion and a skip press both reach
 * OnEnd, which can fade out before sending END to the current ViewNode, and which also calls the
 * stored end callback. Start and end fades are comma-separated strings set through
 * PlayVideoEffect.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using BookReader;

//播放视频
public class PlayVideoView : SingletonMonoBehaviour<PlayVideoView>
{
    Button SkipBtn;
    Text SkipText;
    Image TopBG;
    Image BottomBG;

    RawImage rawImage;
    GameObject videoObject;

    /// <summary>
    /// Seconds before the skip button appears. The value -1 means it is never scheduled, which
    /// SetNode uses for the root page node.
    /// </summary>
    int _skipTime;
    BookReader.ViewNode node;
    //方便页面打开时初始化数据
    string tempsource;
    int tempskiptime;

    /// <summary>
    /// Any string containing "A" is treated as an alpha fade. Its second and third comma-separated
    /// fields are parsed as the target alpha and the duration in seconds.
    /// </summary>
    string startEffect = string.Empty;
    string endEffect = string.Empty;

    /// <summary>
    /// Shared sequence. Each effect creates a new one before AlphaEffect appends its tweens to it.
    /// </summary>
    DG.Tweening.Sequence sequence;
    /// <summary>
    /// Invoked from OnEnd. The first two PlayVideo overloads do not replace it, so a callback set
    /// by an earlier call stays in place.
    /// </summary>
    System.Action EndCallBack;

    /// <summary>
    /// 当前用户是否跳过，跳过不做任何处理
    /// </summary>
    bool IsSkip = true;

    /// <summary>
    /// 是否初始化设置显示视频窗口
    /// </summary>
    bool IsInitSet = false;

    /// <summary>
    /// The lookups must come before InitPlayer, because it uses videoObject and rawImage.
    /// </summary>
    public override void Awake()
    {
        SkipBtn = transform.Find("SkipBtn").GetComponent<Button>();
        SkipText = SkipBtn.transform.Find("Text").GetComponent<Text>();
        TopBG = transform.Find("TopBG").GetComponent<Image>();
        BottomBG = transform.Find("BottomBG").GetComponent<Image>();

        videoObject = transform.Find("RawImage").gameObject;
        rawImage = videoObject.GetComponent<RawImage>();
        SkipBtn.onClick.AddListener(OnClickSkipBtn);
        // Hidden until DelaySkip or one of the skip-aware PlayVideo overloads shows it.
        SkipBtn.gameObject.SetActive(false);

        InitPlayer();

        SingletonMonoBehaviour<CanvasSizeManager>.Instance.Init();
        
    }
    private void OnDisable()
    {
        // Clearing the flag lets SetVideo lay out the video again the next time the panel is
        // shown.
        IsInitSet = false;
    }
    public void SetNode(ViewNode _node)
    {
        node = _node;
        // This -1 holds only if no PlayVideo call overwrites _skipTime before READY arrives, since
        // every overload assigns it.
        if (node == ARPagesController.Instance.pageTree.rootNode)
        {
            _skipTime = -1;
        }
    }
    void OnClickSkipBtn()
    {
        StopVideo();
        OnEnd();
    }
    void OnPlay(Texture videoTexture)
    {
        rawImage.enabled = true;
        rawImage.texture = videoTexture;
        // The float cast keeps the ratio fractional. For example, 1920x1080 gives 1.777…, whereas
        // integer division would give 1.
        videoObject.GetComponent<AspectRatioFitter>().aspectRatio = (float)videoTexture.width / videoTexture.height;

        if (_skipTime != -1)
        {
            StartCoroutine(DelaySkip());
        }
    }
    IEnumerator DelaySkip()
    {
        yield return new WaitForSeconds(_skipTime);
        // The button appears only if the current clip still allows skipping when the delay ends.
        if (IsSkip)
        {
            SkipBtn.gameObject.SetActive(true);
        }
    }
    void OnEnd()
    {
        // With an alpha end effect, OnEndNode waits until the fade completes. Otherwise it runs at
        // once. EndCallBack below is invoked immediately in either case, not after the fade.
        if (!string.IsNullOrEmpty(endEffect))
        {
            sequence = DOTween.Sequence();
            if (endEffect.Contains("A"))
            {
                string[] effectParts = endEffect.Split(',');
                // Passing 1 starts every element fully opaque and fades it toward the target in
                // effectParts[1].
                AlphaEffect(effectParts, 1, OnEndNode);
            }
            else
            {
                OnEndNode();
            }
        }
        else
        {
            OnEndNode();
        }
        if (EndCallBack != null)
        {
            EndCallBack.Invoke();
        }
    }
    void OnEndNode()
    {
        DebugLogManager.DebugInfo("PlayVideoView OnEndNode");
        // Sends END only to a node set through SetNode. Nothing is sent when no node is set.
        if (node != null)
            node.OnEvent(NodeEvent.END);
        
    }

    /// <summary>
    /// Unlike the PlayVideo overloads, this only configures the player and does not call
    /// vPlayer.Play.
    /// </summary>
    public void OnLinePlayVideo(string source, int skiptime, System.Action endCallBack, bool isSkip = true)
    {
        EndCallBack = endCallBack;
        Debug.Log("PlayVideo src = " +source);
        _skipTime = skiptime;
        vPlayer.url = source;
        // The RawImage stays hidden until OnReady supplies the new texture, so the previous clip's
        // frame isn't shown while loading.
        rawImage.enabled = false;
        IsSkip = isSkip;
    }

    VoidVideoPlayer vPlayer;
    void InitPlayer()
    {
        // The player is added to the RawImage object. Its READY and END events drive display and
        // completion.
        vPlayer = videoObject.AddComponent<VoidVideoPlayer>();
        vPlayer.playOnAwake = true;
        vPlayer.AddEventListener(VoidAREvent.READY, OnReady);
        vPlayer.AddEventListener(VoidAREvent.END, OnComplete);
        videoObject.GetComponent<RectTransform>().SetWidth(Screen.width);
        rawImage.enabled = false;
    }
    
    /// <summary>
    /// 播放视频
    /// </summary>
    /// <param name="source">source 位置</param>
    /// <param name="skiptime">跳过按钮出现时间</param>
    public void PlayVideo(string source, int skiptime)
    {

        _skipTime = skiptime;
        //文件夹路径
        string path = Path.Combine(FileManager.PackagePath, string.Format("{0}/{1}", GlobalVars.currReadBook.bookID, source));
        DebugLogManager.DebugInfo("video finalPath = " +path);
        vPlayer.url = "file://" + path;
        // This overload leaves IsSkip and the skip button's visibility as they were.
        vPlayer.Play();
        rawImage.enabled = false;

    }

    /// <summary>
    /// 播放视频
    /// </summary>
    /// <param name="source">source 位置</param>
    /// <param name="skiptime">跳过按钮出现时间</param>
    public void PlayVideo(string source, int skiptime,bool isSkip=true)
    {
        
        _skipTime = skiptime;
        string path = Path.Combine(FileManager.PackagePath, string.Format("{0}/{1}", GlobalVars.currReadBook.bookID, source));
        DebugLogManager.DebugInfo("video finalPath = " + path);
        vPlayer.url = "file://" + path;
        vPlayer.Play();
        rawImage.enabled = false;
        IsSkip = isSkip;
        // When skipping is allowed, the button is shown immediately, independent of the delayed
        // show in DelaySkip.
        if (!isSkip)
        {
            SkipBtn.gameObject.SetActive(false);
        }
        else
        {
            SkipBtn.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// 播放视频
    /// </summary>
    /// <param name="source">source 位置</param>
    /// <param name="skiptime">跳过按钮出现时间</param>
    public void PlayVideo(string source, int skiptime,System.Action endCallBack, bool isSkip = true)
    {
        EndCallBack = endCallBack;
        _skipTime = skiptime;
        string finalPath = "file://" + source;
        DebugLogManager.DebugInfo("video finalPath = " + finalPath);
        vPlayer.url = finalPath;
        vPlayer.Play();
        rawImage.enabled = false;
        IsSkip = isSkip;
        if (!isSkip)
        {
            SkipBtn.gameObject.SetActive(false);
        }
        else
        {
            SkipBtn.gameObject.SetActive(true);
        }

    }

    void OnReady(VoidAREvent evt)
    {

        Texture2D tex = vPlayer.texture;
        DebugLogManager.DebugInfo("Video play start  " + +vPlayer.videoWidth +" , " + vPlayer.videoHeight+ " Screen.width = "+ Screen.width);
        // Resizing to the reported video size means SetVideo and the aspect ratio in OnPlay use
        // the video's own dimensions.
        tex.Resize(vPlayer.videoWidth, vPlayer.videoHeight);
        SetVideo(tex.width, tex.height);
        OnPlay(tex);
    }

    public void StopVideo()
    {
        vPlayer.Stop();
    }

    void OnComplete(VoidAREvent evt)
    {
        DebugLogManager.DebugInfo("Video play end");
        OnEnd();
    }

    public VoidVideoPlayer videoPlayer
    {
        get { return vPlayer; }
    }



    /// <summary>
    /// 设置视频显示窗口 保持比例 显示全部 居中
    /// </summary>
    /// <param name="videoWithd"></param>
    /// <param name="videoHeight"></param>
    public void SetVideo(int videoWithd,int videoHeight)
    {
        // The layout is computed once per enable. Later READY events keep the first size until
        // OnDisable clears the flag.
        if (IsInitSet)
        {
            return;
        }

        IsInitSet = true;

        rawImage.rectTransform.sizeDelta = new Vector2(SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasWidth(), SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight());

        float currScreenWidth = SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasWidth();
        float currScreenHeight = SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight();
        float ratio;
        float width = videoWithd;
        float height = videoHeight;

        if (videoWithd > currScreenWidth && videoHeight > currScreenHeight)
        {
            

            // This is the height the video would have if fitted to the canvas width. If it
            // overflows, height is the limiting side.
            float h = (currScreenWidth / videoWithd) * videoHeight;
            if (h > currScreenHeight)
            {
                //按高度 缩放
                ratio = width / height;
                rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.y * ratio, rawImage.rectTransform.sizeDelta.y);
            }
            else
            {
                //按宽度 缩放
                ratio = height / width;
                rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.x, rawImage.rectTransform.sizeDelta.x * ratio);
            }
        }
        else if (videoWithd > currScreenWidth)
        {
            //按宽度 缩放
            ratio = height / width;
            rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.x, rawImage.rectTransform.sizeDelta.x * ratio);
        }
        else if (videoHeight > currScreenHeight)
        {
            //按高度 缩放
            ratio = width / height;
            rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.y * ratio, rawImage.rectTransform.sizeDelta.y);
        }
        else
        {
            if (height / width * currScreenWidth > currScreenHeight)
            {
                //按高度 缩放
                ratio = width / height;
                rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.y * ratio, rawImage.rectTransform.sizeDelta.y);
            }
            else
            {
                //按宽度 缩放
                ratio = height / width;
                rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.x, rawImage.rectTransform.sizeDelta.x * ratio);
            }
        }
        
    }
    /// <summary>
    /// Stores both effects. The start effect runs at once, fading all elements in from 0, and OnEnd
    /// later reads endEffect.
    /// </summary>
    public void PlayVideoEffect(string sEffect, string eEffect)
    {
        startEffect = sEffect;
        endEffect = eEffect;
        if (!string.IsNullOrEmpty(startEffect))
        {
            DebugLogManager.DebugInfo("视频开始效果=" + startEffect);
            sequence = DOTween.Sequence();
            if (startEffect.Contains("A"))
            {
                string[] effectParts = startEffect.Split(',');
                AlphaEffect(effectParts, 0);
            }
        }
        
    }
    /// <summary>
    /// Sets all five elements to the starting alpha, then joins five DOFade tweens so they run in
    /// parallel. float.Parse throws on a non-numeric field, and fewer than three fields throws an
    /// index exception.
    /// </summary>
    void AlphaEffect(string[] data,float alpha,System.Action CallBack = null)
    {
        DebugLogManager.DebugInfo("AlphaEffect");
        TopBG.color = new Color(1, 1, 1, alpha);
        BottomBG.color = new Color(1, 1, 1, alpha);
        rawImage.color = new Color(1, 1, 1, alpha);
        SkipBtn.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
        // The skip label starts black, while the other elements start white, all at the same
        // alpha.
        SkipText.color = new Color(0, 0, 0, alpha);
        Tweener topTra = TopBG.DOFade(float.Parse(data[1]), float.Parse(data[2]));
        Tweener bottomTra = BottomBG.DOFade(float.Parse(data[1]), float.Parse(data[2]));
        Tweener rawimageTra = rawImage.DOFade(float.Parse(data[1]), float.Parse(data[2]));
        Tweener skipImageTra = SkipBtn.GetComponent<Image>().DOFade(float.Parse(data[1]), float.Parse(data[2]));
        Tweener skipTextTra = SkipText.DOFade(float.Parse(data[1]), float.Parse(data[2]));
        sequence.Append(topTra);
        sequence.Join(bottomTra);
        sequence.Join(rawimageTra);
        sequence.Join(skipImageTra);
        sequence.Join(skipTextTra);
        if (CallBack != null)
        {
            // The callback runs only when the whole sequence completes.
            sequence.OnComplete(() =>
            {
                CallBack();
            });
        }
    }

}
