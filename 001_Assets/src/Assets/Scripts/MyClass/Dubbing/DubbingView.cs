/*
 * Drives one page's dubbing panel and works with a Dubbing controller handed in through SetInfo.
 * The flow runs from showing the text, through playing the book audio, to recording after the
 * prompt tone, where a progress bar drains over GlobalVars.VOICE_TIMEOUT. It ends with a stepped
 * score animation, after which the integer score goes back to Dubbing.EndCallBack. ScoreEnd then
 * shows the final score, stores it in DubbingModel by page, marks the page read and names the
 * recording. InitState runs on Awake and on disable, so each opening starts with buttons and
 * effects reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using DG.Tweening;
using BookReader;

public class DubbingView : MonoBehaviour {

    Text Content;
    Button Play;
    Button Pause;
    Button ReDubbing;
    Button Dubbing;
    Button PlayState;
    Text Score;
    GameObject VoiceEffectBG;
    GameObject Effect1;
    GameObject Effect2;
    GameObject DubbScoreBG;
    Image DubbScoreProBG;
    Text DubbScoreText;
    Image VoiceProgress;
    Dubbing dubbing;

    /// <summary>
    /// CurIndex counts the effect steps already shown, and EffectIndex is the last step to show for
    /// the current score.
    /// </summary>
    int CurIndex = 0;
    int EffectIndex = 0;
    float CurScore = 0;
    public System.Action<int> nodeCallback = null;
    /// <summary>
    /// Re-recording is allowed only after ScoreEnd sets this, and a single press uses it up.
    /// </summary>
    bool IsClickReDubbing = false;
    /// <summary>
    /// While true, Update drains the recording progress bar; the prompt-end step sets it, and a
    /// timeout or DubbingEnd clears it.
    /// </summary>
    bool IsRecord = false;
    System.Action PromptEndCallBack;
	// Use this for initialization
    void Awake()
    {
        Content = transform.FindChild("DescBG/Content").GetComponent<Text>();
        Play = transform.FindChild("Play").GetComponent<Button>();
        Pause = transform.FindChild("Pause").GetComponent<Button>();
        ReDubbing = transform.FindChild("Microphone").GetComponent<Button>();
        Dubbing = transform.FindChild("Microphone/VoiceBG").GetComponent<Button>();
        PlayState = transform.FindChild("PromptTone/State").GetComponent<Button>();
        Score = transform.FindChild("PromptTone/Score").GetComponent<Text>();
        VoiceEffectBG = transform.Find("Microphone/VoiceEffectBG").gameObject;
        Effect1 = VoiceEffectBG.transform.Find("Effect1").gameObject;
        Effect2 = VoiceEffectBG.transform.Find("Effect2").gameObject;
        DubbScoreBG = Dubbing.transform.FindChild("VoiceIcon/ScoreBG").gameObject;
        DubbScoreProBG = Dubbing.transform.FindChild("ScorePro").GetComponent<Image>();
        DubbScoreText = DubbScoreBG.transform.FindChild("Score").GetComponent<Text>();
        VoiceProgress = Dubbing.transform.Find("VoiceProgress").GetComponent<Image>();

        Play.onClick.AddListener(OnClickPlay);
        Pause.onClick.AddListener(OnClickPause);
        Dubbing.onClick.AddListener(OnClickDubbing);
        ReDubbing.onClick.AddListener(OnClickReDubbing);
        PlayState.onClick.AddListener(OnClickPlayState);
        InitState();
    }

    public void InitState()
    {
        Content.color = Color.white;
        Pause.gameObject.SetActive(false);
        Dubbing.gameObject.SetActive(false);
        PlayState.gameObject.SetActive(false);
        Score.gameObject.SetActive(false);
        EffectInit();
        IsClickReDubbing = false;
        IsRecord = false;
    }

    void EffectInit()
    {
        // Hides every step of both effect rows and empties the score fill, so the next score
        // animation builds up from zero.
        for (int i = 0; i < Effect1.transform.childCount; i++)
        {
            Transform Item = Effect1.transform.GetChild(i);
            Item.gameObject.SetActive(false);
        }

        for (int i = 0; i < Effect2.transform.childCount; i++)
        {
            Transform Item = Effect2.transform.GetChild(i);
            Item.gameObject.SetActive(false);
        }
        DubbScoreBG.SetActive(false);
        DubbScoreProBG.fillAmount = 0;
    }

    void Update()
    {
        if(IsRecord)
        {
            // The bar goes from 1 to 0 over VOICE_TIMEOUT seconds. With a timeout of 10 at 60 fps,
            // each frame subtracts about 0.0017. Image.fillAmount is clamped to 0..1, so the exact
            // test against 0 is reached.
            VoiceProgress.fillAmount -= Time.deltaTime / GlobalVars.VOICE_TIMEOUT;
            if(VoiceProgress.fillAmount == 0)
            {
                IsRecord = false;
                // A timeout goes through the same end path as a real result, with a score of "0".
                DubbingEnd("0");
            }
        }
    }

    void OnDisable()
    {
        InitState();
    }

    public void SetInfo(string content, Dubbing dubb)
    {
        Debug.Log("设置文本显示内容");
        Content.text = content;
        Content.color = Color.white;
        dubbing = dubb;
    }

    public void PlayBookContent()
    {
        Debug.Log("播放绘本原声内容");
        Content.color = Color.green;
        Pause.gameObject.SetActive(true);
    }

    public void PlayBookContentEnd()
    {
        Debug.Log("播放绘本原声内容结束");
        Pause.gameObject.SetActive(false);
        dubbing.StopAudio();
    }

    public void DubbingPromptEnd(System.Action callback = null)
    {
        PromptEndCallBack = callback;
        Debug.Log("提示音结束");
        // Plays the start sound, refills the bar and starts the countdown; the optional callback
        // runs 0.5 seconds later through WaitTime.
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/dubbingstart", false);
        Pause.gameObject.SetActive(false);
        VoiceProgress.fillAmount = 1;
        Dubbing.gameObject.SetActive(true);
        IsRecord = true;
        StartCoroutine(WaitTime());
    }

    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(0.5f);
        EffectEnd();
    }
    void EffectEnd()
    {
        if(PromptEndCallBack!=null)
        {
            PromptEndCallBack();
        }
    }
    

    public void DubbingEnd(string score)
    {
        Debug.Log("录音结束");
        IsRecord = false;
        // The score arrives as text, such as "0" from the timeout, and is parsed to a float for
        // the band choice below.
        CurScore = float.Parse(score);
        ShowScoreEffect();
    }

    void ShowScoreEffect()
    {
        RecognizeVoice.Instance.GetAudioPermission();
        CurIndex = 0;
        EffectIndex = 0;
        // Scores fall into eight bands of 12.5. For example, 60 gives index 4, so five steps are
        // lit and the fill reaches 5 × 0.125 = 0.625. A score outside 0..100 keeps index 0 and
        // lights one step.
        if (CurScore <= 12.5f && CurScore >= 0)
        {
            EffectIndex = 0;
        }
        else if (CurScore <= 25f && CurScore > 12.5f)
        {
            EffectIndex = 1;
        }
        else if (CurScore <= 37.5f && CurScore > 25f)
        {
            EffectIndex = 2;
        }
        else if (CurScore <= 50f && CurScore > 37.5f)
        {
            EffectIndex = 3;
        }
        else if (CurScore <= 62.5f && CurScore > 50f)
        {
            EffectIndex = 4;
        }
        else if (CurScore <= 75 && CurScore > 62.5f)
        {
            EffectIndex = 5;
        }
        else if (CurScore <= 87.5f && CurScore > 75)
        {
            EffectIndex = 6;
        }
        else if (CurScore <= 100f && CurScore > 87.5f)
        {
            EffectIndex = 7;
        }
        ShowNextEffect();
    }

    IEnumerator WaitEffetTime()
    {
        yield return new WaitForSeconds(0.2f);
        ShowNextEffect();
    }
    void ShowNextEffect()
    {
        // Each call lights one child of both effect rows and schedules the next call 0.2 seconds
        // later. Both rows therefore need at least EffectIndex + 1 children, which is up to eight.
        if(CurIndex<=EffectIndex)
        {
            Effect1.transform.GetChild(CurIndex).gameObject.SetActive(true);
            Effect2.transform.GetChild(CurIndex).gameObject.SetActive(true);
            DubbScoreProBG.fillAmount += 0.125f;
            CurIndex++;
            StartCoroutine(WaitEffetTime());
        }
        else
        {
            DubbScoreBG.SetActive(true);
            DubbScoreText.text = CurScore.ToString();
            // The float score is cast to int, so 87.9 is passed on as 87.
            dubbing.EndCallBack((int)CurScore);
        }
    }
    public void ScoreEnd()
    {
        Debug.Log("打分结束");
        // Makes re-recording possible, clears the animation and shows the score on the prompt row.
        // It stores the score under the current page index and marks the page read. It then names
        // the recording "BookId_page", for example "12_3" for book 12, page 3.
        IsClickReDubbing = true;
        EffectInit();
        Dubbing.gameObject.SetActive(false);
        Score.text = CurScore.ToString();
        PlayState.gameObject.SetActive(true);
        Score.gameObject.SetActive(true);
        Singleton<DubbingModel>.Instance.AddScoreToDic(ARPagesController.Instance.currPageIndex,(int)CurScore);
        EndNow();
        string audioName = GlobalVars.BookId +"_"+ ARPagesController.Instance.currPageIndex;
        RecognizeVoice.Instance.GetAudioName(audioName);
    }
    

    // 播放绘本原声
    void OnClickPlay()
    {
        dubbing.PlayBookAudio();
    }

    // 停止播放
    void OnClickPause()
    {
        PlayBookContentEnd();
    }

    // 录音界面点击
    void OnClickDubbing()
    {
        // Hides the recording button and stops the recorder; IsRecord stays set, so the countdown
        // keeps running until DubbingEnd clears it.
        Dubbing.gameObject.SetActive(false);
        RecognizeVoice.Instance.StopRrecord();
    }

    //  重新录制
    void OnClickReDubbing()
    {
        if (IsClickReDubbing)
        {
            IsClickReDubbing = false;
            dubbing.ReDubbing();
        }
    }

    //  播放录音
    void OnClickPlayState()
    {
        RecognizeVoice.Instance.StartPlay();
    }

    public void EndNow()
    {
        // Marks the current AR page as read, passing false to OnPageReadComplete.
        ARPagesController.Instance.OnPageReadComplete(false);
    }
}
