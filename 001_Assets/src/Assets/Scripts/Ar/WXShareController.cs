using UnityEngine;

// WeChat sharing through the Android side.
public class WXShareController {

    private static WXShareController instance;

    public static WXShareController Instance {
        get {
            if (instance == null) {
                instance = new WXShareController();
            }
            return instance;
        }
    }

    // the Android side's WeChat SDK (as OpenSDKController reaches it)
    private AndroidJavaObject weChat;

    // Shares the page at url (scene: 0 a chat, 1 Moments) with the WeChat SDK on the Android side.
    public void ShareURL(string url, int scene) {
        if (string.IsNullOrEmpty(url)) {
            DebugLogManager.DebugErrorInfo("ShareURL: nothing to share");
            return;
        }
        if (weChat == null) {
            weChat = new AndroidJavaClass("com.lordano.edu.wxapi.WeChatSDK").CallStatic<AndroidJavaObject>("GetInstance");
            weChat.Call("Init", "YOUR_WECHAT_APP_ID");
        }
        weChat.Call("ShareURL", url, scene);
    }
}
