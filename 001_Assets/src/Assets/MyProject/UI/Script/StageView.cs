/*
 * Shows a fixed row of stage markers filled from server data and tracks which stage is selected.
 * OnEnable requests the stage book; its callback records the current stage id and passes the stage
 * array to SetStageInfo, which shows one child of StageObj per entry and attaches a StageItemInfo
 * to each. Public methods take 1-based stage numbers that map to child index stage - 1. Completing
 * a stage saves it to the server and animates its marker; when that animation ends, the next
 * marker is unlocked. Clicks on markers come back through UnlockClick and LockClick.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StageView : MonoBehaviour
{
    /// <summary>
    /// Parent whose children are the stage markers. Their order sets both the data index and the
    /// 1-based stage number.
    /// </summary>
    private Transform StageObj;

    /// <summary>
    /// Number of markers shown by the last SetStageInfo call. It bounds the unlock and selection
    /// loops.
    /// </summary>
    private int CurDataCount;

    private JObject JInfo;
    /// <summary>
    /// Current stage id from the most recent successful stage-book fetch.
    /// </summary>
    public string CurStageId;
    public System.Action<string> OnSelectCallback;
    void Awake()
    {
        StageObj = transform.Find("StageObj");

    }

    /// <summary>
    /// Hides every marker, then shows one per data entry. With 5 children and 3 entries, children
    /// 0–2 are shown and 3–4 stay hidden. If there are more entries than children, only an error is
    /// logged and every marker stays hidden.
    /// </summary>
    public void SetStageInfo(JArray Info)
    {
        CurDataCount = Info.Count;
        int childCount = StageObj.childCount;
        //隐藏所有点
        for (int i = 0; i < childCount; i++)
        {
            StageObj.GetChild(i).gameObject.SetActive(false);
        }
        //显示CurDataCount个数量的点
        if (CurDataCount <= childCount)
        {
            for (int i = 0; i < CurDataCount; i++)
            {
                Transform stageT = StageObj.GetChild(i);
                stageT.gameObject.SetActive(true);
                StageItemInfo cloneInfo = stageT.GetComponent<StageItemInfo>();
                if (cloneInfo == null)
                {
                    cloneInfo = stageT.gameObject.AddComponent<StageItemInfo>();
                }
                // Each item gets its 0-based position, its entry and this view, so its clicks can
                // call UnlockClick or LockClick.
                cloneInfo.SetInfo(i, Info[i].Value<JObject>(), this);
            }
        }
        else
        {
            Debug.LogError("数据数量超过实际数量");
        }
    }

    void OnEnable()
    {
        // The data is requested again on every enable, so the markers reflect the server each time
        // the view opens.
        NetManager.Instance.GetStageBookToServer(StageInfoCallback);
    }

    void StageInfoCallback(string str)
    {
        Debug.Log("当前信息===" + str);
        JObject Jo = MethodManager.Instance.ToJObject(str);
        // If the response does not parse, the markers keep their previous state.
        if (Jo != null)
        {
			JInfo = Jo["info"].Value<JObject>();
            CurStageId = JInfo["current_stage_id"].Value<string>();
            SetStageInfo(JInfo["stage_info"].Value<JArray>());
        }
    }

    void Update()
    {
        if (Application.isEditor && Input.GetKeyDown(KeyCode.B))//调试键：只在编辑器里
        {
            // Stage 1 maps to the first marker.
            ShowStageComplete(1);
        }
    }

    #region 选择页面
    public void SetStageIcon(int stage, Sprite unlocksprite, Sprite locksprite)
    {
        StageItemInfo stageItemInfo = GetStageInfo(stage);
        if (stageItemInfo != null)
        {
            stageItemInfo.SetStageIcon(unlocksprite, locksprite);
        }
    }
    #endregion

    #region 游戏页面关卡
    /// <summary>
    /// Takes a 1-based stage. It records the score, saves the stage's id to the server, then plays
    /// the marker's completion effect, which ends by calling ShowNextStageState.
    /// </summary>
    public void ShowStageComplete(int stage)
    {
        Singleton<UserDataManageModel>.Instance.Score_UserData5(stage.ToString());

        NetManager.Instance.SaveStageBookToServer(GetStageId(stage), SaveInfoCallBack);
        StageItemInfo stageItemInfo = GetStageInfo(stage);
        if (stageItemInfo != null)
        {
            stageItemInfo.ShowStageComplete(ShowNextStageState);
        }

    }

    void SaveInfoCallBack(string str)
    {
        // This local JInfo shadows the field, so a save response never changes the stage data held
        // by the view.
        JObject JInfo = JsonConvert.DeserializeObject<JObject>(str);
        if(JInfo["errorcode"].Value<int>() == 0)
        {
            string maintaincode = JInfo["maintaincode"].Value<string>();
            if (maintaincode != "0")
            {
                string maintain_notice = JInfo["maintain_notice"].Value<string>();
                string maintain_publisher = JInfo["maintain_publisher"].Value<string>();
                string maintain_publish_time = JInfo["maintain_publish_time"].Value<string>();
                // Codes other than "0", "1" and "2" are read but open nothing.
                if (maintaincode == "1" || maintaincode == "2")
                {
                    Singleton<NoticeModel>.Instance.OpenNotice(maintaincode, maintain_notice, maintain_publisher, maintain_publish_time);
                }
            }
        }
    }

    void ShowNextStageState(int stage)
    {
        // Unlocks the following marker only while it is still within the shown data. With 3
        // entries, completing stage 2 unlocks stage 3, and completing stage 3 does nothing.
        if (stage + 1 <= CurDataCount)
        {
            StageItemInfo stageItemInfo = GetStageInfo(stage + 1);
            stageItemInfo.ShowUnlockState();
        }
    }
    #endregion
    StageItemInfo GetStageInfo(int stage)
    {
        return StageObj.GetChild(stage - 1).GetComponent<StageItemInfo>();
    }

    string GetStageId(int stage)
    {
        return StageObj.GetChild(stage - 1).GetComponent<StageItemInfo>().StageId;
    }

    /// <summary>
    /// Highlights every shown marker whose id matches and clears the rest, so duplicate ids would
    /// all be highlighted.
    /// </summary>
    void UpdateSelectState(string stageId)
    {
        for (int i = 0; i < CurDataCount; i++)
        {
            StageItemInfo stageItemInfo = StageObj.GetChild(i).GetComponent<StageItemInfo>();
            if (stageItemInfo.StageId == stageId)
            {
                stageItemInfo.ShowSelectState();
            }
            else
            {
                stageItemInfo.HideSelectState();
            }
        }
    }

    public void UnlockClick(string stageId)
    {

        Debug.Log("当前点击解锁状态ID=" + stageId);
        // The listener is told first, and the highlight is updated after it.
        if (OnSelectCallback != null)
        {
            OnSelectCallback(stageId);
        }
        UpdateSelectState(stageId);
    }

    /// <summary>
    /// A locked marker only shows a message. The selection does not change.
    /// </summary>
    public void LockClick(string stageId)
    {
        Debug.Log("当前点击未解锁状态ID=" + stageId);
        MethodManager.Instance.OpenErrorInfo("不要着急，你还没有学到这里哦");
    }
}
