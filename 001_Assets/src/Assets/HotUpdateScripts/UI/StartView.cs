using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The start scene's view: the H5 switch and the version check, then the user's login state.
public class StartView : SingletonMonoBehaviour<StartView> {

    void Start() {
        SingletonMonoBehaviour<NetManager>.Instance.GetCheckH5StateToServer("android", GlobalVars.VERSION_CODE, H5StateCallBack);
    }

    //H5是否隐藏 (info.status 1: the H5 pages are hidden), then the version check
    void H5StateCallBack(string str) {
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObj != null) {
            GlobalVars.IsHideH5 = jObj["info"]["status"].Value<int>() == 1;
        }
        SingletonMonoBehaviour<NetManager>.Instance.CheckVersion(VersionCallBack);
    }

    //新版本 (info.is_update 1): the update panel with the APK's URL, version and MD5; otherwise go on to the user
    void VersionCallBack(string str) {
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObj == null || jObj["info"]["is_update"].Value<int>() != 1) {
            CheckUserInfo();
            return;
        }
        SingletonMonoBehaviour<VersionChecker>.Instance.ServerMD5 = jObj["info"]["md5"].Value<string>();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.VerionUpdateUI, true, false, false);
        VersionUpdateView view = ResManager.GetInstance().GetCompentForID<VersionUpdateView>((int)ModuleID.VerionUpdateUI);
        view.downURL = jObj["info"]["down_url"].Value<string>();
        view.downCode = jObj["info"]["version_code"].Value<string>();
    }

    //检查用户登录状态 (hidden H5: CheckToken checks GlobalVars.AUTH_TOKEN, the saved token; none saved: the login page)
    public void CheckUserInfo() {
        StopAllCoroutines();
        LoginController login = Singleton<LoginController>.Instance;
        if (GlobalVars.IsHideH5 && !PlayerPrefs.HasKey("access_token")) {
            login.LoginState = LoginStateEnum.NONE;
        } else {
            if (GlobalVars.IsHideH5) {
                GlobalVars.AUTH_TOKEN = PlayerPrefs.GetString("access_token");
            }
            login.CheckToken();
        }
        StartCoroutine(WaitLoginState());
    }

    // Acts on each new LoginState: SUCCESS goes to the scanner, NONE/RELOGIN the login page, NOCHILD the add-baby page.
    IEnumerator WaitLoginState() {
        LoginController login = Singleton<LoginController>.Instance;
        LoginStateEnum last = LoginStateEnum.WAITING;
        while (true) {
            LoginStateEnum state = login.LoginState;
            if (state != last) {
                switch (state) {
                    case LoginStateEnum.SUCCESS:
                        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
                        yield break;
                    case LoginStateEnum.NONE:
                    case LoginStateEnum.RELOGIN:
                        login.WebLogin();
                        break;
                    case LoginStateEnum.NOCHILD:
                        login.ToAddBaby();
                        break;
                    case LoginStateEnum.WAITING:
                        break;
                    case LoginStateEnum.ERROR1000:
                        //账号已在其他设备登录: log in here anyway
                        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.TwoBtnType, "提示", login.ErrorMsg, "继续登录", delegate {
                            login.LoginForce = "1";
                            login.LoginByWechat();
                        }, "取消", delegate {
                            login.LoginState = LoginStateEnum.RELOGIN;
                        });
                        break;
                    default:
                        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "提示", "登录失败，请重试", "重试", CheckUserInfo);
                        break;
                }
                last = login.LoginState;
            }
            yield return null;
        }
    }
}
