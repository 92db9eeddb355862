// Stand-in of UniWebView 3 (UniWebView, UniWebViewMessage, UniWebViewNativeResultPayload): a web view that loads nothing; the host plays the page's side.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebViewNativeResultPayload
{
    public string identifier;
    public string resultCode;
    public string data;
}

/// <summary>A message the page sends by navigating to "scheme://path?key=value&amp;...".</summary>
public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage) : this()
    {
        RawMessage = rawMessage;
        Args = new Dictionary<string, string>();
        int sep = rawMessage == null ? -1 : rawMessage.IndexOf("://", StringComparison.Ordinal);
        if (sep < 0) {
            Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
            return;
        }
        Scheme = rawMessage.Substring(0, sep);
        string rest = rawMessage.Substring(sep + 3);
        int q = rest.IndexOf('?');
        Path = Uri.UnescapeDataString((q < 0 ? rest : rest.Substring(0, q)).TrimEnd('/'));
        if (q < 0) return;
        foreach (string pair in rest.Substring(q + 1).Split('&')) {
            int eq = pair.IndexOf('=');
            if (eq <= 0) continue;
            string key = Unescape(pair.Substring(0, eq)), value = Unescape(pair.Substring(eq + 1));
            string old;
            Args[key] = Args.TryGetValue(key, out old) ? old + "," + value : value;
        }
    }

    private static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

    public string RawMessage { get; private set; }
    public string Scheme { get; private set; }
    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }
}

/// <summary>
/// The web view records what the app asks of it (URL, HTML, shown state, JavaScript run). Nothing is fetched:
/// the host (the Player's `web` command, or a test) finishes or fails a page load and sends the page's messages
/// through the static Simulate* methods, which reach every live web view that is shown.
/// </summary>
public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);

    public event MessageReceivedDelegate OnMessageReceived;
    public event PageFinishedDelegate OnPageFinished;
    public event PageErrorReceivedDelegate OnPageErrorReceived;

    private static readonly List<UniWebView> live = new List<UniWebView>();

    private readonly List<string> schemes = new List<string> { "uniwebview" };

    /// <summary>Every web view not yet destroyed, oldest first.</summary>
    public static IList<UniWebView> LiveViews {
        get { live.RemoveAll(v => v == null); return live.AsReadOnly(); }
    }

    public Rect Frame { get; set; }
    public string Url { get; private set; }
    public string Html { get; private set; }
    public bool Shown { get; private set; }
    public bool Loading { get; private set; }
    public bool BackButtonEnabled { get; private set; } = true;
    public bool BouncesEnabled { get; private set; } = true;
    public bool ShowSpinnerWhileLoading { get; private set; }
    public string SpinnerText { get; private set; }
    public IList<string> UrlSchemes { get { return schemes.AsReadOnly(); } }
    public List<string> EvaluatedJavaScript { get; } = new List<string>();

    public UniWebView() { live.Add(this); }

    void OnDestroy() { live.Remove(this); }

    public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
    {
        Url = url;
        Html = null;
        Loading = true;
    }

    public void LoadHTMLString(string htmlString, string baseUrl, bool skipEncoding = false)
    {
        Html = htmlString;
        Url = baseUrl;
        Loading = true;
    }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Shown = true;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Shown = false;
        if (completionHandler != null) completionHandler();
        return true;
    }

    /// <summary>Recorded in EvaluatedJavaScript; no page runs it, so the completion handler is never answered.</summary>
    public void EvaluateJavaScript(string jsString, Action<UniWebViewNativeResultPayload> completionHandler = null)
    {
        EvaluatedJavaScript.Add(jsString);
    }

    public void AddUrlScheme(string scheme) { if (!schemes.Contains(scheme)) schemes.Add(scheme); }

    public void SetBackButtonEnabled(bool enabled) { BackButtonEnabled = enabled; }

    public void SetBouncesEnabled(bool enabled) { BouncesEnabled = enabled; }

    public void SetShowSpinnerWhileLoading(bool flag) { ShowSpinnerWhileLoading = flag; }

    public void SetSpinnerText(string text) { SpinnerText = text; }

    /// <summary>The page navigated to rawUrl: a message when its scheme is "uniwebview" or one added by AddUrlScheme.</summary>
    public bool ReceiveUrl(string rawUrl)
    {
        UniWebViewMessage message = new UniWebViewMessage(rawUrl);
        if (message.Scheme == null || !schemes.Contains(message.Scheme)) return false;
        if (OnMessageReceived != null) OnMessageReceived(this, message);
        return true;
    }

    /// <summary>The current page finished loading with this HTTP status.</summary>
    public void FinishLoading(int statusCode = 200)
    {
        Loading = false;
        if (OnPageFinished != null) OnPageFinished(this, statusCode, Url);
    }

    /// <summary>The current page failed to load.</summary>
    public void FailLoading(int errorCode, string errorMessage)
    {
        Loading = false;
        if (OnPageErrorReceived != null) OnPageErrorReceived(this, errorCode, errorMessage);
    }

    private static List<UniWebView> ShownViews() { return new List<UniWebView>(LiveViews).FindAll(v => v != null && v.Shown); }

    /// <summary>Host hook: the shown page(s) send rawUrl (e.g. "uniwebview://exit?data=1"); returns how many web views took it.</summary>
    public static int SimulateMessage(string rawUrl)
    {
        int n = 0;
        foreach (UniWebView v in ShownViews()) if (v != null && v.ReceiveUrl(rawUrl)) n++;
        return n;
    }

    /// <summary>Host hook: every shown web view that is loading finishes its page; returns how many did.</summary>
    public static int SimulatePageFinished(int statusCode = 200)
    {
        int n = 0;
        foreach (UniWebView v in ShownViews()) if (v != null && v.Loading) { v.FinishLoading(statusCode); n++; }
        return n;
    }

    /// <summary>Host hook: every shown web view that is loading fails its page; returns how many did.</summary>
    public static int SimulatePageError(int errorCode, string errorMessage)
    {
        int n = 0;
        foreach (UniWebView v in ShownViews()) if (v != null && v.Loading) { v.FailLoading(errorCode, errorMessage); n++; }
        return n;
    }
}
