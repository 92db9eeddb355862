using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 41 ("UI_ReadNoComplete"): a book left before half of it was read.
/// </summary>
public class ReadNoCompleteView : MonoBehaviour {
    Action CallBack;
    Button ConfirmBtn;

    private void Awake() {
        ConfirmBtn = transform.Find("Confirm").GetComponent<Button>();
        ConfirmBtn.onClick.AddListener(OnClickConfirm);
    }

    /// <summary>
    /// Its button runs callBack.
    /// </summary>
    public void SetCallBack(Action callBack) {
        CallBack = callBack;
    }

    void OnClickConfirm() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.ReadNoCompleteUI);
        Action call = CallBack;
        CallBack = null;
        if (call != null) {
            call();
        }
    }
}
