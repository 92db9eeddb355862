/*
 * Binds one row of the reading-record scroll list to the entry at its index in
 * FamilyReadModel.MsgInfoList. The row shows book name, reading duration, date and score, and its
 * details button opens the per-book ranking panel. Init must run before SetItemData, because it
 * looks up the child widgets and hooks up the button. Rows share FamilyReadModel.HideTimeIndex:
 * binding row i records i+1 when both rows have the same date, and each row hides its date label
 * if its own index is recorded. When rows are bound in ascending order, the date therefore shows
 * only on the first row of each same-date run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class FamilyReadItem : MonoBehaviour
{
    private RectTransform ContentRect;
    private Text Content;
    private Text DetailedTime;
    private Text Time;
    private Text Score;
    private Button details;

    private JObject MsgData;

    public int mItemDataIndex = -1;

    private string CurTime;
    private string NextTime;

    private string BookId;

    public void Init()
    {
        ContentRect = transform.Find("Content").GetComponent<RectTransform>();
        Content = ContentRect.transform.Find("ContentDesc").GetComponent<Text>();
        DetailedTime = ContentRect.transform.Find("DetailedTime").GetComponent<Text>();
        Time = ContentRect.transform.Find("Time").GetComponent<Text>();
        Score = ContentRect.transform.Find("Score").GetComponent<Text>();
        details = ContentRect.transform.Find("details").GetComponent<Button>();

        details.onClick.AddListener(OnClickDetails);
    }

    public void SetItemData(SuperScrollView.ItemData itemData, int itemIndex)
    {
        mItemDataIndex = itemIndex;
        // If the index is past the end of MsgInfoList, the row keeps the text and fields from its
        // previous binding, and only the date-grouping and TimeState steps run.
        if (itemIndex < Singleton<FamilyReadModel>.Instance.MsgInfoList.Count)
        {
            MsgData = Singleton<FamilyReadModel>.Instance.MsgInfoList[mItemDataIndex];
            Content.text = MsgData["book_name"].Value<string>();
            DetailedTime.text = GetTime(MsgData["use_time"].Value<int>());
            Time.text = MsgData["date"].Value<string>();
            CurTime = MsgData["date"].Value<string>();
            Score.text = MsgData["score"].Value<string>()+"分";

            BookId = MsgData["book_id"].Value<string>();

            // A score of zero or less hides the details button, the score and the duration, so an
            // unscored record shows only its title and date.
            if (MsgData["score"].Value<int>() > 0)
            {
                details.gameObject.SetActive(true);
                Score.gameObject.SetActive(true);
                DetailedTime.gameObject.SetActive(true);
            }
            else
            {
                details.gameObject.SetActive(false);
                Score.gameObject.SetActive(false);
                DetailedTime.gameObject.SetActive(false);
            }
        }

        // For example, if rows 3 and 4 have the same date string, binding row 3 adds 4 to
        // HideTimeIndex, and row 4 then hides its date when it is bound.
        if (mItemDataIndex + 1 < Singleton<FamilyReadModel>.Instance.MsgInfoList.Count)
        {
            NextTime = Singleton<FamilyReadModel>.Instance.MsgInfoList[mItemDataIndex + 1]["date"].Value<string>();
            if (CurTime.Equals(NextTime) && !Singleton<FamilyReadModel>.Instance.HideTimeIndex.Contains(mItemDataIndex + 1))
            {
                Singleton<FamilyReadModel>.Instance.HideTimeIndex.Add(mItemDataIndex + 1);
            }
        }


        TimeState();
    }

    private void OnClickDetails()
    {
        Debug.Log("排行详情：" + BookId + "===" + Content.text);
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPanelID.FamilyRankView);
        FamilyRankView rankView = ResManager.GetInstance().GetCompentForID<FamilyRankView>((int)UIPanelID.FamilyRankView);
        rankView.SetInfo(BookId,Content.text);
    }

    /// <summary>
    /// Formats a count of seconds as total minutes and seconds: 3725 gives hour 1, min 2 and sec 5,
    /// and returns "62'5''".
    /// </summary>
    private string GetTime(int time)
    {
        int hour = time / 3600;
        int min = (time - hour*3600)/60;
        int sec = time - (hour * 3600) - (min * 60);
        return (hour * 60 + min) + "'" + sec + "''";

    }

    private void TimeState()
    {
        bool isTimeHidden = false;
        for (int i = 0; i < Singleton<FamilyReadModel>.Instance.HideTimeIndex.Count; i++) {
            if (mItemDataIndex == Singleton<FamilyReadModel>.Instance.HideTimeIndex[i]) {
                isTimeHidden = true;
                break;
            }
        }

        if (isTimeHidden)
        {
            Time.gameObject.SetActive(false);
        }else{
            Time.gameObject.SetActive(true);
        }
    }

}
