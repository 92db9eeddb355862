/*
 * Drives the reading-record screen. Each time it is enabled, it requests the summary statistics
 * and the first page of records; when it is disabled, it hides the per-day minute labels on the
 * chart. BaseInfoCallBack fills FamilyReadModel.DateData, plots one point per slot in
 * draw2DUILine.listPoints with its date and minutes, and lays out the totals. MsgInfoCallBack
 * resets and refills the record list and starts the scroll list, while UpdateMsgInfo appends later
 * pages for ReadPullToMore. IsGetData stays false while a record request is outstanding.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Newtonsoft.Json.Linq;

public class FamilyReadView : MonoBehaviour
{
    private GameObject ScrollView;
    private GameObject BG;
    public DataSourceMgr dataSourceMgr;
    public ReadPullToMore readPullToMore;
    private RectTransform Content;

    private GameObject ReadBaseInfo;
    private Text ReadTimeDesc;
    private Text Hour;
    private Text HourDesc;
    private Text Minute;
    private Text MinuteDesc;
    private Text ReadBookDesc;
    private Text BookNum;
    private Text BookDesc;
    private Text ReadDayDesc;
    private Text Day;
    private Text DayDesc;

    private Text ReadRank;
    private GameObject ReadNoRank;
    private Button RankDetails;

    private Button Return;

    /// <summary>
    /// Cleared before every record request and set only after a reply parses, so a reply that fails
    /// to parse leaves it false.
    /// </summary>
    public bool IsGetData = false;

    private Draw2DUILine draw2DUILine;

    private GameObject ImageDate;

    /// <summary>
    /// The largest daily use_time reported by the server; chart points are scaled so that this
    /// value reaches height 280.
    /// </summary>
    private float MaxTimeValue = 0;

    private void Awake()
    {
        readPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<ReadPullToMore>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        Content = readPullToMore.transform.Find("Viewport/Content").GetComponent<RectTransform>();

        ReadBaseInfo = transform.Find("ReadBaseInfo").gameObject;
        ImageDate = ReadBaseInfo.transform.Find("Image").gameObject;
        ReadTimeDesc = ReadBaseInfo.transform.Find("ReadTimeDesc").GetComponent<Text>();
        Hour = ReadTimeDesc.transform.Find("Hour").GetComponent<Text>();
        HourDesc = ReadTimeDesc.transform.Find("HourDesc").GetComponent<Text>();
        Minute = ReadTimeDesc.transform.Find("Minute").GetComponent<Text>();
        MinuteDesc = ReadTimeDesc.transform.Find("MinuteDesc").GetComponent<Text>();
        ReadBookDesc = ReadBaseInfo.transform.Find("ReadBookDesc").GetComponent<Text>();
        BookNum = ReadBookDesc.transform.Find("BookNum").GetComponent<Text>();
        BookDesc = ReadBookDesc.transform.Find("BookDesc").GetComponent<Text>();
        ReadDayDesc = ReadBaseInfo.transform.Find("ReadDayDesc").GetComponent<Text>();
        Day = ReadDayDesc.transform.Find("Day").GetComponent<Text>();
        DayDesc = ReadDayDesc.transform.Find("DayDesc").GetComponent<Text>();

        ReadRank = ReadBaseInfo.transform.Find("ReadRank/Rank").GetComponent<Text>();
        ReadNoRank = ReadBaseInfo.transform.Find("ReadRank/NORank").gameObject;
        RankDetails = ReadBaseInfo.transform.Find("ReadRank/details").GetComponent<Button>();
        Return = transform.Find("TitleBG/Return").GetComponent<Button>();

        draw2DUILine = transform.Find("Draw2DLineGraphCanvas").GetComponent<Draw2DUILine>();
        RankDetails.onClick.AddListener(OnClickRankDetails);
        Return.onClick.AddListener(OnClickReturn);

        // Stores this view in the model so that code holding FamilyReadModel can reach it.
        Singleton<FamilyReadModel>.Instance.familyReadView = this;
    }

    /// <summary>
    /// Hides the "minute" label under every child of the date strip. BaseInfoCallBack shows again
    /// only the labels that have data, so labels from a previous visit do not linger.
    /// </summary>
    private void InitTimeState() {
        for (int i = 0; i < ImageDate.transform.childCount; i++)
        {
           ImageDate.transform.GetChild(i).transform.Find("minute").gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        GetBaseInfo();
        GetMsgInfo();

        Singleton<FamilyRankModel>.Instance.IsFindSelf = true;
        Singleton<FamilyTotalRankModel>.Instance.IsFindSelf = true;
    }


    private void OnDisable()
    {
        InitTimeState();
    }

    #region 阅读信息
    private void GetBaseInfo()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getReadingRecordsForIndexToServer(BaseInfoCallBack);
    }
    private void BaseInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("阅读基本数据=="+str);

        // DateData is cleared before parsing, so a reply that fails to parse leaves it empty.
        Singleton<FamilyReadModel>.Instance.DateData.Clear();
        JObject infoValues = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (infoValues != null)
        {
            int TotalTime = infoValues["info"]["total_time"].Value<int>();
            int TotalBook = infoValues["info"]["total_zip_num"].Value<int>();
            int LongDay = infoValues["info"]["longest_continue_reading_days"].Value<int>();
            int Rank = infoValues["info"]["total_ranking"].Value<int>();

            ReadRank.text = Rank.ToString();

            // A rank of zero or less shows the NORank placeholder instead of the number.
            if (Rank > 0)
            {
                ReadRank.gameObject.SetActive(true);
                ReadNoRank.SetActive(false);
            }
            else
            {
                ReadRank.gameObject.SetActive(false);
                ReadNoRank.SetActive(true);
            }

            MaxTimeValue = infoValues["info"]["use_time_max"].Value<float>();

            // Copies each use_time_list entry into DateData in server order; entry i is plotted at
            // chart slot i.
            for (int i = 0; i < infoValues["info"]["use_time_list"].Value<JArray>().Count;i++) {
                Singleton<FamilyReadModel>.Instance.DateData.Add(infoValues["info"]["use_time_list"][i].Value<JObject>());
            }


            // Chart slot i sits at x = i*100+50, so slot 0 is at 50 and slot 3 at 350. Slots
            // beyond the data stay at y 0 and keep their old date text, and so does every slot
            // when MaxTimeValue is not positive.
            for (int i = 0; i < draw2DUILine.listPoints.Count;i++) {

                float PointX = i * 100+50;

                float PointY = 0;
                if (MaxTimeValue > 0)
                {
                    if (i < Singleton<FamilyReadModel>.Instance.DateData.Count)
                    {
                        ImageDate.transform.GetChild(i).GetComponent<Text>().text = Singleton<FamilyReadModel>.Instance.DateData[i]["date"].Value<string>();
                        // An entry whose use_time text matches the text of MaxTimeValue is pinned
                        // at the top height of 280. Other positive values scale linearly: use_time
                        // 30 with a maximum of 60 gives 30 / (60/280) = 140.
                        if ((Singleton<FamilyReadModel>.Instance.DateData[i]["use_time"]).ToString() == MaxTimeValue.ToString())
                        {
                            PointY = 280;

                        }else if (Singleton<FamilyReadModel>.Instance.DateData[i]["use_time"].Value<float>() > 0)
                        {
                            PointY = Singleton<FamilyReadModel>.Instance.DateData[i]["use_time"].Value<float>() / (MaxTimeValue / 280);
                        }
                        else {
                            PointY = 0;
                        }
                    }
                }

                draw2DUILine.listPoints[i] = new Vector2(PointX, PointY);

                // The minute label is shown only for slots that have data, and it sits 70 units
                // above its point.
                Text t = ImageDate.transform.GetChild(i).transform.Find("minute").GetComponent<Text>();

                if (i < Singleton<FamilyReadModel>.Instance.DateData.Count) {
                    t.text = Singleton<FamilyReadModel>.Instance.DateData[i]["use_time"].Value<string>() + "分钟";
                    t.rectTransform.localPosition = new Vector3(0, PointY + 70,0);
                    t.gameObject.SetActive(true);
                }

           }
            // TotalTime is multiplied by 60 before it is split into hours and minutes; for
            // example, 135 becomes 8100, which gives 2 hours and 15 minutes.
            Hour.text = GetHourTime(TotalTime * 60).ToString();
            Minute.text = GetMinuteTime(TotalTime * 60).ToString();
            // Each unit label is placed 7 units to the right of the preferred width of the text
            // before it, so the row reflows as the numbers change length. This chain must run
            // after the texts are set, so that preferredWidth reflects the new values.
            HourDesc.rectTransform.localPosition = new Vector3(Hour.rectTransform.localPosition.x + Hour.preferredWidth + 7, HourDesc.rectTransform.localPosition.y, HourDesc.rectTransform.localPosition.z);
            Minute.rectTransform.localPosition = new Vector3(HourDesc.rectTransform.localPosition.x + HourDesc.preferredWidth + 7, Minute.rectTransform.localPosition.y, Minute.rectTransform.localPosition.z);
            MinuteDesc.rectTransform.localPosition = new Vector3(Minute.rectTransform.localPosition.x + Minute.preferredWidth + 7, MinuteDesc.rectTransform.localPosition.y, MinuteDesc.rectTransform.localPosition.z);
            BookNum.text = (TotalBook).ToString();
            BookDesc.rectTransform.localPosition = new Vector3(BookNum.rectTransform.localPosition.x + BookNum.preferredWidth + 7, BookDesc.rectTransform.localPosition.y, BookDesc.rectTransform.localPosition.z);
            Day.text = LongDay.ToString();
            DayDesc.rectTransform.localPosition = new Vector3(Day.rectTransform.localPosition.x + Day.preferredWidth + 7, DayDesc.rectTransform.localPosition.y, DayDesc.rectTransform.localPosition.z);
        }
    }
    #endregion

    #region 阅读消息列表

    /// <summary>
    /// Starts a fresh listing. The record list and hidden-date indices are cleared before the
    /// request, so rows rebuilt from the reply begin their date grouping anew.
    /// </summary>
    private void GetMsgInfo(int page_no = 1)
    {
        IsGetData = false;
        Singleton<FamilyReadModel>.Instance.MsgInfoList.Clear();
        Singleton<FamilyReadModel>.Instance.HideTimeIndex.Clear();
        SingletonMonoBehaviour<NetManager>.Instance.getReadingRecordsToServer(page_no,MsgInfoCallBack);
    }

    private void MsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("阅读列表数据==" + str);
        JObject infoValues = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (infoValues != null)
        {
            IsGetData = true;
            Singleton<FamilyReadModel>.Instance.GetMsgDataList(infoValues["info"].Value<JArray>());

            // The scroll list is initialised and ReadPullToMore enabled only when at least one
            // record exists; with no records, the list is left uninitialised.
            dataSourceMgr.mTotalDataCount = Singleton<FamilyReadModel>.Instance.MsgInfoList.Count;
            Debug.Log("阅读列表数量="+dataSourceMgr.mTotalDataCount);
            if (dataSourceMgr.mTotalDataCount > 0)
            {
                dataSourceMgr.Init();
                readPullToMore.enabled = true;
            }
        }
    }

    /// <summary>
    /// Requests a further page without clearing anything, so GetMsgDataList appends the new records
    /// to the current ones.
    /// </summary>
    public void UpdateMsgInfo(int pageno)
    {
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.getReadingRecordsToServer(pageno,UpdateMsgInfoCallBack);
    }
    private void UpdateMsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("更新消息列表数据==" + str);
        JObject infoValues = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (infoValues != null)
        {
            // mLoadMoreCount is the size of the returned page before duplicates are removed, so it
            // can exceed the number of rows actually added.
            readPullToMore.mLoadMoreCount = infoValues["info"].Value<JArray>().Count;
            Singleton<FamilyReadModel>.Instance.GetMsgDataList(infoValues["info"].Value<JArray>());
            IsGetData = true;
        }
    }
    #endregion

    private int GetHourTime(int time)
    {
        return time / 3600;

    }
    /// <summary>
    /// Together with GetHourTime, splits a count of seconds into whole hours and the minutes left
    /// over; 8100 gives 2 and 15.
    /// </summary>
    private int GetMinuteTime(int time)
    {
        int hour = time / 3600;
        return (time - hour * 3600) / 60;

    }

    private void OnClickRankDetails()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPanelID.FamilyRankList);
    }


    private void OnClickReturn()
    {
        // Return deletes this panel rather than just hiding it.
        Singleton<PanelManager>.Instance.DeletePanel((int)UIPanelID.FamilyReadView);
    }

}
