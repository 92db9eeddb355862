using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// Panel 56 ("UI_FamilyChannel"): the parents type the channel label (where they got the app) and send it.
/// Once sent the user has a channel: the settings page hides its channel row.
/// </summary>
public class FamilyChannelView : MonoBehaviour {
    private const int PanelId = (int)ModuleID.FamilyChannelUI;

    private Button Return;
    private InputField Label;
    private Button Confirm;

    private FamilySetView familySetView;
    private bool IsEnter;
    private Action CallBack;

    void Awake() {
        Return = transform.Find("TitleBG/Return").GetComponent<Button>();
        Label = transform.Find("InputField").GetComponent<InputField>();
        Confirm = transform.Find("Confirm").GetComponent<Button>();

        Return.onClick.AddListener(OnClickReturn);
        Confirm.onClick.AddListener(OnClickConfirm);
    }

    /// <summary>
    /// Opened from the family settings, which it updates on success.
    /// </summary>
    public void SetInfo(FamilySetView familySetView) {
        this.familySetView = familySetView;
        IsEnter = false;
        CallBack = null;
        Label.text = string.Empty;
    }

    /// <summary>
    /// Opened from elsewhere (isEnter); closing runs callBack.
    /// </summary>
    public void SetEnter(bool isEnter, Action callBack) {
        familySetView = null;
        IsEnter = isEnter;
        CallBack = callBack;
        Label.text = string.Empty;
    }

    private void OnClickConfirm() {
        string label = Label.text.Trim();
        if (string.IsNullOrEmpty(label)) {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("请输入渠道标签");
            return;
        }
        SingletonMonoBehaviour<NetManager>.Instance.GetChannelToServer(label, ChannelCallBack);
    }

    // A refused label: ToJObject shows the server's msg and the panel stays for another try.
    private void ChannelCallBack(string str) {
        DebugLogManager.DebugInfo("渠道设置==" + str);
        JObject jsonData = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jsonData == null) {
            return;
        }
        GlobalVars.UserDatas.IsHaveChannel = false;
        if (familySetView != null) {
            familySetView.UpdateChannelShow();
        }
        OnClickReturn();
    }

    private void OnClickReturn() {
        Singleton<PanelManager>.Instance.ClosePanel(PanelId);
        Action callBack = CallBack;
        CallBack = null;
        if (IsEnter && callBack != null) {
            callBack();
        }
    }
}
