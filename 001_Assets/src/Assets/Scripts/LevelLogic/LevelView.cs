/*
 * The level list screen. Each time it is enabled, it requests the level list from the server. On
 * success it shows any maintenance notice and stores the "info" array in GlobalVars.levelBookList.
 * It then sizes the loop grid from the entry count and binds every existing grid child to the
 * entry with the same index. The return button restarts the AR scan and closes this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class LevelView : MonoBehaviour
{
    private Button ReturnBtn;
    private UILoopGrid mUILoopGrid;
    private CoverScanController coverScanController;

    void Awake()
    {
        ReturnBtn = transform.Find("ReturnBtn").GetComponent<Button>();
        mUILoopGrid = transform.GetComponentInChildren<UILoopGrid>();
        // Found by name when the panel wakes; the scene must contain an object named ARCamera with
        // a CoverScanController.
        coverScanController = GameObject.Find("ARCamera").GetComponent<CoverScanController>();
        ReturnBtn.onClick.AddListener(OnClickReturnBtn);
    }

    void OnEnable()
    {
        //获取关卡列表
        SingletonMonoBehaviour<NetManager>.Instance.GetLevelListInfo(GetServerDataCall);
    }

    void OnDisable()
    {
        // Closing this panel also closes panel 999.
        Singleton<PanelManager>.Instance.ClosePanel(999);
    }

    void OnClickReturnBtn()
    {
        coverScanController.OpenVoidARBehaviour();
        coverScanController.StartMatch();
        SingletonMonoBehaviour<MethodManager>.Instance.OpenAI();
        SingletonMonoBehaviour<MethodManager>.Instance.MainCameraState(true, false);
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.LevelUI);
    }

    void ShowBookListInfo(JArray bookListInfo)
    {
        DebugLogManager.DebugInfo("Book列表數量：" + bookListInfo.Count);
        // Only the first argument comes from the data: the number of entries.
        mUILoopGrid.Initialize(bookListInfo.Count, 2, 45, 45, 4);
    }

    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jObj = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(text);
        if ((int)jObj["errorcode"] != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jObj["msg"]);
            return;
        }

        //维护信息
        string maintainCode = (string)jObj["maintaincode"];
        // "0" means no maintenance. Only "1" and "2" open the notice; any other non-zero code is
        // read but shows nothing.
        if (maintainCode != "0")
        {
            string maintainNotice = (string)jObj["maintain_notice"];
            string maintainPublisher = (string)jObj["maintain_publisher"];
            string maintainPublishTime = (string)jObj["maintain_publish_time"];
            if (maintainCode == "1" || maintainCode == "2")
            {
                Singleton<NoticeModel>.Instance.OpenNotice(maintainCode, maintainNotice, maintainPublisher, maintainPublishTime);
            }
        }

        JArray levelList = (JArray)jObj["info"];
        // Stored globally first, because LevelInfoItem.UpdateItem reads entries from
        // GlobalVars.levelBookList by index.
        GlobalVars.levelBookList = levelList;
        ShowBookListInfo(levelList);
        UpdateData();
    }

    void UpdateData()
    {
        // Child i is bound to entry i. Every grid child must carry a LevelInfoItem, and the list
        // must hold at least as many entries as there are children, or the lookup fails.
        int numCount = this.mUILoopGrid.transform.childCount;

        for(int i=0; i < numCount; i++)
        {
            Transform trans = mUILoopGrid.transform.GetChild(i);
            LevelInfoItem mLevelInfoItem = trans.GetComponent<LevelInfoItem>();
            mLevelInfoItem.UpdateItem(i);
        }
    }
}
