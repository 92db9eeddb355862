using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 22 ("UI_ReadComplete"): a book read to its end, with the stars earned.
/// </summary>
public class ReadCompleteView : MonoBehaviour {
    Action CallBack;
    GameObject Star;
    Button ConfirmBtn;

    private void Awake() {
        Star = transform.Find("Star").gameObject;
        ConfirmBtn = transform.Find("Confirm").GetComponent<Button>();
        ConfirmBtn.onClick.AddListener(OnClickConfirm);
    }

    /// <summary>
    /// Shows starNum stars; its button runs callBack.
    /// </summary>
    public void SetCallBack(Action callBack, int starNum) {
        CallBack = callBack;
        for (int i = 0; i < Star.transform.childCount; i++) {
            Star.transform.GetChild(i).Find("state").gameObject.SetActive(i < starNum);
        }
    }

    void OnClickConfirm() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.ReadCompleteUI);
        Action call = CallBack;
        CallBack = null;
        if (call != null) {
            call();
        }
    }
}
