/*
 * Drives the app's login as a set of asynchronous steps whose outcome is published through
 * LoginState. Login can start from the web login page, from WeChat authorisation, or from a
 * stored-token check that may refresh the access token first. Tokens and their timestamps are kept
 * in PlayerPrefs and copied into GlobalVars. A login then loads the user record and the default
 * child record, and the child record's parse is the only place that sets SUCCESS. Web-page
 * messages are routed through WebPageController.OnMessageReceived, which WebLogin and ToAddBaby
 * each replace with their own handler.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LoginController : Singleton<LoginController>
{
	/// <summary>
	/// Starts at NONE and is changed through LoginState, so every transition is logged.
	/// </summary>
	private LoginStateEnum mLoginState = LoginStateEnum.NONE;
	/// <summary>
	/// Set by WebLogin from OpenURL. The wechatLogin branch hides this view, so WebLogin must have
	/// opened it before that message arrives.
	/// </summary>
	private UniWebView mWebView;
	/// <summary>
	/// Written by WeChatAuthRes and read by LoginByWechat, so the auth result must arrive before
	/// the WeChat login request is sent.
	/// </summary>
	private string WechatAuthCode;
	public LoginStateEnum LoginState
	{
		get
		{
			return this.mLoginState;
		}
		set
		{
			Debug.Log("set NewLoginState = " + value);
			this.mLoginState = value;
		}
	}
	/// <summary>
	/// Filled together with ERROR1000 or UNKNOWNERROR. Other failure states leave the previous text
	/// in place.
	/// </summary>
	public string ErrorMsg;
	/// <summary>
	/// Margin subtracted from the access-token lifetime so that TOKEN_TIMEOUT reaches zero early.
	/// For example, an expiry of 7200 gives a timeout of 6600.
	/// </summary>
	private readonly int tokenLimitTime = 600;
	/// <summary>
	/// Sent unchanged as the force flag of the WeChat login request.
	/// </summary>
	public string LoginForce = "0";
	/// <summary>
	/// The handler is installed before the page opens so that no page message is missed. It
	/// replaces any handler set earlier, including the one from ToAddBaby.
	/// </summary>
	public void WebLogin()
	{
		this.LoginState = LoginStateEnum.NONE;
		WebPageController.Instance.OnMessageReceived = delegate(UniWebViewMessage message)
		{
			Debug.Log(message.Path);
			if (message.Path.Equals("login") || message.Path.Equals("regist"))
			{
				string accessToken = message.Args["access_token"];
				string accessTokenExpires = message.Args["access_token_expires"];
				string refreshToken = message.Args["refresh_token"];
				string refreshTokenExpires = message.Args["refresh_token_expires"];
				// A registration message carries no hasChild argument and is treated as 0, so a
				// new account always goes to the add-baby page.
				int hasChild = (!message.Path.Equals("regist")) ? int.Parse(message.Args["hasChild"]) : 0;
				Debug.Log(string.Concat(new string[]
				{
					"WebLogin access_token_expires=",
					accessTokenExpires,
					" refresh_token_expires=",
					refreshTokenExpires,
					" hasChild = ",
					hasChild.ToString()
				}));
				// Tokens are cached before branching, so both the add-baby path and the user-info
				// path have AUTH_TOKEN set.
				this.LoginTokenCache(accessToken, accessTokenExpires, refreshToken, refreshTokenExpires);
				if (hasChild == 0)
				{
					this.ToAddBaby();
				}
				else
				{
					this.LoginSuccess(accessToken);
				}
			}
			else if (message.Path.Equals("wechatLogin"))
			{
				// Without WeChat installed, only a prompt is shown inside the page, and the web
				// view stays open.
				if (!OpenSDKController.Instance.WeChatCheck())
				{
					WebPageController.Instance.EvaluateJavaScript("Prompt('您还没有安装微信！')");
				}
				else
				{
					Debug.Log("WeChatLogin + mWebView.Hide:" + this.mWebView);
					// The view is hidden rather than closed. If authorisation then fails,
					// WeChatAuthRes calls WebLogin, which opens the login URL again.
					this.mWebView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
					this.WeChatLogin();
				}
			}
		};
		this.mWebView = WebPageController.Instance.OpenURL(GlobalVars.LOGINURL, null);
		WebPageController.Instance.SetSystemInfo();
	}
	public void WeChatLogin()
	{
		Debug.Log("WeChatLogin===========");
		OpenSDKController.Instance.WechatAuth(0);
	}
	/// <summary>
	/// Expiry strings go through int.Parse, which throws on non-numeric text after both tokens are
	/// already stored. Both timestamps get the same sysTime, so CheckToken measures refresh-token
	/// age and access-token age from this one moment.
	/// </summary>
	private void LoginTokenCache(string access_token, string access_token_expires, string refresh_token, string refresh_token_expires)
	{
		Debug.Log("LoginController LoginTokenCache");
		PlayerPrefs.SetString("access_token", access_token);
		PlayerPrefs.SetString("refresh_token", refresh_token);
		int num = int.Parse(access_token_expires);
		int num2 = int.Parse(refresh_token_expires);
		PlayerPrefs.SetInt("access_token_expires", num);
		PlayerPrefs.SetInt("refresh_token_expires", num2);
		long sysTime = MethodManager.Instance.GetSysTime();
		PlayerPrefs.SetString("reToken_time", sysTime + string.Empty);
		PlayerPrefs.SetString("token_time", sysTime + string.Empty);
		GlobalVars.AUTH_TOKEN = access_token;
		// For example, access_token_expires 7200 gives TOKEN_TIMEOUT 6600.
		GlobalVars.TOKEN_TIMEOUT = (float)(num - this.tokenLimitTime);
	}
	private void LoginSuccess(string token)
	{
		Debug.Log("LoginController LoginSuccess");
		WebPageController.Instance.CloseWebView(false);
		GlobalVars.AUTH_TOKEN = token;
		this.GetInitUserInfo();
	}
	/// <summary>
	/// A code of 0 continues with the WeChat login request. Any other code returns to the web login
	/// page.
	/// </summary>
	public void WeChatAuthRes(int code, string str)
	{
		Debug.Log("WeChatAuthRes =" + code);
		this.WechatAuthCode = str;
		if (code != 0)
		{
			this.WebLogin();
		}
		else
		{
			this.LoginByWechat();
		}
	}
	/// <summary>
	/// Posts the stored refresh token. isLogin decides whether a successful refresh continues into
	/// loading user data or only hands the new token to the page.
	/// </summary>
	public void RefreshToken(bool isLogin = false)
	{
		Debug.Log("RefreshToken Request");
		string refreshToken = PlayerPrefs.GetString("refresh_token");
		NameValueCollection nameValueCollection = new NameValueCollection();
		nameValueCollection.Add("refresh_token", refreshToken);
		WWWManager.Instance.Post(GlobalVars.ACCOUNTBASE_URL + "api/v1/refreshToken", nameValueCollection, delegate(WWWResponse response)
		{
			if (!string.IsNullOrEmpty(response.ErrorText))
			{
				Debug.Log("RefreshToken Error = " + response.ErrorText);
				this.LoginState = LoginStateEnum.WWWERROR;
				return;
			}
			string data = response.getData<string>();
			this.RefreshTokenHandler(data, isLogin);
		}, false);
	}
	/// <summary>
	/// Only the access token, its expiry and token_time are updated. reToken_time is left alone, so
	/// the refresh-token age keeps counting from the last full login. A null parse result sets
	/// RELOGIN.
	/// </summary>
	public void RefreshTokenHandler(string jsonStr, bool isLogin)
	{
		Debug.Log("RefreshTokenHandler");
		Newtonsoft.Json.Linq.JObject jObject = MethodManager.Instance.ToJObject(jsonStr, new Action<int, string>(this.WWWErrorHandler));
		if (jObject != null)
		{
			string text = jObject["access_token"].Value<string>();
			int num = jObject["expires_in"].Value<int>();
			PlayerPrefs.SetString("access_token", text);
			PlayerPrefs.SetInt("access_token_expires", num);
			long sysTime = MethodManager.Instance.GetSysTime();
			PlayerPrefs.SetString("token_time", sysTime + string.Empty);
			GlobalVars.AUTH_TOKEN = text;
			GlobalVars.TOKEN_TIMEOUT = (float)(num - this.tokenLimitTime);
			if (isLogin)
			{
				this.GetInitUserInfo();
			}
			else
			{
				// The token is placed between double quotes inside a call to the page's
				// refreshToken JavaScript function.
				WebPageController.Instance.EvaluateJavaScript("refreshToken(\"" + text + "\")");
			}
		}
		else
		{
			this.LoginState = LoginStateEnum.RELOGIN;
		}
	}
	public void CheckToken()
	{
		// In this mode the stored expiry checks are skipped, and the current GlobalVars.AUTH_TOKEN
		// is sent straight to the server for validation.
		if (GlobalVars.IsHideH5)
		{
			Debug.Log("H>>2");
			this.LoginState = LoginStateEnum.WAITING;
			WWWManager.Instance.Post(GlobalVars.CHECKTOKEN, new NameValueCollection
			{

				{
					"access_token",
					GlobalVars.AUTH_TOKEN
				}
			}, delegate(WWWResponse response)
			{
				if (!string.IsNullOrEmpty(response.ErrorText))
				{
					Debug.Log("CheckTokenInfo Error = " + response.ErrorText);
					this.LoginState = LoginStateEnum.WWWERROR;
					return;
				}
				string data = response.getData<string>();
				this.LoginCheckTokenHandler(data);
			}, true);
			return;
		}
		try
		{
			this.LoginState = LoginStateEnum.NONE;
			if (!PlayerPrefs.HasKey("access_token"))
			{
				this.LoginState = LoginStateEnum.RELOGIN;
			}
			else
			{
				int @int = PlayerPrefs.GetInt("refresh_token_expires");
				string @string = PlayerPrefs.GetString("refresh_token");
				int int2 = PlayerPrefs.GetInt("access_token_expires");
				// PlayerPrefs.GetString returns an empty string for a missing key. long.Parse then
				// throws, and the catch below turns that into RELOGIN.
				long num = long.Parse(PlayerPrefs.GetString("reToken_time"));
				string string2 = PlayerPrefs.GetString("access_token");
				GlobalVars.AUTH_TOKEN = string2;
				Debug.Log(string.Concat(new object[]
				{
					"CheckToken access_token_expires=",
					int2,
					" refresh_token_expires=",
					@int
				}));
				long sysTime = MethodManager.Instance.GetSysTime();
				long num2 = sysTime - num;
				// The remaining refresh lifetime is refresh_token_expires minus the time elapsed
				// since reToken_time. For example, 2592000 − 2500000 = 92000, which is above
				// 86400, so the check continues. At 86400 or less, a new login is required.
				if ((long)@int - num2 <= 86400L)
				{
					this.LoginState = LoginStateEnum.RELOGIN;
				}
				else
				{
					num = long.Parse(PlayerPrefs.GetString("token_time"));
					sysTime = MethodManager.Instance.GetSysTime();
					num2 = sysTime - num;
					// The remaining access lifetime is the expiry minus the margin minus the time
					// elapsed since token_time. For example, 7200 − 600 − 7000 = −400, which
					// triggers a refresh that then goes on to load user info.
					GlobalVars.TOKEN_TIMEOUT = (float)int2 - (float)this.tokenLimitTime - (float)num2;
					if (GlobalVars.TOKEN_TIMEOUT <= 0f)
					{
						this.LoginState = LoginStateEnum.WAITING;
						this.RefreshToken(true);
					}
					else if (!string.IsNullOrEmpty(string2))
					{
						this.LoginState = LoginStateEnum.WAITING;
						WWWManager.Instance.Post(GlobalVars.CHECKTOKEN, new NameValueCollection
						{

							{
								"access_token",
								GlobalVars.AUTH_TOKEN
							}
						}, delegate(WWWResponse response)
						{
							if (!string.IsNullOrEmpty(response.ErrorText))
							{
								Debug.Log("CheckTokenInfo Error = " + response.ErrorText);
								this.LoginState = LoginStateEnum.WWWERROR;
								return;
							}
							string data = response.getData<string>();
							this.LoginCheckTokenHandler(data);
						}, true);
					}
					else
					{
						this.LoginState = LoginStateEnum.RELOGIN;
					}
				}
			}
		}
		catch (Exception ex)
		{
			this.LoginState = LoginStateEnum.RELOGIN;
			Debug.Log("CheckToken Exception: " + ex);
		}
	}
	/// <summary>
	/// Only a parsed object moves on to loading user info. On a null result, LoginState is whatever
	/// WWWErrorHandler set, and it stays unchanged for error code 0.
	/// </summary>
	private void LoginCheckTokenHandler(string jsonStr)
	{
		Debug.Log("CheckTokenHandler result = " + jsonStr);
		Newtonsoft.Json.Linq.JObject jObject = MethodManager.Instance.ToJObject(jsonStr, new Action<int, string>(this.WWWErrorHandler));
		if (jObject != null)
		{
			Debug.Log("CheckTokenHandler jObj != null");
			this.GetInitUserInfo();
		}
	}
	/// <summary>
	/// UserDatas is replaced with a new object before the request, so fields from an earlier login
	/// are dropped even if the request fails. The posted pair holds placeholder values only.
	/// </summary>
	private void GetInitUserInfo()
	{
		NetManager.Instance.GetActiveLoginInfo(new Action<string>(this.ActiveLoginCallBack));
		Debug.Log("LoginController GetInitUserInfo");
		this.LoginState = LoginStateEnum.WAITING;
		GlobalVars.UserDatas = new UserData();
		WWWManager.Instance.Post(GlobalVars.USERDATA_URL, new NameValueCollection
		{

			{
				"null",
				"null"
			}
		}, delegate(WWWResponse response)
		{
			if (!string.IsNullOrEmpty(response.ErrorText))
			{
				Debug.Log("GetInitUserInfo Error = " + response.ErrorText);
				this.LoginState = LoginStateEnum.WWWERROR;
				return;
			}
			string data = response.getData<string>();
			this.UserInfoCallBack(data);
		}, true);
	}
	private void ActiveLoginCallBack(string str)
	{
	}
	/// <summary>
	/// Error code 1000 is reported as ERROR1000 together with the server message. Other codes go to
	/// WWWErrorHandler. The expiry values are read as strings and parsed later in LoginTokenCache.
	/// </summary>
	public void LoginByWechat()
	{
		Debug.Log("LoginController LoginByWechat");
		NetManager.Instance.LoginByWechat(this.WechatAuthCode, this.LoginForce, delegate(string jsonStr)
		{
			Debug.Log("LoginByWechat Result received");
			Newtonsoft.Json.Linq.JObject jObject = MethodManager.Instance.ToJObject(jsonStr, delegate(int errorCode, string msg)
			{
				Debug.Log("errorCode:" + errorCode + " msg:" + msg);
				if (errorCode == 1000)
				{
					this.LoginState = LoginStateEnum.ERROR1000;
					this.ErrorMsg = msg;
				}
				else
				{
					this.WWWErrorHandler(errorCode, msg);
				}
			});
			if (jObject != null)
			{
				string accessToken = jObject["info"]["access_token"].Value<string>();
				string accessTokenExpires = jObject["info"]["access_token_expires_in"].Value<string>();
				string refreshToken = jObject["info"]["refresh_token"].Value<string>();
				string refreshTokenExpires = jObject["info"]["refresh_token_expires_in"].Value<string>();
				int hasChild = jObject["info"]["has_child"].Value<int>();
				this.LoginTokenCache(accessToken, accessTokenExpires, refreshToken, refreshTokenExpires);
				// Only has_child equal to 1 continues to user info. Any other value opens the
				// add-baby page, which is the reverse of WebLogin's test of 0.
				if (hasChild == 1)
				{
					this.GetInitUserInfo();
				}
				else
				{
					this.ToAddBaby();
				}
			}
		});
	}
	/// <summary>
	/// Replaces the login message handler, so login messages are ignored while this page is open.
	/// On addbaby, an existing UserDatas means only the default child record is fetched. Otherwise
	/// the whole user record is loaded again.
	/// </summary>
	public void ToAddBaby()
	{
		Debug.Log("LoginController ToAddBaby");
		WebPageController.Instance.OnMessageReceived = delegate(UniWebViewMessage message)
		{
			Debug.Log("ToAddBaby : " + message.RawMessage);
			if (message.Path.Equals("addbaby"))
			{
				WebPageController.Instance.CloseWebView(false);
				this.LoginState = LoginStateEnum.WAITING;
				if (GlobalVars.UserDatas != null)
				{
					NetManager.Instance.GetDefaultChildInfo(new Action<string>(this.DefaultChildInfoCallBack));
				}
				else
				{
					this.GetInitUserInfo();
				}
			}
		};
		WebPageController.Instance.OpenURL(GlobalVars.BASE_URL + "html/v3/family/views/add_baby.html", null);
	}
	/// <summary>
	/// Any missing key or int.Parse failure sets USERERROR. Fields assigned before the failure keep
	/// their values.
	/// </summary>
	public void UserInfoCallBack(string str)
	{
		Debug.Log("LoginController 用户数据=" + str);
		Newtonsoft.Json.Linq.JObject jObject = MethodManager.Instance.ToJObject(str, new Action<int, string>(this.WWWErrorHandler));
		if (jObject != null)
		{
			try
			{
				GlobalVars.UserDatas.UserGold = int.Parse(jObject["info"]["user_money"].Value<string>());
				GlobalVars.UserDatas.VipExpired = jObject["info"]["vip_expired"].Value<string>();
				GlobalVars.UserDatas.NetworkState = jObject["info"]["user_network"].Value<string>();
				GlobalVars.UserDatas.EyeModelTime = int.Parse(jObject["info"]["user_eye_model_time"].Value<string>());
				GlobalVars.UserDatas.MsgState = int.Parse(jObject["info"]["user_notify_status"].Value<string>());
				if (jObject["info"]["is_vip"].Value<string>() == "1")
				{
					GlobalVars.UserDatas.IsVip = true;
				}
				else
				{
					GlobalVars.UserDatas.IsVip = false;
				}
				// A has_child value of "0" stops at NOCHILD. Any other value requests the default
				// child record, whose callback decides the final state.
				if (jObject["info"]["has_child"].Value<string>() == "0")
				{
					this.LoginState = LoginStateEnum.NOCHILD;
				}
				else
				{
					WWWManager.Instance.Post(GlobalVars.DEFAULTCHILD_URL, new NameValueCollection
					{

						{
							"null",
							"null"
						}
					}, delegate(WWWResponse response)
					{
						if (!string.IsNullOrEmpty(response.ErrorText))
						{
							Debug.Log("GetDefaultChildInfo Error = " + response.ErrorText);
							this.LoginState = LoginStateEnum.WWWERROR;
							return;
						}
						string data = response.getData<string>();
						this.DefaultChildInfoCallBack(data);
					}, true);
				}
				// A channel_status of 0 maps to IsHaveChannel true, and any other value maps to
				// false.
				if (jObject["info"]["channel_status"].Value<int>() == 0)
				{
					GlobalVars.UserDatas.IsHaveChannel = true;
				}
				else
				{
					GlobalVars.UserDatas.IsHaveChannel = false;
				}
			}
			catch (Exception ex)
			{
				this.LoginState = LoginStateEnum.USERERROR;
				Debug.Log("用户数据 JSON Error=" + ex);
			}
		}
	}
	/// <summary>
	/// A parse failure sets CHILDERROR. Reaching the end of the try block is the only way
	/// LoginState becomes SUCCESS.
	/// </summary>
	private void DefaultChildInfoCallBack(string str)
	{
		Debug.Log("LoginController 默认儿童数据=" + str);
		Newtonsoft.Json.Linq.JObject jObject = MethodManager.Instance.ToJObject(str, new Action<int, string>(this.WWWErrorHandler));
		if (jObject != null)
		{
			try
			{
				GlobalVars.UserDatas.ChildId = jObject["info"]["child_id"].Value<string>();
				GlobalVars.UserDatas.Name = jObject["info"]["nickname"].Value<string>();
				GlobalVars.UserDatas.Birthday = jObject["info"]["birthday"].Value<string>();
				GlobalVars.UserDatas.Sex = jObject["info"]["sex"].Value<string>();
				GlobalVars.UserDatas.Avatar = jObject["info"]["avatar"].Value<string>();
				GlobalVars.UserDatas.UserLevel = jObject["info"]["child_level"].Value<int>();
				GlobalVars.UserDatas.UserTotalProcess = jObject["info"]["upgrade_star_total_num"].Value<int>();
				GlobalVars.UserDatas.UserCurProcess = jObject["info"]["upgrade_star_read_num"].Value<int>();
				GlobalVars.UserDatas.ReadBookNum = jObject["info"]["total_read_zip"].Value<int>();
				GlobalVars.UserDatas.ReadDays = jObject["info"]["total_read_day"].Value<int>();
				GlobalVars.UserDatas.ReadMinute = jObject["info"]["total_read_min"].Value<int>();
				GlobalVars.UserDatas.TodayReadMinute = jObject["info"]["today_read_min"].Value<int>();
				GlobalVars.UserDatas.LeadChildNum = jObject["info"]["lead_child_num"].Value<string>();
				this.LoginState = LoginStateEnum.SUCCESS;
			}
			catch (Exception ex)
			{
				this.LoginState = LoginStateEnum.CHILDERROR;
				Debug.Log("默认儿童数据 JSON Error=" + ex);
			}
		}
	}
	/// <summary>
	/// Code 404 sets WWWERROR without a message. Code 0 returns without changing anything. Every
	/// other code sets UNKNOWNERROR and stores msg in ErrorMsg.
	/// </summary>
	private void WWWErrorHandler(int errorCode, string msg)
	{
		if (errorCode == 404)
		{
			this.LoginState = LoginStateEnum.WWWERROR;
			return;
		}
		if (errorCode == 0)
		{
			return;
		}
		this.LoginState = LoginStateEnum.UNKNOWNERROR;
		this.ErrorMsg = msg;
		Debug.Log("WWWErrorHandler:" + msg);
	}
}
