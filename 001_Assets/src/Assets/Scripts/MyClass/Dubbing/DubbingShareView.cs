/*
 * Runs the dubbing share panel. Each enable asks the server for share info for the dubbing id in
 * DubbingModel, and ShareCallBack stores the reply's info object in JInfo. The two share buttons
 * do nothing until that reply has arrived. Disabling the panel clears JInfo, so a reopened panel
 * waits for a fresh reply.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class DubbingShareView : MonoBehaviour {

    Button Close;
    Button WXCricle;
    Button WXFriend;
    JObject JInfo;
	// Use this for initialization
    void Awake()
    {
        Close = transform.FindChild("Close").GetComponent<Button>();
        WXCricle = transform.FindChild("WXCricle").GetComponent<Button>();
        WXFriend = transform.FindChild("WXFriend").GetComponent<Button>();
        Close.onClick.AddListener(OnClickClose);
        WXCricle.onClick.AddListener(OnClickWXCricle);
        WXFriend.onClick.AddListener(OnClickWXFriend);
        // The share buttons are only switched on here, when IsHideH5 is false; they are not
        // switched off anywhere in this class, so otherwise they keep whatever active state the
        // prefab gives them.
        if (!GlobalVars.IsHideH5)
        {
            WXCricle.gameObject.SetActive(true);
            WXFriend.gameObject.SetActive(true);
        }
    }
    void OnEnable()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getDubbingShareToServer(Singleton<DubbingModel>.Instance.ZIPSuccessId,ShareCallBack);
    }

    void OnDisable()
    {
        // Clearing the info keeps both share buttons inert on the next open until the new server
        // reply is parsed.
        JInfo = null;
    }

    void ShareCallBack(string str)
    {
        JObject reply = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);
        if (reply != null)
        {
            // Only the info object is kept; its link, title, desc and img keys are read by both
            // share handlers.
            this.JInfo = reply["info"].Value<JObject>();
        }
    }

    void OnClickClose()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingShareUI);
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }

    void OnClickWXCricle()
    {
        if (JInfo != null)
        {
            // The static ShareCallManager fields are set before the SDK call: ShareType 1 here and
            // 2 for the friend button, both with the id from DubbingModel.
            ShareCallManager.EnterMark = 0;
            ShareCallManager.ShareType = 1;
            ShareCallManager.ShareId = Singleton<DubbingModel>.Instance.ZIPSuccessId;
            Debug.Log("============");
            SingletonMonoBehaviour<OpenSDKController>.Instance.DubbingShare(1,JInfo["link"].Value<string>(),JInfo["title"].Value<string>(), JInfo["desc"].Value<string>(), JInfo["img"].Value<string>());
        }
    }
    
    void OnClickWXFriend()
    {
        if (JInfo != null && JInfo != null)
        {
            ShareCallManager.EnterMark = 0;
            ShareCallManager.ShareType = 2;
            ShareCallManager.ShareId = Singleton<DubbingModel>.Instance.ZIPSuccessId;
            int shareType = 0;
           
                // The friend button records ShareType 2 but passes 3 to DubbingShare, while the
                // circle button uses 1 for both.
                shareType = 3;
                SingletonMonoBehaviour<OpenSDKController>.Instance.DubbingShare(shareType, JInfo["link"].Value<string>(), JInfo["title"].Value<string>(), JInfo["desc"].Value<string>(), JInfo["img"].Value<string>());
            
        }
    }
}
