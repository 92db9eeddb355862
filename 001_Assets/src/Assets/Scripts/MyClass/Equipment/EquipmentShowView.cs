using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 17 ("UI_EquipmentShow"): the child's wardrobe. The props the user owns (GETUSERPACK) on an equipment and a
/// pet tab, worn ones marked; a tap tries one on the avatar (EquipmentInfoItem) and the new dress is sent.
/// </summary>
public class EquipmentShowView : MonoBehaviour {

    Button ReturnBtn;
    Button EquipmentBtn;
    GameObject EquipmentClickBtn;
    Button PetBtn;
    GameObject PetClickBtn;
    UILoopGrid mUILoopGrid;

    bool curIsEqu = true;

    void Awake() {
        ReturnBtn = transform.Find("ReturnBtn").GetComponent<Button>();
        EquipmentBtn = transform.Find("BG1/EquipmentBtn").GetComponent<Button>();
        EquipmentClickBtn = transform.Find("BG1/EquipmentClickBtn").gameObject;
        PetBtn = transform.Find("BG1/PetBtn").GetComponent<Button>();
        PetClickBtn = transform.Find("BG1/PetClickBtn").gameObject;
        mUILoopGrid = transform.GetComponentInChildren<UILoopGrid>();

        // The model gets the note, the avatar and this view, so UpdateEquState and the try-on can
        // reach them.
        EquipmentInfoModel model = Singleton<EquipmentInfoModel>.Instance;
        model.PromptText = transform.Find("PromptText").gameObject;
        model.spineTool = transform.GetComponentInChildren<SpineTool>();
        model.EquView = this;

        ReturnBtn.onClick.AddListener(OnClickReturn);
        EquipmentBtn.onClick.AddListener(() => ShowTab(true));
        PetBtn.onClick.AddListener(() => ShowTab(false));
    }

    void OnEnable() {
        // The note stays hidden until the reply shows whether a tab is empty.
        Singleton<EquipmentInfoModel>.Instance.PromptText.SetActive(false);
        // The equipment tab comes first. UserInfo left from an earlier opening is shown until the
        // new reply comes.
        ShowTab(true);
        SingletonMonoBehaviour<NetManager>.Instance.GetUserPropInfo(GetServerDataCall);
    }

    void OnClickReturn() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.EquipmentShowUI);
    }

    //the user's props came: what is worn is read afresh from them
    void GetServerDataCall(string text) {
        JObject jo = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(text);
        // A null reply keeps the earlier UserInfo and the props worn.
        if (jo == null) {
            return;
        }
        Singleton<EquipmentInfoModel>.Instance.UserInfo = jo;
        // The worn props are cleared before the redraw, so they come only from the new reply.
        Singleton<EquipmentInfoModel>.Instance.ClearChangeDic();
        // The tab the user is on stays, since it may have changed while waiting.
        ShowTab(curIsEqu);
    }

    void ShowTab(bool isEquip) {
        curIsEqu = isEquip;
        EquipmentBtn.gameObject.SetActive(!isEquip);
        EquipmentClickBtn.SetActive(isEquip);
        PetBtn.gameObject.SetActive(isEquip);
        PetClickBtn.SetActive(!isEquip);
        EquipmentInfoModel model = Singleton<EquipmentInfoModel>.Instance;
        model.CurIsEquip = isEquip;
        // Before the first reply, only the buttons change.
        if (model.UserInfo == null) {
            return;
        }
        JArray list = model.UserInfo["info"][isEquip ? "props_equip" : "props_pet"] as JArray;
        // A missing list counts as empty, so the grid gets 0 cells and the note is shown.
        int count = list == null ? 0 : list.Count;
        // The grid is rebuilt with the same layout numbers ShopView uses.
        mUILoopGrid.Initialize(count, 3, 5, 5, 4);
        if (count == 0) {
            //no cell tells the note: the empty tab's own
            model.PromptText.GetComponent<Text>().text = isEquip ? "可至商店购买或阅读绘本获得" : "暂未上线,敬请期待!";
            model.PromptText.SetActive(true);
        }
    }

    /// <summary>
    /// Called after a prop was tried on: the dress now worn (one prop per slot) is sent to the server.
    /// </summary>
    public void OnClickChange() {
        // The ids are joined by commas, as in "12,40", one per slot.
        string ids = string.Join(",", Singleton<EquipmentInfoModel>.Instance.GetChangePropData());
        SingletonMonoBehaviour<NetManager>.Instance.ChangeEquip(ids, ChangeCall);
    }

    //a refused dress: ToJObject shows the server's message
    void ChangeCall(string text) {
        // The return value is not needed; only the refusal message matters here.
        SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(text);
    }
}
