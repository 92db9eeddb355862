/*
 * Drives the voice-over panel for the current AR page. OnClickDubbing enters record mode and plays
 * the page's audio. Once that clip's length has elapsed, Update calls PlayVoiceEnd to show the
 * record controls. Tapping record starts a progress bar that drains over GlobalVars.VOICE_TIMEOUT
 * seconds; stopping, by hand or when the bar empties, shows the delete and redo buttons. The
 * recording, stopping, deleting and sharing work itself is signalled through callback with a
 * ReaderCommandEnum value. The share sheet slides up from just below the canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;

public class RecordingView : MonoBehaviour
{
    GameObject VoiceBG;
    Image VoiceProgress;
    Button RecordBtn;
    GameObject PlayVoice;

    /// <summary>
    /// 重新录制
    /// </summary>
    Button ResetRecordBtn;
    /// <summary>
    /// 删除录音
    /// </summary>
    Button DeleteRecordBtn;
    /// <summary>
    /// 停止录制
    /// </summary>
    Button StopRecordBtn;
    /// <summary>
    /// 分享录音
    /// </summary>
    Button ShareRecordBtn;
    GameObject NoShareRecord;

    /// <summary>
    /// 關閉配音
    /// </summary>
    Button ExitBtn;
    GameObject ExitBG;
    /// <summary>
    /// 配音
    /// </summary>
    Button DubbingBtn;

    /// <summary>
    /// 取消
    /// </summary>
    Button NoBtn;
    /// <summary>
    /// 確定
    /// </summary>
    Button YesBtn;

    bool IsRecord = false;
    /// <summary>
    /// Set by the owner to perform the commands. When it is null, OnCallBack drops them.
    /// </summary>
    public Action<ReaderCommandEnum> callback;
    GameObject ShareObj;
    RectTransform ShareObjRect;

    Button CircleFriends;
    Button Friends;
    Button CancleShare;
    public ARPagesController ARPages;
    /// <summary>
    /// Together with duration and isPlaying, this times the page audio: once ElapsedTime passes the
    /// clip length, Update ends playback.
    /// </summary>
    private float startTime;

    /// <summary>
    /// 播放状态
    /// </summary>
    private bool isPlaying;

    /// <summary>
    /// 持续时间
    /// </summary>
    private float duration;

    /// <summary>
    /// 已播放时间
    /// </summary>
    private float ElapsedTime { get { return Time.time - startTime; } }
    private void Awake()
    {
        // Requires a scene object named "PageContent" with an ARPagesController when this view
        // wakes.
        ARPages = GameObject.Find("PageContent").GetComponent<ARPagesController>();
        VoiceBG = transform.Find("VoiceBG").gameObject;
        VoiceProgress = VoiceBG.transform.Find("VoiceProgress").GetComponent<Image>();

        RecordBtn = VoiceBG.transform.Find("VoiceIcon").GetComponent<Button>();
        PlayVoice = transform.Find("PlayVoiceIcon").gameObject;
        ResetRecordBtn = transform.Find("ResetRecord").GetComponent<Button>();
        DeleteRecordBtn = transform.Find("DeleteRecord").GetComponent<Button>();
        StopRecordBtn = transform.Find("StopRecord").GetComponent<Button>();
        ShareRecordBtn = transform.Find("ShareRecord").GetComponent<Button>();
        NoShareRecord = transform.Find("NoShareRecord").gameObject;
        ExitBtn = transform.Find("Exit").GetComponent<Button>();
        ExitBG = transform.Find("ExitBG").gameObject;
        NoBtn = ExitBG.transform.Find("No").GetComponent<Button>();
        YesBtn = ExitBG.transform.Find("Yes").GetComponent<Button>();
        DubbingBtn = transform.Find("Dubbing").GetComponent<Button>();
        ShareObj = transform.Find("ShareObj").gameObject;
        CircleFriends = ShareObj.transform.Find("CircleFriends").GetComponent<Button>();
        Friends = ShareObj.transform.Find("Friends").GetComponent<Button>();
        CancleShare = ShareObj.transform.Find("Canle").GetComponent<Button>();

        ShareObjRect = ShareObj.GetComponent<RectTransform>();

        RecordBtn.onClick.AddListener(OnClickRecord);
        DeleteRecordBtn.onClick.AddListener(OnClickDeleteRecord);
        StopRecordBtn.onClick.AddListener(OnClickStopRecord);
        ShareRecordBtn.onClick.AddListener(OnClickShareRecord);
        ResetRecordBtn.onClick.AddListener(OnClickResetRecord);
        ExitBtn.onClick.AddListener(OnClickExit);
        NoBtn.onClick.AddListener(OnClickNo);
        YesBtn.onClick.AddListener(OnClickYes);
        DubbingBtn.onClick.AddListener(OnClickDubbing);
        CircleFriends.onClick.AddListener(OnClickCricleFriends);
        Friends.onClick.AddListener(OnClickFriends);
        CancleShare.onClick.AddListener(OnClickCancleShare);

        // Initialised here because OnEnable, which runs after Awake, reads the canvas height from
        // it.
        SingletonMonoBehaviour<CanvasSizeManager>.Instance.Init();
    }

    void OnCallBack(ReaderCommandEnum command)
    {
        if (callback != null)
        {
            callback(command);
        }
    }
    private void OnEnable()
    {
        Init();

        // Parks the share sheet fully below the canvas. For example, with canvas height 1334 and
        // sheet height 400, y = -667 - 200 - 3 = -870, which puts the sheet's top edge 3 units
        // under the bottom edge.
        ShareObjRect.anchoredPosition3D = new Vector3(0, -SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight() / 2 - ShareObjRect.sizeDelta.y / 2 - 3, 0);
    }

    private void Update()
    {
        if (IsRecord)
        {
            // Each frame removes deltaTime/VOICE_TIMEOUT, so a full bar empties after
            // VOICE_TIMEOUT seconds.
            VoiceProgress.fillAmount -= Time.deltaTime / GlobalVars.VOICE_TIMEOUT;

            // Image.fillAmount is clamped to 0–1, so the bar lands exactly on 0. Stopping clears
            // IsRecord, so this stop fires once.
            if (VoiceProgress.fillAmount == 0)
            {
                DebugLogManager.DebugInfo("录音结束");
                OnClickStopRecord();
            }
        }

        // Keyboard shortcuts: A jumps to the record controls, and B starts recording.
        if (Input.GetKeyDown(KeyCode.A))
        {
            PlayVoiceEnd();
        }
        //添加键盘触发事件
        if (Input.GetKeyDown(KeyCode.B))
        {
            OnClickRecord();
        }
        //如果正在播放并且已播放时间大于总持续时间
        if (isPlaying && ElapsedTime > duration)
        {
            //调取事件
            PlayVoiceEnd();
            //状态改为播放结束
            isPlaying = false;
        }
    }
    /// <summary>
    /// Leaves record mode and returns to the plain reading state. It also clears isPlaying, so a
    /// pending end of page audio will not reopen the record controls.
    /// </summary>
    public void Init()
    {
        Singleton<DubbingManager>.Instance.IsRecordMode = false;

        ARPages.StopAudio();
        isPlaying = false;

        InitRecord(false);
        DubbingBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every recording control and the exit prompt. The default true, used by OnClickDubbing,
    /// also shows the play icon and the share placeholder; Init passes false to hide them.
    /// </summary>
    public void InitRecord(bool isInitRecord = true)
    {
        IsRecord = false;
        VoiceBG.SetActive(false);
        VoiceProgress.fillAmount = 1;
        PlayVoice.SetActive(isInitRecord);
        ResetRecordBtn.gameObject.SetActive(false);
        DeleteRecordBtn.gameObject.SetActive(false);
        StopRecordBtn.gameObject.SetActive(false);
        ShareRecordBtn.gameObject.SetActive(false);
        NoShareRecord.gameObject.SetActive(isInitRecord);
        ExitBG.SetActive(false);
        ExitBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refills the bar and shows the record button, inside VoiceBG, with the stop button. IsRecord
    /// stays false until record is tapped.
    /// </summary>
    public void PlayVoiceEnd()
    {
        VoiceProgress.fillAmount = 1;
        PlayVoice.SetActive(false);
        VoiceBG.SetActive(true);
        StopRecordBtn.gameObject.SetActive(true);
    }

    void OnClickRecord()
    {
        // Refilled so each take gets the full VOICE_TIMEOUT seconds.
        VoiceProgress.fillAmount = 1;
        IsRecord = true;
        OnCallBack(ReaderCommandEnum.Record);
    }

    void OnClickDeleteRecord()
    {
        DebugLogManager.DebugInfo("删除刚才录制的音频");
        OnCallBack(ReaderCommandEnum.Delete);

        // The current page index, sent as text, is what identifies the recording to the server.
        string courseId = ARPagesController.Instance.currPageIndex.ToString();

        SingletonMonoBehaviour<NetManager>.Instance.DeleteAudioInfo(GetServerDataCall, courseId);

        // Re-enters dubbing for the same page, which replays the page audio before a new take.
        OnClickDubbing();
    }
    void OnClickResetRecord()
    {
        PlayVoice.SetActive(false);
        DeleteRecordBtn.gameObject.SetActive(false);
        ResetRecordBtn.gameObject.SetActive(false);

        // Shows the record controls, then starts recording at once, without replaying the page
        // audio.
        PlayVoiceEnd();
        OnClickRecord();//重新录音：录新的，停止时保存的不再是上一段
    }

    /// <summary>
    /// Reached both by the stop button and by Update when the bar runs out.
    /// </summary>
    void OnClickStopRecord()
    {
        IsRecord = false;
        VoiceBG.SetActive(false);
        StopRecordBtn.gameObject.SetActive(false);
        PlayVoice.SetActive(true);
        DeleteRecordBtn.gameObject.SetActive(true);
        ResetRecordBtn.gameObject.SetActive(true);
        OnCallBack(ReaderCommandEnum.Stop);
    }
    /// <summary>
    /// 点击分享
    /// </summary>
    void OnClickShareRecord()
    {
        // Without a network connection, the sheet stays hidden and an error message is shown.
        if (SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            // Slides the sheet up over 1 second until its bottom edge sits 3 units above the
            // canvas bottom, the mirror of the parked position.
            ShareObjRect.DOLocalMoveY(-SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight() / 2 + ShareObjRect.sizeDelta.y / 2 + 3, 1);
        }
        else
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("当前网络已经断开，不能分享!");
        }
    }

    void OnClickExit()
    {
        // When ReadAllRecordEnd is true, dubbing closes at once. Otherwise the No/Yes confirmation
        // is shown.
        if (GlobalVars.currReadBook.ReadAllRecordEnd())
        {
            Init();

            // A page not yet fully read (progress not 100) is passed to OnFind with its key.
            if (GlobalVars.currReadBook.GetReadProgress(ARPages.currPageIndex) != 100)
            {
                string key = GlobalVars.currReadBook.GetPageKey(ARPages.currPageIndex);
                ARPages.OnFind(key);
            }
        }
        else
        {
            ExitBG.SetActive(true);
        }
    }
    void OnClickNo()
    {
        ExitBG.SetActive(false);
    }

    void OnClickYes()
    {
        Init();

        if (GlobalVars.currReadBook.GetReadProgress(ARPages.currPageIndex) != 100)
        {
            string key = GlobalVars.currReadBook.GetPageKey(ARPages.currPageIndex);
            ARPages.OnFind(key);
        }

        Singleton<DubbingManager>.Instance.IsRecordMode = false;
        Singleton<PageNumModel>.Instance.UpdatePageInfo(ARPages.currPageIndex);
    }

    /// <summary>
    /// Also called after a delete. PageNumModel is refreshed after IsRecordMode is set, so it sees
    /// record mode.
    /// </summary>
    public void OnClickDubbing()
    {
        Singleton<DubbingManager>.Instance.IsRecordMode = true;
        Singleton<PageNumModel>.Instance.UpdatePageInfo(ARPages.currPageIndex);
        BookReader.NodeDesc pageData = GlobalVars.currReadBook.GetPageData(ARPages.currPageIndex);
        ARPages.StopAudio();

        InitRecord();
        ExitBtn.gameObject.SetActive(true);
        DubbingBtn.gameObject.SetActive(false);

        // The callback gets the clip, so duration and startTime are set when the audio is handed
        // over, and Update then waits out the clip's length.
        ARPagesController.Instance.PlayAudio(GlobalVars.currReadBook.GetCurPageAudio(ARPages.currPageIndex), (audioClip) =>
        {
            duration = audioClip.length;
            isPlaying = true;
            startTime = Time.time;

        });
    }
    void OnClickCricleFriends()
    {
        // IsFriend false and true pick between the two share targets before the same Share command
        // is sent.
        Singleton<DubbingManager>.Instance.IsFriend = false;
        OnCallBack(ReaderCommandEnum.Share);
    }
    void OnClickFriends()
    {
        Singleton<DubbingManager>.Instance.IsFriend = true;
        OnCallBack(ReaderCommandEnum.Share);
    }

    void OnClickCancleShare()
    {
        ShareObjRect.DOLocalMoveY(-SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight() / 2 - ShareObjRect.sizeDelta.y / 2 - 3, 1);
    }

    /// <summary>
    /// Called from outside to swap the share placeholder for the real share button.
    /// </summary>
    public void ShowShare()
    {
        ShareRecordBtn.gameObject.SetActive(true);
        NoShareRecord.SetActive(false);
    }
    void GetServerDataCall(string text)
    {
        JObject jObject = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(text);

        if (jObject != null)
        {
            // Shows the reply's "msg" field in the error popup, whatever the result.
            string msg = jObject["msg"].Value<string>();
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(msg);
        }
    }

    public void ShareCallBack()
    {
        SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("分享成功！");
        // Snaps the sheet straight back to its parked position, with no tween.
        ShareObjRect.anchoredPosition3D = new Vector3(0, -SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight() / 2 - ShareObjRect.sizeDelta.y / 2  - 3, 0);
    }
}
