using UnityEngine;

// The app-wide timer object: once the server heartbeat is on (MethodManager.ServerHeart), it looks at the
// network every HeartTime seconds and opens the network-error panel (28) when it is gone, and counts the
// access token's life down (GlobalVars.TOKEN_TIMEOUT) to refresh it in time. Remembers whether the
// network-error panel is showing (NetErrorView clears it when the child confirms; it also goes with its scene).
public class TimerObjManager : SingletonMonoBehaviour<TimerObjManager> {

    //两次检查网络的间隔(秒)
    public float HeartTime = 1f;
    public bool IsShowNetError;

    bool IsHeart;
    float NextHeartTime;

    //开启心跳
    public void StartHeart() {
        IsHeart = true;
        NextHeartTime = Time.time;
    }

    void Update() {
        if (!IsHeart) {
            return;
        }
        //access token 到期前刷新
        if (GlobalVars.TOKEN_TIMEOUT > 0f) {
            GlobalVars.TOKEN_TIMEOUT -= Time.deltaTime;
            if (GlobalVars.TOKEN_TIMEOUT <= 0f && !string.IsNullOrEmpty(GlobalVars.AUTH_TOKEN)) {
                Singleton<LoginController>.Instance.RefreshToken();
            }
        }
        if (Time.time < NextHeartTime) {
            return;
        }
        NextHeartTime = Time.time + HeartTime;
        //断网提示，只打开一次，直到确认（或随场景销毁）
        bool shown = IsShowNetError && ResManager.GetInstance().GetGameObject((int)ModuleID.NetErrorUI) != null;
        if (!shown && !SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState()) {
            IsShowNetError = true;
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.NetErrorUI, false, true, false);
        }
    }
}
