using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 错误提示界面 (panel 999, "UI_Error"): shows a short message (an error or a notice such as "分享成功！")
/// and hides itself after a few seconds.
/// </summary>
public class ErrorInfoManager : MonoBehaviour {
    //显示的秒数
    public float ShowTime = 2f;

    Text Info;
    Coroutine HideCoroutine;

    void Awake() {
        // Needs a child named "Text" that holds a Text component.
        Info = transform.Find("Text").GetComponent<Text>();
    }

    //显示提示信息，重新计时
    public void SetInfo(string message) {
        Info.text = message;
        // The old timer is stopped so that each new message gets the full ShowTime.
        if (HideCoroutine != null) {
            StopCoroutine(HideCoroutine);
        }
        HideCoroutine = StartCoroutine(WaitHide());
    }

    IEnumerator WaitHide() {
        yield return new WaitForSeconds(ShowTime);
        HideCoroutine = null;
        // Panel 999 is only hidden, so the next SetInfo call reuses it.
        Singleton<PanelManager>.Instance.ClosePanel(999);
    }
}
