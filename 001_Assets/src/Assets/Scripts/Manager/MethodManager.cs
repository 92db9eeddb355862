using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

// The app's general helpers: scenes, camera and AI, server replies, errors and wait panels.
public class MethodManager : SingletonMonoBehaviour<MethodManager> {

    // Network reachable.
    public bool GetNetworkState() {
        throw new NotImplementedException("see issue 3");
    }

    // A server reply as JSON; null (and onError(code, message)) when its errorcode is not 0.
    public JObject ToJObject(string reply, Action<int, string> onError = null) {
        throw new NotImplementedException("see issue 3");
    }

    public long GetSysTime() {
        throw new NotImplementedException("see issue 3");
    }

    // Shows the error panel (999) with the message.
    public void OpenErrorInfo(string message) {
        throw new NotImplementedException("see issue 3");
    }

    public void UIClickCall(GameObject target, UnityAction onClick) {
        throw new NotImplementedException("see issue 3");
    }

    public void DeleteToken() {
        throw new NotImplementedException("see issue 3");
    }

    public void ServerHeart() {
        throw new NotImplementedException("see issue 3");
    }

    public void UpdateUserDataInfo() {
        throw new NotImplementedException("see issue 3");
    }

    // The wait panel (46) with its text and progress.
    public void OpenWaitLoadingUI(string text, bool show) {
        throw new NotImplementedException("see issue 4");
    }

    public void SetProcess(string text, bool show, float progress) {
        throw new NotImplementedException("see issue 4");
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
