/*
 * Keeps one full-screen UniWebView behind a lazily created singleton and opens pages in it with
 * extra query parameters. The camera's VoidARBehaviour is paused while a page is shown and resumed
 * when the view closes. OpenURL records a start time, and Update closes the view if OnPageFinished
 * has not cleared that time within 10 seconds; a page error closes the view and shows a prompt.
 * Messages from the page go to OnMessageReceived when it is set, and otherwise an "exit" path
 * closes the view.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using System.Collections.Specialized;
using System.Collections.Generic;

/// <summary>  
/// Web页
/// </summary> 
public class WebPageController : MonoBehaviour {
	private static WebPageController instance;

	private UniWebView mWebView;
	private VoidARBehaviour ARSDK;
	private float mWaitTime = 0;
	public Action<UniWebViewMessage> OnMessageReceived;

	public static WebPageController Instance
	{
		get
		{
			// A controller already in the scene is reused without InitWebView; OpenURL then
			// creates its web view on first use.
			if (instance == null)
			{
				instance = FindObjectOfType<WebPageController>();
				if (instance == null)
				{
					GameObject go = new GameObject();
					go.name = typeof(WebPageController).Name;
					// AddComponent runs Awake, which sets instance, before InitWebView attaches
					// the view.
					instance = go.AddComponent<WebPageController>();
					instance.InitWebView();
				}
			}
			return instance;
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		} else {
			// A second controller destroys its whole GameObject so that only the first one stays
			// as instance.
			Destroy(gameObject);
		}
		ARSDK = (Camera.main != null) ? Camera.main.GetComponent<VoidARBehaviour> () : null;
	}

	void InitWebView() {
		mWebView = gameObject.AddComponent<UniWebView>();
		mWebView.Frame = new Rect(0, 0, Screen.width, Screen.height);
		mWebView.SetBouncesEnabled(false);
		mWebView.SetBackButtonEnabled(false);
		mWebView.AddUrlScheme("tbopen");
		mWebView.AddUrlScheme("tmall");
		mWebView.OnMessageReceived += OnMessageReceivedHandler;
		mWebView.OnPageErrorReceived += OnPageErrorReceived;
		mWebView.OnPageFinished += OnPageFinished;
	}

	void OnMessageReceivedHandler(UniWebView webView, UniWebViewMessage message) {
		Debug.Log("Web mWebView OnMessageReceived = " + message.RawMessage);
		if (OnMessageReceived != null) {
			OnMessageReceived(message);
		} else if (message.Path.Equals("exit")) {
			CloseWebView(true);
		}
	}

	void OnPageErrorReceived (UniWebView webView, int errorCode, string errorMessage) {
		CloseWebView(false);
		Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "提示", "网络请求异常！", "确定");
	}

	void OnPageFinished (UniWebView webView, int statusCode, string url) {
		mWaitTime = 0;
		mWebView.SetShowSpinnerWhileLoading(false);
	}

	void OnDestroy () {
		DestroyWebView ();
		instance = null;
	}

	void Update () {
		// A mWaitTime of 0 means no load is pending; for a page opened at Time.time 5, the view
		// closes after time 15 unless OnPageFinished resets it first.
		if (mWaitTime > 0 && Time.time - mWaitTime > 10.0f) {
			mWaitTime = 0;
			CloseWebView(false);
		}
	}

	void DestroyWebView () {
		if (mWebView != null) {
			mWebView.OnMessageReceived -= OnMessageReceivedHandler;
			mWebView.OnPageErrorReceived -= OnPageErrorReceived;
			mWebView.OnPageFinished -= OnPageFinished;
			Destroy(mWebView);
			mWebView = null;
		}
	}

	public void CloseWebView(bool clear = false) {
		if (ARSDK != null) {
			ARSDK.EnableAR (true);
		}
		if (clear) {
			// Loading an empty body drops the old page so it is not seen the next time the view is
			// shown; this line and Hide expect the web view to exist.
			mWebView.LoadHTMLString ("<body></body>", mWebView.Url);
		}
		mWebView.Hide();
	}

	public void SetSystemInfo () {
		string jsVar = "setSystemInfo('devideID','" + SystemInfo.deviceUniqueIdentifier + "');";
		jsVar += "setSystemInfo('deviceModel','" + SystemInfo.deviceModel + "');";
		// The device name is escaped for backslashes and single quotes because it sits inside a
		// single-quoted JavaScript string.
		jsVar += "setSystemInfo('deviceBrand','" + SystemInfo.deviceName.Replace("\\", "\\\\").Replace("'", "\\'") + "');";
		jsVar += "setSystemInfo('devideOS','" + SystemInfo.operatingSystem + "');";
		jsVar += "setSystemInfo('appVersion','" + GlobalVars.APP_VERSION + "');";
		Debug.Log ("SetSystemInfo = " + jsVar);
		// Each call adds another handler that runs the script after every later page finish, so
		// the web view must already exist.
		mWebView.OnPageFinished += (UniWebView view, int statusCode, string url) => {
			mWebView.EvaluateJavaScript (jsVar, payload => {
				DebugLogManager.DebugInfo("EvaluateJavaScript = " + payload.data);
			});
		};
	}

	public UniWebView OpenURL(string url, NameValueCollection query = null) {
		// The parameters follow '?' when the URL has no query yet and '&' otherwise; extra query
		// values are escaped but keys are not.
		if (url.IndexOf("?") == -1) {
			url += "?from=unity&lang=cn";
		} else {
			url += "&from=unity&lang=cn";
		}
		if (!string.IsNullOrEmpty(GlobalVars.AUTH_TOKEN)) {
			url += "&token=" + GlobalVars.AUTH_TOKEN;
		}
		if (query != null) {
			foreach (string key in query.AllKeys) {
				string value = WWW.EscapeURL (query [key]);
				url += string.Format("&{0}={1}", key, value);
			}
		}
		// The token is masked as *** so it never appears in the log.
		Debug.Log ("OpenURL = " + (string.IsNullOrEmpty(GlobalVars.AUTH_TOKEN) ? url : url.Replace(GlobalVars.AUTH_TOKEN, "***")));
		if(ARSDK != null) {
			ARSDK.EnableAR (false);
		}
		if (mWebView == null) {
			InitWebView ();
		}
		mWebView.SetShowSpinnerWhileLoading(true);
		mWebView.SetSpinnerText("正在打开，请稍等");
		mWebView.Load (url);
		mWebView.Show ();
		// Starts the 10-second timeout that Update checks.
		mWaitTime = Time.time;
		return mWebView;
	}

	public void SetWebViewVisiable(bool visible) {
		Debug.Log ("SetWebViewVisiable : " + visible);
		if (mWebView != null) {			
			if(visible) {
				mWebView.Show();
			} else {
				mWebView.Hide();
			}
		}
	}

	public void EvaluateJavaScript(string jsStr) {
		DebugLogManager.DebugInfo("EvaluateJavaScript = "+jsStr);
		if (mWebView != null) {
			mWebView.EvaluateJavaScript(jsStr, payload => {
				Debug.Log("EvaluateJavaScript = " + payload.data);
			});
		}
	}

	public void SetLocalBooks () {
		List<PackageSet> packageSets = CacheManager.GetBookPackageCacheList ();
		string[] bookIds = new string[packageSets.Count];
		for (int i = 0; i < packageSets.Count; i++) {
			bookIds [i] = packageSets [i].Id;
		}
		// Ids are joined with commas, so ids a and b are stored as "a,b"; an empty cache stores an
		// empty string.
		string jsVar = "sessionStorage.setItem(\"LocalBooks\",\"" + string.Join(",", bookIds) + "\");";
		Debug.Log ("LocalBooks = " + jsVar);
		mWebView.OnPageFinished += (UniWebView view, int statusCode, string url) => {
			mWebView.EvaluateJavaScript (jsVar, payload => {
				DebugLogManager.DebugInfo("EvaluateJavaScript = " + payload.data);
			});
		};
	}
}
