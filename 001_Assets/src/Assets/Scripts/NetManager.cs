/*
 * Wraps each server endpoint in one method that builds a request body, adds the auth-token and
 * current-language headers, and starts a coroutine on this MonoBehaviour that sends URL, headers
 * and bytes. Most methods pass the request to WWWManager.FastWWW. GetBookAudioInfo uses its own
 * WWWGetBookAudioInfo coroutine instead, and setScore posts a raw JSON body rather than a form.
 * Every call returns at once, and results arrive later through the Action<string> the caller
 * supplies, so nothing here hands data back directly. The token, URLs, BookId, version code and
 * language are read from GlobalVars and Localization at call time, so they must be set before a
 * call. Methods up to and including GetBookAudioInfo first ask MethodManager.GetNetworkState and
 * drop the request silently when it reports false, while later methods send without that check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// Reached through its SingletonMonoBehaviour instance, and owns every coroutine it starts. Unity
/// stops a coroutine when its behaviour's GameObject is deactivated or destroyed, so a request
/// still in flight at that moment never reaches its callback.
/// </summary>
public class NetManager : SingletonMonoBehaviour<NetManager>
{
    /// <summary>
    /// Endpoints that take no input still send this one key/value pair, so their form has a field
    /// and its data is never an empty byte array. Changing either value changes the body of every
    /// parameterless request at once, from GetUserInitInfo down to getAppDebugToServer.
    /// </summary>
    private string NoParamkey = "null";  //没有参数时
    private string NoParamvalue = "null"; //没有参数时

    /// <summary>
    /// 设备激活登录
    /// </summary>
    /// <param name="callBack"></param>
    public void GetActiveLoginInfo(Action<string> callBack)
    {
        // When GetNetworkState reports false, the method returns before anything is started, so
        // callBack is never invoked. A caller that waits for the callback to move on, such as a
        // loading screen, gets no signal at all in that case and has to check the network state
        // itself. The same silent return guards every method down to GetBookAudioInfo.
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        // Device identity comes from Unity's SystemInfo: did is deviceUniqueIdentifier,
        // device_brand is deviceName, device_model and device_os are the model and OS strings, and
        // app_version is GlobalVars.APP_VERSION. LoginByWechat posts the same five fields, so a
        // change to one list should be mirrored in the other.
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("did", SystemInfo.deviceUniqueIdentifier);
        wWWForm.AddField("device_brand", SystemInfo.deviceName);
        wWWForm.AddField("device_model", SystemInfo.deviceModel);
        wWWForm.AddField("device_os", SystemInfo.operatingSystem);
        wWWForm.AddField("app_version", GlobalVars.APP_VERSION);
        // The form's own headers, such as its Content-Type, are copied into a new dictionary so
        // the token and language entries can be added beside them. Dictionary.Add throws
        // ArgumentException on an existing key, so TokenParam and LanuageParam must never equal a
        // key the form already supplies. Every form-based method below repeats this step after its
        // fields are added.
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        // StartCoroutine returns immediately, and callBack runs later on Unity's main thread once
        // FastWWW's coroutine reaches it. Two calls made back to back can therefore complete in
        // either order.
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.ACTIVELOGIN_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 用户初始化信息，用户信息、课程信息、主题信息、奖品信息、系统配置信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetUserInitInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // The body carries only the placeholder pair, so what comes back depends on the token
        // header, the language header and the URL alone.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.USERDATA_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取默认系统分配的孩子信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetDefaultChildInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DEFAULTCHILD_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取地图信息
    /// </summary>
    /// <param name="callBack"></param>
    /// <param name="isUpgrade">需要升级地图，0:进入地图，1:升级地图，2:维护地图</param>
    public void GetMapInfo(string id, string from, Action<string> callBack, int isUpgrade = 0)
    {
		// This log line runs before the network check, so it appears even when no request is sent.
		DebugLogManager.DebugInfo ("地图开始----服务器");

        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("game_id", id);
        wWWForm.AddField("from", from);
        // The int overload of AddField sends isUpgrade as decimal text, and no range is enforced
        // here. For example, a caller passing 3 posts is_upgrade=3 unchanged.
        wWWForm.AddField("is_upgrade", isUpgrade);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETMAP_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 请求录制音频记录
    /// </summary>
    /// <param name="callBack"></param>
    public void GetRecordInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Uses the same placeholder body as the other parameterless fetches; only
        // GETUSERRECORDAUDIO distinguishes this request.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETUSERRECORDAUDIO, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 商城下单
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callBack"></param>
    public void ShopBuyInfo(string id, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // ChangeEquip posts the same props_no key, so ShopBuyInfo and ChangeEquip differ only in
        // their target URL.
        wWWForm.AddField("props_no", id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETSHOPBUY, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 请求商城物品信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetShopPropInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // A parameterless list fetch; the reply string goes to callBack untouched, and any parsing
        // is left to the caller.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETPROPLIST, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 请求当前装备信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetCurUserEquInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Placeholder body again; the user whose equipment is returned is determined only by the
        // token header.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETUSERDRESS, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 上传截图回服务器
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="callBack"></param>
    public void UpScreenShot(byte[] bytes, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // AddBinaryData makes the form multipart. WWWForm.headers then reports a multipart
        // Content-Type carrying the boundary, and the copy below captures it. Headers must be read
        // only after every field and file has been added, or the declared Content-Type would not
        // match the body.
        wWWForm.AddBinaryData("screen_shot", bytes);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.UPLOAD_SCREENSHOT, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取绘本的icon
    /// </summary>
    /// <param name="callBack"></param>
    public void GetBookIconInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // GlobalVars.BookId is read at the moment of the call, not when the callback fires, so it
        // must already name the current book. Many methods below read it the same way.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETBOOKICON_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 请求用户背包信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetUserPropInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // The backpack request sends no filter, only the placeholder pair.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETUSERPACK, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 进行装备更换
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callBack"></param>
    public void ChangeEquip(string id, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // props_no is passed through as given; no check confirms that the item is owned.
        wWWForm.AddField("props_no", id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DRESSPROPS, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 通过图形化检测
    /// </summary>
    /// <param name="callBack"></param>
    public void GetFamilyImageResult(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // The body carries only the current book id; the captcha answer is sent afterwards by
        // GetVerificationResult under captcha_value.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETGRAPHICALKEYCODE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取图形验证码验证结果
    /// </summary>
    /// <param name="inputInfo"></param>
    /// <param name="callBack"></param>
    public void GetVerificationResult(string inputInfo, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Only the typed answer is sent, with no book id. Any link to the earlier
        // GetFamilyImageResult request has to come from the token header or server state.
        wWWForm.AddField("captcha_value", inputInfo);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.CHECKGRAPHICALKEYCODE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 不使用图形输入验证，手动输入验证码到服务器
    /// </summary>
    /// <param name="inputInfo"></param>
    /// <param name="callBack"></param>
    public void GetKeyPanelResult(string inputInfo, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Uses the active_code key like GetActivationCodeToServer and
        // GetExchangeActiveCodeToServer, but also adds the current book id and targets
        // GETKEYCODE_URL.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("active_code", inputInfo);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETKEYCODE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取关卡进度列表
    /// </summary>
    public void GetLevelListInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Level progress is requested with the placeholder body only, so any book or map selection
        // is not part of this request.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETLEVELLIST_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取阅读完成信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetReadFinishInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }

        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // Only Android, iPhonePlayer and WindowsEditor add app_assetbundle. On any other platform,
        // for example a macOS editor or a desktop build, the field is left out and the request
        // goes out with book_id alone.
        if (Application.platform == RuntimePlatform.Android)
        {
            wWWForm.AddField("app_assetbundle", "android");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            wWWForm.AddField("app_assetbundle", "ios");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            wWWForm.AddField("app_assetbundle", "windows");
        }

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.READFINISH, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取隐藏方式
    /// </summary>
    /// <param name="callBack"></param>
    public void GetHideInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Only Android and iPhonePlayer add fields here, and both add the same two:
        // app_assetbundle and version. In the editor or on any other platform the form stays
        // completely empty, since the placeholder pair is not used in this method.
        if (Application.platform == RuntimePlatform.Android)
        {
            wWWForm.AddField("app_assetbundle", "android");
            wWWForm.AddField("version", GlobalVars.VERSION_CODE);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            wWWForm.AddField("app_assetbundle", "ios");
            wWWForm.AddField("version", GlobalVars.VERSION_CODE);
        }

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.HIDEMESSAGE, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// token值检测是否刷新过期
    /// </summary>
    /// <param name="callBack"></param>
    public void CheckTokenInfo(Action<string> callBack)
    {
        // The log reads the network state separately from the guard below, so GetNetworkState is
        // called twice.
        Debug.Log("网络状况=" + SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState());
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // The token goes in the form body as access_token rather than as the TokenParam header,
        // which this method never adds.
        wWWForm.AddField("access_token", GlobalVars.AUTH_TOKEN);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        // Despite its label, this logs the CHECKTOKEN URL, not the token value.
        Debug.Log("检测Token=" + GlobalVars.CHECKTOKEN);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.CHECKTOKEN, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 删除音频
    /// </summary>
    /// <param name="pageKey"></param>
    /// <param name="callBack"></param>
    public void DeleteAudioInfo(Action<string> callBack, string pageKey = "-1")
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // The default "-1" means no page is given, so page_no is omitted and only book_id is
        // posted. Any other string, an empty one included, is sent as page_no; for example, "5"
        // posts book_id plus page_no=5.
        if (pageKey != "-1")
        {
            wWWForm.AddField("page_no", pageKey);
        }
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DELETEAUDIO, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 地图跳转检测
    /// </summary>
    /// <param name="callBack"></param>
    public void GetFallDownInfo(string gameId, string levelId, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("game_id", gameId);
        wWWForm.AddField("level_no", levelId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.FALLDOWNURL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取阅读完成信息
    /// </summary>
    /// <param name="curPage"></param>
    /// <param name="totalPage"></param>
    /// <param name="callBack"></param>
    public void GetPageReadFinishInfo(string curPage, string totalPage, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }

        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // Both page values are forwarded as strings exactly as given. No check here ensures that
        // the current page lies within the total.
        wWWForm.AddField("current_page", curPage);
        wWWForm.AddField("total_page", totalPage);
        // Uses the same three-way platform choice as GetReadFinishInfo; other platforms send the
        // page fields without app_assetbundle.
        if (Application.platform == RuntimePlatform.Android)
        {
            wWWForm.AddField("app_assetbundle", "android");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            wWWForm.AddField("app_assetbundle", "ios");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            wWWForm.AddField("app_assetbundle", "windows");
        }

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.PAGEFINISH, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 上报阅读时间
    /// </summary>
    /// <param name="time"></param>
    /// <param name="callBack"></param>
    public void GetReadTimeInfo(string time, Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }

        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // time is posted verbatim under use_time, so its unit and format are whatever the caller
        // chose.
        wWWForm.AddField("use_time", time);

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.READTIME, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// The only method here that does not use FastWWW. Its reply is handled by WWWGetBookAudioInfo,
    /// which reports failure to callBack as the literal string "error".
    /// </summary>
    public void GetBookAudioInfo(Action<string> callBack)
    {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState())
        {
            return;
        }

        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(WWWGetBookAudioInfo(GlobalVars.GETBOOKAUDIO, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// Sends a POST with the given body and headers through Unity's legacy WWW class, waits for it,
    /// then reports the result through callback exactly once, on success or on failure.
    /// </summary>
    IEnumerator WWWGetBookAudioInfo(string url, Dictionary<string, string> headers, byte[] data, Action<string> callback)
    {
        //加载同步服务器数据
        WWW www = new WWW(url, data, headers);
        // Yielding a WWW suspends the coroutine until the transfer finishes, whether it succeeds
        // or fails.
        yield return www;
        // A null or empty error means success, and the raw response text is handed over. On
        // failure the error is logged and callback receives "error", so callers must test for that
        // exact string before parsing the reply as JSON.
        if (string.IsNullOrEmpty(www.error))
        {
            callback.Invoke(www.text);
        }
        else //获取失败
        {
            DebugLogManager.DebugInfo("www.error=" + www.error);
            callback.Invoke("error");
        }
        // Dispose frees the request once its text has been passed on. UnloadUnusedAssets then
        // starts an asynchronous sweep of assets nothing references any more; it is not awaited,
        // so the coroutine ends immediately after starting it.
        www.Dispose();
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// From here on, requests are sent without the GetNetworkState guard. They are attempted even
    /// when the methods above would have returned silently, and what the callback then receives
    /// depends on FastWWW.
    /// </summary>
    public void GetDownLoadBookToServer(string bookId, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Takes the book id as a parameter instead of reading GlobalVars.BookId, so it can refer
        // to a book other than the current one.
        wWWForm.AddField("book_id", bookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DOWNLOADBOOKURL, headers, wWWForm.data, callBack));
    }

    public void GetMapPanelToServer(string gameId, string levelId, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The same level_no and game_id pair as GetFallDownInfo, but sent without the network
        // guard and to GETMAPPANEL.
        wWWForm.AddField("level_no", levelId);
        wWWForm.AddField("game_id", gameId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETMAPPANEL, headers, wWWForm.data, callBack));
    }

    public void GetReadProcessToServer(string process, string time, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // progress and time come from the caller as strings and are posted unchanged, alongside
        // the current GlobalVars.BookId.
        wWWForm.AddField("progress", process);
        wWWForm.AddField("time", time);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.READPROCESS_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取对战进度
    /// </summary>
    /// <param name="callBack"></param>
    public void GetBattleToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Same platform choice as GetReadFinishInfo. version_code is added on every platform
        // afterwards, so in an unlisted environment the form still carries the version.
        if (Application.platform == RuntimePlatform.Android)
        {
            wWWForm.AddField("app_assetbundle", "android");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            wWWForm.AddField("app_assetbundle", "ios");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            wWWForm.AddField("app_assetbundle", "windows");
        }

        wWWForm.AddField("version_code", GlobalVars.VERSION_CODE);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.BATTLE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取眼睛类型列表
    /// </summary>
    /// <param name="callBack"></param>
    public void GeEyeListToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // A list request with no input; the reply string is handed to callBack as received.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.FAMILYEYE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 家长眼睛设置
    /// </summary>
    /// <param name="callBack"></param>
    public void GeEyeSetToServer(string id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // id is posted as eye_model_id without validation; any string, an empty one included, is
        // sent as is.
        wWWForm.AddField("eye_model_id", id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.FAMILYEYESET_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取消息列表
    /// </summary>
    /// <param name="callBack"></param>
    public void GeMsgToServer(Action<string> callBack, string id = "-1")
    {
        WWWForm wWWForm = new WWWForm();
        // Unlike DeleteAudioInfo, the "-1" default is not stripped here. notify_id is always
        // posted, so a call with no id sends notify_id=-1.
        wWWForm.AddField("notify_id", id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.MSG_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 上报分数
    /// </summary>
    /// <param name="callBack"></param>
    public void setScore(string data, Action<string> callBack)
    {
        // The payload is logged in full before sending.
        Debug.Log("data ===== " + data);
        // No form is involved, so the header set starts empty, and Content-Type is declared
        // explicitly below as JSON.
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        headers.Add("Content-Type", "application/json");
        // The body is the caller's string encoded as UTF-8, with no check that it is valid JSON. A
        // null data makes Encoding.GetBytes throw ArgumentNullException before any coroutine
        // starts, so the callback never runs.
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SETSCORE_URL, headers, System.Text.Encoding.UTF8.GetBytes(data), callBack));
    }

    /// <summary>
    /// 删除消息
    /// </summary>
    /// <param name="callBack"></param>
    public void GeMsgDeleteToServer(string id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The message id goes under notification, a different key from the notify_id used by
        // GeMsgToServer.
        wWWForm.AddField("notification", id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.MSGDELETE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 设置语言
    /// </summary>
    /// <param name="lanuage"></param>
    /// <param name="callBack"></param>
    public void GetLanguageSetToServer(string lanuage, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The body carries the requested language as lang, while the header still reports
        // Localization.CurrentLanguage. During a switch the two differ until Localization itself
        // is changed.
        wWWForm.AddField("lang", lanuage);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.LANGUAGESET_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 自动查看网络开关
    /// </summary>
    /// <param name="net"></param>
    /// <param name="callBack"></param>
    public void GetNetWorkSetToServer(string net, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The net string is posted as network unchanged; its accepted values are decided by the
        // caller.
        wWWForm.AddField("network", net);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.NETWORKSET_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 关于我们
    /// </summary>
    /// <param name="callBack"></param>
    public void GetAboutToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body; the returned content varies only with the token and language headers.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.ABOUTME_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 激活码接口
    /// </summary>
    /// <param name="code"></param>
    /// <param name="callBack"></param>
    public void GetActivationCodeToServer(string code, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Sends only the code. GetExchangeActiveCodeToServer posts the same key together with the
        // current book id, to a different URL.
        wWWForm.AddField("active_code", code);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.ACTIVATIONCODE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// The callback comes first in this signature, ahead of type and id, unlike most methods here.
    /// </summary>
    public void GetHelpToServer(Action<string> callBack, string type, string id)
    {
        WWWForm wWWForm = new WWWForm();
        // type and id are posted as article_type and article_id exactly as passed.
        wWWForm.AddField("article_type", type);
        wWWForm.AddField("article_id", id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.HELP_URL, headers, wWWForm.data, callBack));
    }


    /// <summary>
    /// Posts the authorization code, the force flag and the same device identity fields as
    /// GetActiveLoginInfo. No token header is added, so the request does not depend on
    /// GlobalVars.AUTH_TOKEN.
    /// </summary>
    public void LoginByWechat(string code, string force, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("force", force); //字符	force 是否强行登录
        wWWForm.AddField("code", code);
        wWWForm.AddField("did", SystemInfo.deviceUniqueIdentifier);
        wWWForm.AddField("device_brand", SystemInfo.deviceName);
        wWWForm.AddField("device_model", SystemInfo.deviceModel);
        wWWForm.AddField("device_os", SystemInfo.operatingSystem);
        wWWForm.AddField("app_version", GlobalVars.APP_VERSION);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        // The URL is plain string concatenation, so ACCOUNTBASE_URL must end with a slash for the
        // path to join correctly. RefreshToken builds its URL the same way.
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.ACCOUNTBASE_URL + "api/v1/loginByWechat", headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 购买点评币
    /// </summary>
    public void GetBuyDeerMoneyToServer(string price, string buy_option, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // price is posted as a string under book_price, together with the current
        // GlobalVars.BookId and the caller's buy_option.
        wWWForm.AddField("book_price", price);
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("buy_option", buy_option);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DEERMONEY_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 兑换激活码接口
    /// </summary>
    /// <param name="code"></param>
    /// <param name="callBack"></param>
    public void GetExchangeActiveCodeToServer(string code, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The exchange is tied to the current GlobalVars.BookId; the code itself is passed through
        // unchanged.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("active_code", code);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.EXCHANGEACTIVECODE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取刷新token
    /// </summary>
    /// <param name="refresh_token"></param>
    /// <param name="callBack"></param>
    public void RefreshToken(string refresh_token, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The refresh token travels in the body, and no TokenParam header is sent, so this call
        // can be made while GlobalVars.AUTH_TOKEN is expired or empty.
        wWWForm.AddField("refresh_token", refresh_token);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.ACCOUNTBASE_URL + "api/v1/refreshToken", headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取阅读树种子列表
    /// </summary>
    /// <param name="page"></param>
    /// <param name="callBack"></param>
    public void GeReadTreeListToServer(string page, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // page is sent as the given string; paging starts wherever the caller decides.
        wWWForm.AddField("page", page);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.READTREELIST_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取阅读树地图
    /// </summary>
    /// <param name="plan_id"></param>
    /// <param name="callBack"></param>
    public void GeReadTreeMapToServer(string plan_id, string bookid, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("plan_id", plan_id);
        // "-1" means no book, so only plan_id is sent; any other value adds book_id. For example,
        // plan "7" with book "-1" posts plan_id alone.
        if (bookid != "-1")
        {
            wWWForm.AddField("book_id", bookid);
        }

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.READTREEMAP_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 推荐阅读树计划种子
    /// </summary>
    /// <param name="callBack"></param>
    public void GetNewRecommendPlanToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body; which plan is recommended is left entirely to the server.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.NEWRECOMMENDREADPLAN_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 我要种种子 
    /// </summary>
    /// <param name="plan_id"></param>
    /// <param name="callBack"></param>
    public void GeWantToServer(string plan_id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // plan_id is the only field; no book id is attached.
        wWWForm.AddField("plan_id", plan_id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.WANT_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 检测下载的绘本是否存在
    /// </summary>
    /// <param name="callBack"></param>
    public void GetCheckDownLoadBookToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Checks the book named by GlobalVars.BookId, not one passed in by the caller.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.CHECKDOWNLOADBOOK_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取看完了绘本奖励的情况
    /// </summary>
    /// <param name="callBack"></param>
    public void GetReadEndAwardToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Asks about the reward for the current GlobalVars.BookId; set it before calling.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.READENDAWARD_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取今日阅读记录
    /// </summary>
    /// <param name="callBack"></param>
    public void GetTodayCompleteStateToServer(string planid, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // planid is posted as plan_id, the key used by the other plan methods.
        wWWForm.AddField("plan_id", planid);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.TODAYCOMPLETESTATE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取未完成的计划
    /// </summary>
    /// <param name="callBack"></param>
    public void GetNoReadPlanToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body; the plan selection comes from the server side.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETNOREADPLAN_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取推荐计划详情
    /// </summary>
    /// <param name="callBack"></param>
    public void GetRecommedPlanToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // GetRecommedPlanOnMapToServer is the variant that adds a plan_id.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETRECOMMEDPLAN_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取地图里的推荐计划
    /// </summary>
    /// <param name="callBack"></param>
    public void GetRecommedPlanOnMapToServer(string planId, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("plan_id", planId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETRECOMMENDPLANONMAP_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取绘本阶段
    /// </summary>
    public void GetStageBookToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Only the current book id is sent.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETSTAGEBOOK_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 上报进度
    /// </summary>
    public void SaveStageBookToServer(string stage_id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // SaveStageBook2ToServer takes the same stage_id argument but posts it as total_stage to
        // SAVESTAGEBOOK_URL2, so the two calls are not interchangeable.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("stage_id", stage_id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVESTAGEBOOK_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// Same shape as SaveStageBookToServer, but the value is labelled total_stage and sent to a
    /// separate URL.
    /// </summary>
    public void SaveStageBook2ToServer(string stage_id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("total_stage", stage_id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVESTAGEBOOK_URL2, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 渠道匹配
    /// </summary>
    /// <param name="channel_label"></param>
    /// <param name="callBack"></param>
    public void GetChannelToServer(string channel_label, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // channel_label is forwarded as given, with the usual token and language headers.
        wWWForm.AddField("channel_label", channel_label);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.CHANNEL_URL, headers, wWWForm.data, callBack));
    }


    /// <summary>
    /// 检测是否隐藏展示
    /// </summary>
    /// <param name="callBack"></param>
    public void GetCheckH5StateToServer(string app_assetbundle, string version, Action<string> callBack)
    {
        // The caller supplies both platform and version here, unlike CheckVersion, which derives
        // them. No token header is sent, so this call does not rely on a login.
        Debug.Log("APP检查H5开启状态: " + app_assetbundle + " version:" + version);
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("app_assetbundle", app_assetbundle);
        wWWForm.AddField("version_code", version);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.CHECKH5STATE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 检测应用
    /// </summary>
    public void CheckVersion(Action<string> callBack)
    {
        Debug.Log("版本检测");
        // Starts from "android" and changes only for iPhonePlayer, so the editor and every other
        // platform report as Android. The Android branch assigns the value it already holds.
        string platformStr = "android";
        if (Application.platform == RuntimePlatform.Android)
        {
            platformStr = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platformStr = "ios";
        }

        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("app_assetbundle", platformStr);
        // Like GetCheckH5StateToServer, this sends no token header and depends only on platform,
        // version and language.
        wWWForm.AddField("version_code", GlobalVars.VERSION_CODE);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.VERSION_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 进入地图存储分数
    /// </summary>
    /// <param name="callBack"></param>
    public void GetSaveScoreToServer(int score, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // score is converted to text before posting; for example, 85 becomes "85".
        wWWForm.AddField("child_score", score.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVESCOREURL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 离开地图时保存该记录
    /// </summary>
    /// <param name="callBack"></param>
    public void GetSaveReadingRecordsToServer(int use_time, int score, string correct_rate, Action<string> callBack, int isQuit = -1)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // Integer inputs become decimal strings, while correct_rate is already a string and is
        // posted as given.
        wWWForm.AddField("use_time", use_time.ToString());
        wWWForm.AddField("score", score.ToString());
        wWWForm.AddField("correct_rate", correct_rate);
        // The default -1 omits is_quit. Any other value is sent through the int overload, so 0
        // posts is_quit=0 and 1 posts is_quit=1.
        if (isQuit != -1) wWWForm.AddField("is_quit", isQuit);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVERECORDSURL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取上一次地图选择
    /// </summary>
    /// <param name="callBack"></param>
    public void GetNewReadingRecordsToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Only the current book id is sent.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETNEWREADINGURL, headers, wWWForm.data, callBack));
    }

    public void getReadingRecordsForIndexToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body for a parameterless record summary.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETREADINGFORINDEXURL, headers, wWWForm.data, callBack));
    }

    public void getReadingRecordsToServer(int page_no, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The int overload posts page_no as decimal text; there is no lower bound, so 0 or a
        // negative number is sent as is.
        wWWForm.AddField("page_no", page_no);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETREADINGRECORDSURL, headers, wWWForm.data, callBack));
    }

    public void getAccountDetailToServer(int page_no, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Paged like getReadingRecordsToServer, with the same unchecked page_no.
        wWWForm.AddField("page_no", page_no);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETACCOUNTDETAILURL, headers, wWWForm.data, callBack));
    }

    public void getRankForBookToServer(int page_no, string bookid, string position, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Unlike most book-scoped calls, the book id comes from the bookid argument, not
        // GlobalVars.BookId. position is posted as a string.
        wWWForm.AddField("page_no", page_no);
        wWWForm.AddField("book_id", bookid);
        wWWForm.AddField("position", position);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETRANKFORBOOKURL, headers, wWWForm.data, callBack));
    }

    public void getRankForAllToServer(int page_no, string position, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The same paging and position as getRankForBookToServer, without a book id.
        wWWForm.AddField("page_no", page_no);
        wWWForm.AddField("position", position);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETRANKFORALLURL, headers, wWWForm.data, callBack));
    }

    public void getTodayTaskOnIndexToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body; no date or plan is sent.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETTODAYYASKONINDEXURL, headers, wWWForm.data, callBack));
    }

    public void getGiftBoxListOnMapToServer(string plan_id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // plan_id only; getOpenGiftBoxListOnMapToServer adds a page number.
        wWWForm.AddField("plan_id", plan_id);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETGIFTBOXLISTONMAPURL, headers, wWWForm.data, callBack));
    }

    public void getOpenGiftBoxListOnMapToServer(string plan_id, string page_no, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Both values are strings here, and page_no is not parsed or checked.
        wWWForm.AddField("plan_id", plan_id);
        wWWForm.AddField("page_no", page_no);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETOPENGIFTBOXURL, headers, wWWForm.data, callBack));
    }

    public void getGiftBoxListOnPlanToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // A parameterless plan-level listing, the counterpart of getGiftBoxListOnMapToServer
        // without a plan id.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETGIFTBOXLISTONPLANURL, headers, wWWForm.data, callBack));
    }

    public void getOpenGiftBoxListOnPlanToServer(string page_no, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // page_no is sent as the given string.
        wWWForm.AddField("page_no", page_no);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETOPENGIFTBOXONPLANURL, headers, wWWForm.data, callBack));
    }

    public void getActivityToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // version_code is added first on every platform; app_assetbundle follows only on the three
        // listed platforms, as in GetBattleToServer.
        wWWForm.AddField("version_code", GlobalVars.VERSION_CODE);
        if (Application.platform == RuntimePlatform.Android)
        {
            wWWForm.AddField("app_assetbundle", "android");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            wWWForm.AddField("app_assetbundle", "ios");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            wWWForm.AddField("app_assetbundle", "windows");
        }
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.ACTIVITY_URL, headers, wWWForm.data, callBack));
    }

    public void getUserHelpToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body, with the usual token and language headers.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.USERHELP_URL, headers, wWWForm.data, callBack));
    }

    //微信未登录、手机号未登录，游客未登录时注册页面提示
    public void getRegisterPromptToServer(Action<string> callBack)
    {
        // A placeholder body plus the token header, which is sent even while the user is not
        // logged in.
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.REGISTERPROMPT_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 根据成绩的ID判断当前得分等级
    /// </summary>
    /// <param name="score"></param>
    /// <param name="callBack"></param>
    public void getTabInfoToServer(int score, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Posts the current book id and the score as text; for example, 90 is sent as "90".
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("score", score.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETTABINFO_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取配音列表
    /// </summary>
    /// <param name="pageno"></param>
    /// <param name="callBack"></param>
    public void getDubbingListToServer(int pageno, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // pageno is converted with ToString, so the posted text is the same as the int overload
        // elsewhere would produce.
        wWWForm.AddField("page_no", pageno.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETDUBBINGLIST_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 删除配音
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callBack"></param>
    public void getDeleteDubbingToServer(int id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The dubbing id is sent as text under the plain key id.
        wWWForm.AddField("id", id.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DELETEDUBBING_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取配音详情
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callBack"></param>
    public void getDubbingDetailsInfoToServer(int id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Same key and conversion as getDeleteDubbingToServer, but to the details URL, so only the
        // URL separates fetching from deleting.
        wWWForm.AddField("id", id.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETDETAILSINFO_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 长配音保存至服务器，一次尽量上传一段绘本的音频和脚本文件
    /// </summary>
    /// <param name="score"></param>
    /// <param name="callBack"></param>
    public void getSaveZipToServer(int score, byte[] bytes, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        // score goes through the int overload, while bytes go in as the file part named zip. That
        // makes the form multipart, so its headers are copied only after both are added.
        wWWForm.AddField("score", score);
        wWWForm.AddBinaryData("zip", bytes);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVEZIP_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 配音分享至瞩目统计
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callBack"></param>
    public void getDubbingShareToServer(int id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // The id is posted as voice_id rather than id.
        wWWForm.AddField("voice_id", id.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.DUBBINGSHARE_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 配音分享领取奖励
    /// </summary>
    /// <param name="id"></param>
    /// <param name="target"></param>
    /// <param name="callBack"></param>
    public void getShareAwardToServer(int id, int target, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // id is sent as text under id; the reward target follows.
        wWWForm.AddField("id", id.ToString());
        wWWForm.AddField("target", target.ToString());//target值：0 - 领取积分， 1 - 领取自选奖品
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SHAREAWARD_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 儿童阅读成绩弹框更新星星
    /// </summary>
    /// <param name="callBack"></param>
    public void getSaveBookStarToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Only the current GlobalVars.BookId is sent; the star count comes back in the reply.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.PREDICTBOOKSTAR_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取任务列表
    /// </summary>
    /// <param name="callBack"></param>
    public void getTaskToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body for the task list.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETTASK_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取任务结果
    /// </summary>
    /// <param name="type"></param>
    /// <param name="id"></param>
    /// <param name="callBack"></param>
    public void getTaskResultToServer(string type, int id, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("task_type", type);//值为 story（绘本）、team（身份库）
        // The task id is converted to text; the type is forwarded as the caller's string.
        wWWForm.AddField("task_id", id.ToString());
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETTASKRESULT_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 保存绘本单元得分
    /// </summary>
    /// <param name="score"></param>
    /// <param name="callBack"></param>
    public void saveUnitScoreToServer(string unit, string score, string time, string correctrate, Action<string> callBack)
    {
        // Every value arrives as a string and is posted untouched, together with the current
        // GlobalVars.BookId.
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("unit", unit);
        wWWForm.AddField("score", score);
        wWWForm.AddField("use_time", time);
        wWWForm.AddField("correct_rate", correctrate);

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVEUNITRECORDS_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取绘本单元得分
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="callBack"></param>
    public void getUnitScoreToServer(string unit, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Reads the unit named by the caller for the current book; saveUnitScoreToServer writes
        // the same book and unit pair.
        wWWForm.AddField("book_id", GlobalVars.BookId);
        wWWForm.AddField("unit", unit);

        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.GETUNITRECORDS_URL, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取阅读目标
    /// </summary>
    /// <param name="callBack"></param>
    public void getReadInfoToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body for the reading-target request.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SHOWREADINFO, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取点评绘本列表数据
    /// </summary>
    /// <param name="pageno"></param>
    /// <param name="callBack"></param>
    public void getEnglishBookListToServer(string pageno, Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // pageno is a string here, unlike getDubbingListToServer, which takes an int.
        wWWForm.AddField("page_no", pageno);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SHOWENGLISHBOOKLIST, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// 获取分析
    /// </summary>
    /// <param name="callBack"></param>
    public void getAppDebugToServer(Action<string> callBack)
    {
        WWWForm wWWForm = new WWWForm();
        // Placeholder body; fetches data from the APPDEBUG endpoint.
        wWWForm.AddField(NoParamkey, NoParamvalue);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.APPDEBUG, headers, wWWForm.data, callBack));
    }

    /// <summary>
    ///  记录分析
    /// </summary>
    /// <param name="info"></param>
    /// <param name="callBack"></param>
    public void getSaveAppDebugToServer(string info, Action<string> callBack = null)
    {
        // A missing callback is replaced by the no-op APPDebug before the flag is checked, so
        // FastWWW always receives a non-null callback.
        callBack = callBack ?? APPDebug;
        // While GlobalVars.IsAppDebug is false, nothing is sent and callBack is not invoked, which
        // lets callers log freely without sending anything.
        if (!GlobalVars.IsAppDebug)
        {
            return;
        }
        WWWForm wWWForm = new WWWForm();
        // Each record carries the device's unique identifier plus the caller's text, so entries
        // can be grouped by device.
        wWWForm.AddField("did", SystemInfo.deviceUniqueIdentifier);
        wWWForm.AddField("info", info);
        Dictionary<string, string> headers = new Dictionary<string, string>(wWWForm.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.SAVEAPPDEBUG, headers, wWWForm.data, callBack));
    }

    /// <summary>
    /// Empty sink used as the default callback for getSaveAppDebugToServer; it discards the server
    /// reply.
    /// </summary>
    void APPDebug(string str)
    {

    }


}
