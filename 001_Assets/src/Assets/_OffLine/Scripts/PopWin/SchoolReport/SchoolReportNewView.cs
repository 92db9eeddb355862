/*
 * Shows an end-of-book score report that counts up from the previous score to the new one and then
 * reveals the details. SetInfo fills the texts and calls ShowEffect. After a 0.5 s coroutine,
 * Update raises the shown number to the current score. The title base then scales up,
 * ImageEffectManager plays its effect, a sound plays and the description lines appear one by one
 * before the confirm button. InitState hides everything and runs on Awake and OnDisable, so each
 * opening starts from a blank panel.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SchoolReportNewView : MonoBehaviour
{
    //面板关闭回调
    System.Action CloseCallBack;
    //标题底座
    RectTransform TitleBG;
    //之前的分数
    Text LastScore;
    //新的分数
    Text NowScore;
    //描述对象
    GameObject DescObj;
    //排行名
    Text RankNum;
    //确认按钮
    Button Confirm;

    Text WordNum;

    Text SentenceNum;

    Text ReadNum;

    bool IsShowNewScore;

    /// <summary>
    /// Starts as the previous score and is raised by one per step in Update until it equals
    /// CurScore, so after the animation it no longer holds the old value.
    /// </summary>
    int Score;
    int CurScore;
    /// <summary>
    /// Seconds accumulated since the last count-up step in Update.
    /// </summary>
    float AddTime;
    //卡片升级特效配置
    string leveleffectConfig = "S,1/1/1,0.5&P,0/244/0,0.3";



    void Awake()
    {
        TitleBG = transform.Find("TitleBG").GetComponent<RectTransform>();
        LastScore = transform.Find("LastScore").GetComponent<Text>();
        NowScore = transform.Find("Score").GetComponent<Text>();
        DescObj = transform.Find("DescObj").gameObject;
        Confirm = transform.Find("Confirm").GetComponent<Button>();
        WordNum = DescObj.transform.Find("Desc4").GetComponent<Text>();
        SentenceNum = DescObj.transform.Find("Desc5").GetComponent<Text>();
        ReadNum = DescObj.transform.Find("Desc6").GetComponent<Text>();
        Confirm.onClick.AddListener(OnClickConfirm);
        // Must follow the lookups above, since it touches each object they found.
        InitState();
    }

    //报告数据
    public void SetInfo(System.Action closeCallBack, JObject info, bool isUnit = false)
    {
        CloseCallBack = closeCallBack;
        Score = (int)info["last_score"];
        CurScore = (int)info["current_score"];
        Singleton<UserDataManageModel>.Instance.Book_UserData29(CurScore.ToString());
        LastScore.text = Score.ToString();
        NowScore.text = CurScore.ToString();
        

        // isUnit picks the unit_ counts over the zip_ counts; only the word and sentence lines
        // differ, and the reading count always comes from current_reading_times.
        if (isUnit)
        {
            WordNum.text = "共学" + (string)info["unit_word_num"] + "个单词";
            SentenceNum.text = "共学" + (string)info["unit_sentence_num"] + "个句子";
        }
        else
        {
            WordNum.text = "共学" + (string)info["zip_word_num"] + "个单词";
            SentenceNum.text = "共学" + (string)info["zip_sentence_num"] + "个句子";
        }
        ReadNum.text = "第" + (string)info["current_reading_times"] + "次完成该绘本";

        // Score and CurScore must already be set here, because the count-up in Update reads them.
        ShowEffect();
    }

    void OnClickConfirm()
    {
        // Resets the shared score to 100 and restarts the reading timer for the next round.
        Singleton<SchoolReportModel>.Instance.CurScore = 100f;
        SingletonMonoBehaviour<PerformanceController>.Instance.startReadTime = Time.realtimeSinceStartup;
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.SchoolReportNewUI);
        // The scanner scene loads only when every chapter of the current book has a completion
        // entry and the book is a unit read; the close callback still runs afterward in both
        // cases.
        if (Singleton<PageNumModel>.Instance.PageCompleteStateDic.Count == GlobalVars.currReadBook.ChapterDic.Count && GlobalVars.currReadBook.feature == GlobalVars.UNITREAD)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
        }
        if (CloseCallBack != null)
        {
            CloseCallBack.Invoke();
        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {
        InitState();
        SingletonMonoBehaviour<PerformanceController>.Instance.IsUnitScoreShowEnd = true;
    }

    void InitState()
    {
        LastScore.gameObject.SetActive(false);
        NowScore.gameObject.SetActive(false);
        for (int i = 0; i < DescObj.transform.childCount; i++)
        {
            DescObj.transform.GetChild(i).gameObject.SetActive(false);
        }
        IsShowNewScore = false;
        // Scale zero hides the title base until TitleBGEffect grows it to 1.5.
        TitleBG.localPosition = Vector3.zero;
        TitleBG.localScale = Vector3.zero;
        Confirm.gameObject.SetActive(false);
    }

    void ShowEffect()
    {
        LastScore.text = Score.ToString();
        LastScore.gameObject.SetActive(true);
        StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.5f);
        NowScoreEft();
    }

    void NowScoreEft()
    {
        // The new-score text starts at the old score; Update then counts it up to CurScore.
        NowScore.text = Score.ToString();
        NowScore.gameObject.SetActive(true);
        IsShowNewScore = true;

    }

    void TitleBGEffect()
    {
        TitleBG.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1f).OnComplete(LevelScaleEffectEnd);
    }

    void LevelScaleEffectEnd()
    {
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImage(TitleBG.GetComponent<Image>());
        SingletonMonoBehaviour<ImageEffectManager>.Instance.EffectDataAnalysis(leveleffectConfig);
        // TitleBGEnd is chained only when the effect manager built a sequence; without one, the
        // sound, description lines and confirm button never appear.
        if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(TitleBGEnd);
        }

    }

    void TitleBGEnd()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack("Audio/pengzhuang", AudioEnd);
        StartCoroutine(ShowDesc());
    }

    void AudioEnd()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/Game_win", false);
    }

    void Update()
    {
        // Holding B restarts the score reveal on every frame it is held, and holding A resets the
        // panel.
        if (Input.GetKey(KeyCode.B))
        {
            ShowEffect();
        }
        if (Input.GetKey(KeyCode.A))
        {
            InitState();
        }

        if (IsShowNewScore)
        {
            
            // At 60 fps each frame adds about 0.0167 s, so AddTime passes 0.03 after two frames
            // and the third frame adds a point; going from 60 to 80 takes about 60 frames, one
            // second.
            if (AddTime <= 0.03f)
            {
                AddTime += Time.deltaTime;
            }
            else
            {
                if (Score < CurScore)
                {
                    Score++;
                    NowScore.text = Score.ToString();
                    AddTime = 0;
                }
                else
                {
                    // Reached once Score equals CurScore; if the new score is not above the old
                    // one, this happens on the first step and the title effect starts almost at
                    // once.
                    IsShowNewScore = false;
                    AddTime = 0;
                    TitleBGEffect();
                }
            }
        }
    }

    // 描述动画
    IEnumerator ShowDesc(int index = 0)
    {
        // Each call reveals one child, waits 0.3 s and starts a fresh coroutine for the next
        // index; with three children the confirm button shows about 0.9 s after the first line.
        if (index < DescObj.transform.childCount)
        {
            DescObj.transform.GetChild(index).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            index++;
            StartCoroutine(ShowDesc(index));
        }
        else
        {
            Confirm.gameObject.SetActive(true);
        }
    }
}
