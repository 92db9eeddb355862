/*
 * Bridges the app to a WeChat SDK object on the Android side. The Java singleton is fetched and
 * initialised lazily on first use by the check, login or share calls, and the native side replies
 * through WechatResponse. weChatAuthType, set by WechatAuth, is the only state linking a login
 * request to its reply. It decides whether the reply goes to the login flow or into the web page
 * for binding.
 */
using UnityEngine;

public class OpenSDKController : SingletonMonoBehaviour<OpenSDKController>
{
    private const int AuthLogin = 0;
    private const int AuthBind = 1;

    AndroidJavaObject WeChatSDKObj;
    bool weChatReady;
    int weChatAuthType; //标记微信登录的业务类型

    #region wechat回调

    /// <summary>
    /// These codes mirror the SDK's errors. WechatResponse keeps the raw integer, and only payment
    /// compares it, treating 0 as success.
    /// </summary>
    public enum WeChatErrCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        ERR_OK = 0,
        /// <summary>
        /// 普通错误类型
        /// </summary>
        ERR_COMM = -1,
        /// <summary>
        /// 用户点击取消并返回
        /// </summary>
        ERR_USER_CANCEL = -2,
        /// <summary>
        /// 发送失败
        /// </summary>
        ERR_SENT_FAILED = -3,
        /// <summary>
        /// 授权失败
        /// </summary>
        ERR_AUTH_DENIED = -4,
        /// <summary>
        /// 微信不支持
        /// </summary>
        ERR_UNSUPPORT = -5,
        /// <summary>
        /// 精灵化太厉害，系统弹框了
        /// </summary>
        ERR_BAN = -6
    }

    /// <summary>
    /// 微信分享及登录回调 全参数为   分享、登录   错误码  消息  若为登录信息有消息内返回为CODE
    /// </summary>
    /// <param name="str"></param>
    public void WechatResponse(string str)
    {
        DebugLogManager.DebugInfo("WechatResponse <-" + str);
        // Expects "type|code|message": "Login|0|abc" gives type Login, code 0 and message abc.
        // Fewer than three parts, or a non-numeric code, throws.
        string[] backInfo = str.Split('|');
        string type = backInfo[0];
        int errorcode = int.Parse(backInfo[1]);
        string message = backInfo[2];

        Debug.Log("Unity -> WechatResponse : " + str);

        //type  Login Share
        if (type == "Login")
        {
            if (weChatAuthType == AuthLogin) //登录
            {
                LoginController.Instance.WeChatAuthRes(errorcode, message);
            }
            else if (weChatAuthType == AuthBind) //绑定
            {
                WebPageController.Instance.SetWebViewVisiable(true);
                // For binding, the web view is shown first and the returned message is handed to
                // the page's bindWechatSend function.
                WebPageController.Instance.EvaluateJavaScript("bindWechatSend('" + message + "')");
            }
        }
        else if (type == "WXPay")  //微信支付回调
        {
            // Payment passes only whether the code was 0. Replies of any other type are logged and
            // then dropped.
            PayController.Instance.PayResponse(errorcode == 0, message);
        }


    }
    #endregion

    #region WechatAPI


    /// <summary>
    /// 检查微信是否安装
    /// </summary>
    /// <returns>微信是否安装</returns>
    public bool WeChatCheck()
    {
        if (!weChatReady)
        {
            // Initialisation runs once per controller. WechatAuth and DubbingShare repeat the same
            // block, so whichever method is called first sets it up.
            weChatReady = true;
            AndroidJavaClass weChatSDKClass = new AndroidJavaClass("com.lordano.edu.wxapi.WeChatSDK");
            WeChatSDKObj = weChatSDKClass.CallStatic<AndroidJavaObject>("GetInstance");
            WeChatSDKObj.Call("Init", "YOUR_WECHAT_APP_ID");
        }
        return WeChatSDKObj.Call<bool>("CheckInstalled");
    }


    /// <summary>
    /// 微信登录
    /// </summary>
    public void WechatAuth(int authType = AuthLogin)
    {
        Debug.Log("WechatAuth======"+weChatReady);
        // Stored before login starts so the later Login reply can be routed to the right flow.
        // Only AuthLogin and AuthBind are handled there.
        weChatAuthType = authType;
        if (!weChatReady)
        {
            weChatReady = true;
            AndroidJavaClass weChatSDKClass = new AndroidJavaClass("com.lordano.edu.wxapi.WeChatSDK");
            WeChatSDKObj = weChatSDKClass.CallStatic<AndroidJavaObject>("GetInstance");
            WeChatSDKObj.Call("Init", "YOUR_WECHAT_APP_ID");
        }

        WeChatSDKObj.Call("WeChatLogin");

    }

    /// <summary>
    /// 朗读秀分享
    /// </summary>
    /// <param name="type">1为微信好友 2为微信朋友圈 3为QQ 5为短信</param>
    /// <param name="url"> 分享路径</param>
    /// <param name="title">分享标题</param>
    /// <param name="desc">分享描述</param>
    /// <param name="thumburl">缩略图路径</param>

    public void DubbingShare(int type, string url, string title, string desc, string thumburl)
    {
        if (!weChatReady)
        {
            weChatReady = true;
            AndroidJavaClass weChatSDKClass = new AndroidJavaClass("com.lordano.edu.wxapi.WeChatSDK");
            WeChatSDKObj = weChatSDKClass.CallStatic<AndroidJavaObject>("GetInstance");
            WeChatSDKObj.Call("Init", "YOUR_WECHAT_APP_ID");
        }

        WeChatSDKObj.Call("ShareLinkUrl", type, url, title, desc, thumburl);
    }

    #endregion

    /// <summary>
    /// 跳转到设置页面
    /// </summary>
    public void GoToSetting()
    {
        // Fetches the instance again without calling Init or setting weChatReady, replacing
        // WeChatSDKObj.
        AndroidJavaClass weChatSDKClass = new AndroidJavaClass("com.lordano.edu.wxapi.WeChatSDK");
            WeChatSDKObj = weChatSDKClass.CallStatic<AndroidJavaObject>("GetInstance");
            WeChatSDKObj.Call("GoToSetting");

    }

}
