/*
 * Network error panel: on each showing it plays a first clip once, then a second clip on later
 * showings, while the reading flag in NetManagerModel is set, and its confirm button closes the
 * panel and opens the device settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetErrorView : MonoBehaviour {
    Button ConfirmBtn;
    int Index;
    void Awake() {
        ConfirmBtn = transform.Find("Confirm").GetComponent<Button>();
        ConfirmBtn.onClick.AddListener(OnClickConfirm);
    }

    void GoSet() {
    }

    void OnEnable() {
        if (Singleton<NetManagerModel>.Instance.IsInRead) {
            // Index counts showings during reading; it is reset whenever the panel opens outside
            // reading.
            if (Index == 0) {
                Index++;
                AudioManager.Instance.LocalAudio("Audio/net1");
            } else {
                AudioManager.Instance.LocalAudio("Audio/net2");
            }
        } else {
            Index = 0;
        }
    }

    void OnClickConfirm(){
        if (Singleton<NetManagerModel>.Instance.IsInRead) {
            AudioManager.Instance.StopAudio();
        }
        // Closing also clears the timer manager's flag so the error panel can be shown again
        // later.
        PanelManager.Instance.ClosePanel((int)ModuleID.NetErrorUI);
        TimerObjManager.Instance.IsShowNetError = false;
        OpenSDKController.Instance.GoToSetting();//go to set net
    }
}
