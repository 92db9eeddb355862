/*
 * Shows the practice result. SetInfo raises the shared score to at least 40 and displays it with
 * the correct rate and elapsed time. It also sends the score to the server, stores it in user data
 * and fills the word, sentence and reading-count lines from the given strings. The server reply is
 * checked for a maintenance notice. Confirm closes the panel before running the caller's callback.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SchoolReportView : MonoBehaviour
{
    System.Action CloseCallBack;

    Text Score;

    Text Desc;

    Button Confirm;

    Text WordNum;

    Text SentenceNum;

    Text ReadBookNum;

    void Awake()
    {
        Score = transform.Find("Score").GetComponent<Text>();
        Desc = transform.Find("Desc").GetComponent<Text>();
        Confirm = transform.Find("Confirm").GetComponent<Button>();
        WordNum = transform.Find("Desc4").GetComponent<Text>();
        SentenceNum = transform.Find("Desc5").GetComponent<Text>();
        ReadBookNum = transform.Find("Desc6").GetComponent<Text>();
        Confirm.onClick.AddListener(OnClickConfirm);
    }

    public void SetInfo(System.Action closeCallBack, string wordnum = "", string sentencenum = "", string readbooknum = "")
    {
        CloseCallBack = closeCallBack;
        // A score of 25 is written back to the model as 40, so the server and user data also
        // receive 40.
        if (Singleton<SchoolReportModel>.Instance.CurScore < 40)
        {
            Singleton<SchoolReportModel>.Instance.CurScore = 40;
        }
        // The float score is truncated for display, so 87.9 shows as 87.
        Score.text = ((int)Singleton<SchoolReportModel>.Instance.CurScore).ToString();
        Desc.text = "练习正确率： " + Singleton<SchoolReportModel>.Instance.GetCorrectRate() + "\n练习总耗时： " + GetTime();
        SingletonMonoBehaviour<NetManager>.Instance.GetSaveScoreToServer((int)Singleton<SchoolReportModel>.Instance.CurScore, GetSaveScoreData);
        Singleton<UserDataManageModel>.Instance.Book_UserData28(Score.text);
        WordNum.text = "共学" + wordnum + "个单词";
        SentenceNum.text = "共学" + sentencenum + "个句子";
        ReadBookNum.text = "第" + readbooknum + "次完成该绘本";
    }

    string GetTime()
    {
        // endReadTIme is read once for each part; with 125 s elapsed, h is 0, m is 2 and s is 5,
        // giving "2分5秒".
        int h = (int)SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() / 3600;
        int m = (int)(SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() - h * 3600) / 60;
        int s = (int)(SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() - h * 3600 - m * 60);
        return m + "分" + s + "秒";
    }

    void OnClickConfirm()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.SchoolReportUI);
        if (CloseCallBack != null)
        {
            CloseCallBack.Invoke();
        }
    }

    void GetSaveScoreData(string jsonStr)
    {
        Debug.Log("保存分数结果==" + jsonStr);
        JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonStr);
        if ((int)jsonData["errorcode"] == 0)
        {
            string maintaincode = (string)jsonData["maintaincode"];
            // Only codes "1" and "2" open the notice; other nonzero codes are read and then left
            // unused.
            if (maintaincode != "0")
            {
                string notice = (string)jsonData["maintain_notice"];
                string publisher = (string)jsonData["maintain_publisher"];
                string publish_time = (string)jsonData["maintain_publish_time"];
                if (maintaincode == "1" || maintaincode == "2")
                {
                    Singleton<NoticeModel>.Instance.OpenNotice(maintaincode, notice, publisher, publish_time, false, null);
                }
            }
        }
    }
}
