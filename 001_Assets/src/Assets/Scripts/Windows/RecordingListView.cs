/*
 * Lists the user's recordings. Each time the panel is enabled, it asks NetManager for record info.
 * The reply handler parses the JSON, stores its "info" array in GlobalVars.recordList, and sizes
 * the loop grid to that array's length. The return button restores the AI view and the main
 * camera, then closes this panel through PanelManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class RecordingListView : MonoBehaviour
{
    Button ReturnBtn;

    UILoopGrid mUILoopGrid;

    private void Awake()
    {
        // Requires a direct child named "ReturnBtn" that has a Button, or Awake throws.
        ReturnBtn = transform.Find("ReturnBtn").GetComponent<Button>();

        mUILoopGrid = GetComponentInChildren<UILoopGrid>();

        ReturnBtn.onClick.AddListener(OnClickReturnBtn);
    }
    void OnEnable()
    {
        // Runs on every enable, not just the first, so reopening the panel always fetches a fresh
        // list.
        SingletonMonoBehaviour<NetManager>.Instance.GetRecordInfo(GetServerDataCall);
    }
    /// <summary>
    /// 关闭配音
    /// </summary>
    void OnClickReturnBtn()
    {
        SingletonMonoBehaviour<MethodManager>.Instance.OpenAI();

        SingletonMonoBehaviour<MethodManager>.Instance.MainCameraState(true);

        Singleton<PanelManager>.Instance.ClosePanel((int)E_PanelType.RecordingListView);
    }

    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jObject = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(text);

        // A reply that does not parse to an object is ignored, and the grid keeps its previous
        // size.
        if (jObject != null)
        {
            JArray recordListInfo = jObject["info"].Value<JArray>();

            GlobalVars.recordList = recordListInfo;

            ShowRecordListInfo(recordListInfo);
        }
    }
    void ShowRecordListInfo(JArray recordListInfo)
    {
        DebugLogManager.DebugInfo("配音列表數量："+ recordListInfo.Count);
        // Only the item count is given to the grid here.
        mUILoopGrid.Initialize(recordListInfo.Count);

    }
}
