using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

// The app's general helpers: scenes, camera and AI, server replies, errors and wait panels.
public class MethodManager : SingletonMonoBehaviour<MethodManager> {

    // Network reachable. Only asks: the callers choose what to do offline (the server heartbeat shows panel 28).
    public bool GetNetworkState() {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    // A server reply as JSON; null (and onError(code, message)) when its errorcode is not 0.
    // The message is shown (error panel 999). A reply without errorcode (the account server's) counts as a success.
    public JObject ToJObject(string reply, Action<int, string> onError = null) {
        JObject json;
        try {
            json = JObject.Parse(reply ?? string.Empty);
        } catch (JsonReaderException e) {
            DebugLogManager.DebugErrorInfo("ToJObject: not a JSON object: " + reply + "\n" + e.Message);
            if (onError != null) {
                onError(-1, e.Message);
            }
            return null;
        }
        JToken code = json["errorcode"];
        if (code == null || code.Type == JTokenType.Null) {
            return json;
        }
        int errorCode;
        if (!int.TryParse(code.ToString(), out errorCode)) {
            errorCode = -1;
        }
        if (errorCode == 0) {
            return json;
        }
        JToken msgToken = json["msg"];
        string msg = msgToken == null || msgToken.Type == JTokenType.Null ? string.Empty : msgToken.ToString();
        DebugLogManager.DebugInfo("ToJObject errorcode = " + errorCode + " msg = " + msg);
        if (!string.IsNullOrEmpty(msg)) {
            OpenErrorInfo(msg);
        }
        if (onError != null) {
            onError(errorCode, msg);
        }
        return null;
    }

    // Now, in unix seconds.
    public long GetSysTime() {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    // Shows the error panel (999) with the message.
    public void OpenErrorInfo(string message) {
        Singleton<PanelManager>.Instance.OpenPanel(999, false, true, false);
        ErrorInfoManager view = ResManager.GetInstance().GetCompentForID<ErrorInfoManager>(999);
        view.SetInfo(message);
    }

    // The pressed feedback of a button whose onClick the caller wires itself (the button shrinks while held).
    public void UIClickCall(GameObject target, UnityAction onClick) {
        if (target.GetComponent<UIClickEffect>() == null) {
            target.AddComponent<UIClickEffect>();
        }
    }

    // Forgets the login: the tokens LoginController keeps in PlayerPrefs, and the one in use.
    public void DeleteToken() {
        PlayerPrefs.DeleteKey("access_token");
        PlayerPrefs.DeleteKey("access_token_expires");
        PlayerPrefs.DeleteKey("refresh_token");
        PlayerPrefs.DeleteKey("refresh_token_expires");
        PlayerPrefs.DeleteKey("token_time");
        PlayerPrefs.DeleteKey("reToken_time");
        PlayerPrefs.Save();
        GlobalVars.AUTH_TOKEN = string.Empty;
    }

    // Starts the server heartbeat (TimerObjManager): network checks and the token's refresh.
    public void ServerHeart() {
        TimerObjManager.Instance.StartHeart();
    }

    // Reloads the user's data (coins, VIP, settings) from the server into GlobalVars.UserDatas.
    public void UpdateUserDataInfo() {
        SingletonMonoBehaviour<NetManager>.Instance.GetUserInitInfo(Singleton<LoginController>.Instance.UserInfoCallBack);
    }

    // The wait panel (46) with its text and progress.
    public void OpenWaitLoadingUI(string text, bool show) {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.WaitLoadingUI, true, false, false);
        WaitLoadingView v = ResManager.GetInstance().GetCompentForID<WaitLoadingView>((int)ModuleID.WaitLoadingUI);
        v.SetInfo(text, show);
    }

    // Updates the open wait panel; nothing when it is not open.
    public void SetProcess(string text, bool show, float progress) {
        WaitLoadingView v = ResManager.GetInstance().GetCompentForID<WaitLoadingView>((int)ModuleID.WaitLoadingUI);
        if (v != null && v.gameObject.activeSelf) {
            v.SetInfo(text, show, progress);
        }
    }

    // Loads a scene through the loading scene.
    public void LoadSceneManager(string scene, bool flag1 = false, bool flag2 = false) {
        throw new NotImplementedException("see issue 5");
    }

    public void AudioLanguage(string cnAudio, string enAudio, Action callback) {
        throw new NotImplementedException("see issue 6");
    }

    public void DeleteLocalBook(string bookId) {
        throw new NotImplementedException("see issue 6");
    }

    public void IosHide(GameObject target) {
        throw new NotImplementedException("see issue 6");
    }

    public void CloseAI() {
        throw new NotImplementedException("see issue 6");
    }

    public void OpenAI() {
        throw new NotImplementedException("see issue 11");
    }

    public void MainCameraState(bool state, bool flag = false) {
        throw new NotImplementedException("see issue 11");
    }

    // The saved magic setting to MagicStrickController.
    public void SetMagicState() {
        throw new NotImplementedException("see issue 7");
    }

    // Saves the magic setting (IsOpenMagic).
    public void CacheMagic() {
        throw new NotImplementedException("see issue 15");
    }

    public bool GetCacheMagic() {
        throw new NotImplementedException("see issue 15");
    }
}
