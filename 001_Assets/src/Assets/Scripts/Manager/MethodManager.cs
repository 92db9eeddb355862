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

    // Loads a scene through the loading scene (Loading loads GlobalVars.CurLoadScene with a progress bar).
    // unloadAssets: free what the scene left behind first; isDownLoading: the loading scene also shows the book download ring.
    public void LoadSceneManager(string scene, bool unloadAssets = false, bool isDownLoading = false) {
        GlobalVars.CurLoadScene = scene;
        Singleton<LoadingModel>.Instance.IsDownLoading = isDownLoading;
        if (unloadAssets) {
            Resources.UnloadUnusedAssets();
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(GlobalVars.LOADING_SCENE);
    }

    // Plays the Chinese or the English voice (by GlobalVars.IsCN); callback when it has played to the end.
    public void AudioLanguage(string cnAudio, string enAudio, Action callback) {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.IsCN ? cnAudio : enAudio, callback);
    }

    // Removes a downloaded book: its package folder and its package record (the family page's delete).
    public void DeleteLocalBook(string bookId) {
        if (string.IsNullOrEmpty(bookId)) {
            return;
        }
        FileManager.DelectDirectory(System.IO.Path.Combine(FileManager.PackagePath, bookId));
        CacheManager.DeletePackageSet(bookId);
        DebugLogManager.DebugInfo("DeleteLocalBook " + bookId);
    }

    // Hides an entry the iOS build does not offer; nothing on other platforms.
    public void IosHide(GameObject target) {
        if (Application.platform == RuntimePlatform.IPhonePlayer && target != null) {
            target.SetActive(false);
        }
    }

    // The scanner's cloud recognition off: matching stops and the AR script pauses (OpenAI turns them back on).
    public void CloseAI() {
        GameObject arCamera = GameObject.Find("ARCamera");
        CoverScanController scanner = arCamera != null ? arCamera.GetComponent<CoverScanController>() : null;
        if (scanner != null) {
            scanner.StopMatch();
            scanner.CloseVoidARBehaviour();
        }
    }

    // The scanner's cloud recognition back on (after CloseAI): the AR script runs and matching starts.
    public void OpenAI() {
        GameObject arCamera = GameObject.Find("ARCamera");
        CoverScanController scanner = arCamera != null ? arCamera.GetComponent<CoverScanController>() : null;
        if (scanner != null) {
            scanner.OpenVoidARBehaviour();
            scanner.StartMatch();
        }
    }

    // Shows (state true) or hides the scanner's camera picture and remembers it in GlobalVars.CameraIsShow, which the
    // home view (MainView) follows when it opens. flag: no caller passes true and the code shows no meaning for it.
    public void MainCameraState(bool state, bool flag = false) {
        GlobalVars.CameraIsShow = state;
        GameObject arCamera = GameObject.Find("ARCamera");
        CoverScanController scanner = arCamera != null ? arCamera.GetComponent<CoverScanController>() : null;
        if (scanner != null && scanner.CameraPlane != null) {
            scanner.CameraPlane.SetActive(state);
        }
    }

    // The magic setting (GlobalVars.IsOpenMagic, saved by CacheMagic) to MagicStrickController.
    public void SetMagicState() {
        SingletonMonoBehaviour<MagicStrickController>.Instance.Active = GlobalVars.IsOpenMagic;
    }

    // Saves the magic setting (IsOpenMagic) so that it outlives a restart.
    public void CacheMagic() {
        PlayerPrefs.SetInt("IsOpenMagic", GlobalVars.IsOpenMagic ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The saved magic setting (now also GlobalVars.IsOpenMagic); none saved yet: the current one.
    public bool GetCacheMagic() {
        if (PlayerPrefs.HasKey("IsOpenMagic")) {
            GlobalVars.IsOpenMagic = PlayerPrefs.GetInt("IsOpenMagic") == 1;
        }
        return GlobalVars.IsOpenMagic;
    }
}
