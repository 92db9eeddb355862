using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prompt to open VIP: tapping the background closes it and runs the callback from SetCloseCall,
/// while the open button closes it and opens VIPView without running that callback.
/// </summary>
public class OpenVIPView : MonoBehaviour{
    Action CloseCallBack;
    Button PayCloseBtn;
    Button OpenVIP;

    void Awake(){
        PayCloseBtn = transform.Find("BGBtn").GetComponent<Button>();
        OpenVIP = transform.Find("OpenVIP").GetComponent<Button>();
        PayCloseBtn.onClick.AddListener(OnClickBG);
        OpenVIP.onClick.AddListener(OnClickOpenVIP);
    }

    /// <summary>
    /// The callback stays until replaced; calling with no argument clears it.
    /// </summary>
    public void SetCloseCall(Action closeCallBack = null){
        Debug.LogError("==11");
        CloseCallBack = closeCallBack;

    }
    void OnClickBG(){
        PanelManager.Instance.ClosePanel((int) UIPlanelID.OpenVIPView);
        if (CloseCallBack != null){
            CloseCallBack();
        }
    }

    void OnClickOpenVIP()
    {
        PanelManager.Instance.ClosePanel((int)UIPlanelID.OpenVIPView);
        PanelManager.Instance.OpenPanel((int)UIPlanelID.VIPView,false,false,false);
    }
}
