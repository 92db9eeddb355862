/*
 * Drives the end-of-unit score panel. SetInfo picks which buttons appear from reading progress,
 * clamps and shows the score from SchoolReportModel, formats elapsed time from
 * PerformanceController, passes the score text to UserDataManageModel, and fills the word,
 * sentence and read-count fields from the received JSON. Continue, Exit and End all mark the score
 * display as finished, reset the score to 100 and restart the read timer before closing the panel.
 * Exit and End also load the scanner scene.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Core;

public class UnitScoreView : MonoBehaviour
{
    //打分结束回调事件
    private Action CloseCallBack;
    //人物等级
    private Text Score;
    //描述
    private Text Desc;
    private Text chapterText;
    //继续阅读
    private Button Continue;
    //关闭界面
    private Button Exit;

    private Button End;

    private Text WordNum;

    private Text SentenceNum;

    private Text ReadBookNum;

    private void Awake()
    {
        Score = transform.Find("Score").GetComponent<Text>();
        Desc = transform.Find("Desc").GetComponent<Text>();
        chapterText = transform.Find("Desc1").GetComponent<Text>();
        Continue = transform.Find("Continue").GetComponent<Button>();
        Exit = transform.Find("Exit").GetComponent<Button>();
        WordNum = transform.Find("Desc4/num").GetComponent<Text>();
        SentenceNum = transform.Find("Desc5/num").GetComponent<Text>();
        ReadBookNum = transform.Find("Desc6/num").GetComponent<Text>();
        End = transform.FindChild("End").GetComponent<Button>();

        Continue.onClick.AddListener(OnClickContinue);
        Exit.onClick.AddListener(OnClickExit);
        End.onClick.AddListener(OnClickEnd);
    }

    /// <summary>
    /// Hides all three buttons whenever the panel is disabled, so the next SetInfo decides afresh
    /// which ones to show.
    /// </summary>
    private void OnDisable()
    {
        Continue.gameObject.SetActive(false);
        Exit.gameObject.SetActive(false);
        End.gameObject.SetActive(false); ;
    }

    //获得信息
    public void SetInfo(JObject jInfo)
    {
        // When the completed-page dictionary holds as many entries as the current book has
        // chapters, only End is shown; otherwise Continue and Exit are.
        if (Singleton<PageNumModel>.Instance.PageCompleteStateDic.Count == GlobalVars.currReadBook.ChapterDic.Count)
        {
            EndState();
        }
        else
        {
            InitState();
        }

        // Scores below 40 are raised to 40 and stored back into the model. The int cast then
        // truncates, so 32.5 shows as 40 and 87.9 as 87.
        if (Singleton<SchoolReportModel>.Instance.CurScore < 40)
        {
            Singleton<SchoolReportModel>.Instance.CurScore = 40;
        }

        Score.text = ((int)Singleton<SchoolReportModel>.Instance.CurScore).ToString();
        Desc.text = "练习正确率： " + Singleton<SchoolReportModel>.Instance.GetCorrectRate() + "\n练习总耗时： " + GetTime();
        Singleton<UserDataManageModel>.Instance.Book_UserData28(Score.text);

        WordNum.text = jInfo["unit_word_num"].Value<string>();
        SentenceNum.text = jInfo["unit_sentence_num"].Value<string>();
        ReadBookNum.text = jInfo["current_reading_times"].Value<string>();
    }

    private string GetTime()
    {
        // Splits the elapsed reading seconds into minutes and seconds, with hours folded back into
        // minutes. For 3725 s: hour 1, minute (3725 - 3600) / 60 = 2, second 5, giving "62'5''".
        int hour = (int)SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() / 3600;
        int minute = (int)(SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() - hour * 3600) / 60;
        int second = (int)(SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() - hour * 3600 - minute * 60);
        return (hour * 60 + minute) + "'" + second + "''";
    }

    //继续阅读
    private void OnClickContinue()
    {
        // Resets the score to 100 and restarts the reading timer, so timing starts again from this
        // moment.
        SingletonMonoBehaviour<PerformanceController>.Instance.IsUnitScoreShowEnd = true;
        Singleton<SchoolReportModel>.Instance.CurScore = 100f;
        SingletonMonoBehaviour<PerformanceController>.Instance.startReadTime = Time.realtimeSinceStartup;//记录当前时间
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.UnitScoreUI);
    }

    //关闭界面
    private void OnClickExit()
    {
        SingletonMonoBehaviour<PerformanceController>.Instance.IsUnitScoreShowEnd = true;
        Singleton<SchoolReportModel>.Instance.CurScore = 100f;
        SingletonMonoBehaviour<PerformanceController>.Instance.startReadTime = Time.realtimeSinceStartup;//记录当前时间
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.UnitScoreUI);
        // Does the same reset and close as Continue, then loads the scanner scene.
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }

    private void InitState()
    {
        Continue.gameObject.SetActive(true);
        Exit.gameObject.SetActive(true);
        End.gameObject.SetActive(false);
    }

    private void EndState()
    {
        Continue.gameObject.SetActive(false);
        Exit.gameObject.SetActive(false);
        End.gameObject.SetActive(true);
    }

    /// <summary>
    /// End, shown by EndState, behaves exactly like Exit.
    /// </summary>
    private void OnClickEnd()
    {
        OnClickExit();
    }
}
