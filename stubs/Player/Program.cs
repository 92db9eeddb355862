// The Player: plays the app as the Unity player would. It sets up the data folder and settings, starts the web API
// stand-in in-process when asked, builds the start scene, runs frames in real time (30 a second) and takes commands on stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PlayerHost {

public static class Program {
    const string Usage =
@"usage: dotnet run --project stubs/Player -- [--server DIR] [--port P] [--data DIR] [--fresh] [--log FILE|-]
  --server DIR  start the web API stand-in in-process, serving DIR (else the app uses APP_SERVER_URL)
  --port P      its port (default: a free one)
  --data DIR    the data folder (default: APP_DATA_DIR, else <temp>/arbook-data); --fresh empties it first
  --log FILE    the app's log (Debug.Log); default <data>/Player.log, '-' for stderr
commands on stdin (or a piped file), one a line:
  screen                   the active UI as text
  click PATH               tap the object (a path from a root, or its end: 'Cancle', 'BG/Cancle')
  type PATH TEXT           set an input field's text and end the edit
  drag PATH X Y            drag the object by X, Y (a slider is pressed at its middle; its value follows the pointer)
  wait SECONDS             run frames for that long
  scan NAME                the AR camera sees the cover or page marker NAME
  web MESSAGE              the web page sends MESSAGE (uniwebview://path?k=v&...; the scheme may be left out)
  send OBJECT METHOD [ARG] native code calls back: GameObject.Find(OBJECT).SendMessage(METHOD, ARG)
  pause on|off             the app goes to the background (no frames run) or comes back (OnApplicationPause)
  network on|off           the phone loses or regains the network
  video ready [SECONDS]    the video player that opened a video gets it (it then plays; it ends after SECONDS if given)
  video end                the playing video reaches its end
  quit
Quote a path that holds spaces: click ""Canvas/My Panel/Ok"". Of several objects a path matches, click takes those with a
button (a tap handler) and drag those with a drag handler, the last in the screen's order; PATH#N takes the Nth: click cat#2.";

    const double FrameSeconds = 1.0 / 30;
    static readonly object OutLock = new object();
    static bool paused;

    public static int Main(string[] args) {
        string serverData = null, dataDir = null, log = null;
        int port = 0;
        bool fresh = false;
        for (int i = 0; i < args.Length; i++) {
            string next = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i]) {
                case "--server": serverData = next; i++; break;
                case "--port": port = int.Parse(next); i++; break;
                case "--data": dataDir = next; i++; break;
                case "--log": log = next; i++; break;
                case "--fresh": fresh = true; break;
                default: Console.WriteLine(Usage); return args[i] == "--help" || args[i] == "-h" ? 0 : 2;
            }
        }

        // settings first: GlobalVars reads APP_SERVER_URL once, the engine reads APP_DATA_DIR on each use
        dataDir = Path.GetFullPath(dataDir ?? Environment.GetEnvironmentVariable("APP_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "arbook-data"));
        if (fresh && Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("APP_DATA_DIR", dataDir);
        if (log != "-") {
            log = Path.GetFullPath(log ?? Path.Combine(dataDir, "Player.log"));
            Console.SetError(new StreamWriter(log, false, new UTF8Encoding(false)) { AutoFlush = true });
        }
        StubServer server = null;
        if (serverData != null) {
            server = new StubServer(serverData, port) { OnRequest = r => Say("server", r.ToString()) };
            Environment.SetEnvironmentVariable("APP_SERVER_URL", server.BaseUrl);
        }
        Say("player", "data " + dataDir + (log != "-" ? ", log " + log : "") + ", web API " + GlobalVars.BASE_URL
            + (server != null ? " (serving " + server.DataDir + ")" : ""));

        var input = new BlockingCollection<string>();
        new Thread(() => {
            string line;
            while ((line = Console.In.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true, Name = "stdin" }.Start();

        EngineHost.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene(GlobalVars.START_SCENE);
        var watch = new Watch();
        watch.Report();

        var clock = Stopwatch.StartNew();
        double nextFrame = 0, waitUntil = 0;
        while (!EngineHost.QuitRequested) {
            if (clock.Elapsed.TotalSeconds >= waitUntil) {
                if (input.IsCompleted) break;               // end of input, pending waits done
                if (input.TryTake(out string line)) {
                    double wait;
                    if (!Run(line, watch, out wait)) break;
                    waitUntil = clock.Elapsed.TotalSeconds + wait;
                }
            }
            if (!paused) EngineHost.Step();
            // a shown page loads, as on the phone; offline it stays loading
            if (Application.internetReachability != NetworkReachability.NotReachable) UniWebView.SimulatePageFinished();
            watch.Report();
            nextFrame += FrameSeconds;
            double ahead = nextFrame - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else nextFrame = clock.Elapsed.TotalSeconds;
        }
        if (EngineHost.QuitRequested) Say("player", "the app quit");
        server?.Dispose();
        return 0;
    }

    static void Say(string what, string text) {
        lock (OutLock) Console.WriteLine("[" + what + "] " + text);
    }

    // One command; false to stop. wait: real seconds to run frames before the next command.
    static bool Run(string line, Watch watch, out double wait) {
        wait = 0;
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        lock (OutLock) Console.WriteLine("> " + line);
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        try {
            switch (cmd) {
                case "quit":
                    return false;
                case "screen":
                    watch.Report();
                    Console.Write(Screen());
                    break;
                case "wait":
                    wait = double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "click": {
                    GameObject go = Resolve(Unquote(rest), c => c is IPointerClickHandler || c is IPointerDownHandler);
                    if (go != null) EngineHost.Tap(go);
                    break;
                }
                case "type": {
                    string path = FirstWord(ref rest);
                    GameObject go = Resolve(path, c => c is InputField);
                    InputField field = go == null ? null : go.GetComponent<InputField>();
                    if (go != null && field == null) Say("player", path + " is not an input field");
                    if (field != null) {
                        field.text = rest;
                        field.onEndEdit.Invoke(field.text);
                    }
                    break;
                }
                case "drag": {
                    string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 3) { Say("player", "drag PATH X Y"); break; }
                    float x = float.Parse(parts[parts.Length - 2], System.Globalization.CultureInfo.InvariantCulture);
                    float y = float.Parse(parts[parts.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
                    GameObject go = Resolve(Unquote(string.Join(" ", parts.Take(parts.Length - 2))), c => c is IDragHandler);
                    if (go != null) EngineHost.Drag(go, new Vector2(x, y));
                    break;
                }
                case "scan":
                    Say("camera", VoidARNative.Scan(rest));
                    break;
                case "web": {
                    string message = rest.Contains("://") ? rest : "uniwebview://" + rest;
                    int n = UniWebView.SimulateMessage(message);
                    if (n == 0) Say("web view", "no shown page took the message");
                    break;
                }
                case "send": {
                    string name = FirstWord(ref rest);
                    string method = FirstWord(ref rest);
                    GameObject go = GameObject.Find(name);
                    if (go == null) Say("player", "no active object " + name);
                    else if (rest.Length > 0) go.SendMessage(method, rest);
                    else go.SendMessage(method);
                    break;
                }
                case "pause":
                case "network": {
                    bool on = rest == "on";
                    // Unlike Unity, where Application.internetReachability can only be read, this
                    // stub lets the player set it to make the network seem lost or regained.
                    if (!on && rest != "off") Say("player", cmd + " on|off");
                    else if (cmd == "network")
                        Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                    else if (on != paused) EngineHost.Pause(paused = on);
                    break;
                }
                case "video": {
                    string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 0 && parts[0] == "ready") {
                        double seconds = parts.Length > 1 ? double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0;
                        int n = VoidVideoPlayer.SimulateReady(640, 360, (long)(seconds * 1000));
                        Say("video", n == 0 ? "no player waits for its video" : "ready, playing");
                    } else if (rest == "end") {
                        Say("video", VoidVideoPlayer.SimulateEnd() == 0 ? "nothing is playing" : "ended");
                    } else Say("player", "video ready [SECONDS] | video end");
                    break;
                }
                default:
                    Say("player", "unknown command '" + cmd + "' (screen, click, type, drag, wait, scan, web, send, pause, network, video, quit)");
                    break;
            }
        } catch (Exception e) when (e is FormatException || e is OverflowException) {
            Say("player", "bad number in '" + line + "'");
        }
        return true;
    }

    static string FirstWord(ref string rest) {
        string word;
        if (rest.StartsWith("\"")) {
            int end = rest.IndexOf('"', 1);
            if (end < 0) end = rest.Length;
            word = rest.Substring(1, end - 1);
            rest = end + 1 < rest.Length ? rest.Substring(end + 1).Trim() : "";
        } else {
            int sp = rest.IndexOf(' ');
            word = sp < 0 ? rest : rest.Substring(0, sp);
            rest = sp < 0 ? "" : rest.Substring(sp + 1).Trim();
        }
        return word;
    }

    static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

    static IEnumerable<Transform> Roots() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    // An active object by its path from a root, or by the end of its path. Of several, those with an enabled component
    // that takes the command (if any has one), in the screen's order: the Nth for PATH#N, else the last (the topmost).
    static GameObject Resolve(string path, Func<Component, bool> takes) {
        int hash = path.LastIndexOf('#'), n = 0;
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
        List<GameObject> found = Roots().SelectMany(Tree)
            .Where(t => PathOf(t) == path || PathOf(t).EndsWith("/" + path)).Select(t => t.gameObject).ToList();
        Func<GameObject, bool> taking = go => go.GetComponents<Component>().Any(c => takes(c) && (!(c is Behaviour b) || b.enabled));
        if (found.Any(taking)) found = found.Where(taking).ToList();
        if (found.Count == 0) { Say("player", "no active object " + path); return null; }
        if (n > found.Count || n < 0) { Say("player", found.Count + " objects match " + path + ", none is #" + n); return null; }
        if (n == 0 && found.Count > 1) Say("player", found.Count + " objects match " + path + ", taking the last (" + path + "#N takes the Nth)");
        return found[n == 0 ? found.Count - 1 : n - 1];
    }

    // the object and its active descendants, in the screen's order
    static IEnumerable<Transform> Tree(Transform t) =>
        t.gameObject.activeInHierarchy ? new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Tree(t.GetChild(i)))) : Enumerable.Empty<Transform>();

    // ---- the screen as text ----
    static string Screen() {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + SceneManager.GetActiveScene().name);
        foreach (UniWebView v in UniWebView.LiveViews)
            if (v != null && v.Shown) sb.AppendLine("web view " + v.Url);
        foreach (Transform root in Roots()) Walk(root, 0, sb);
        return sb.ToString();
    }

    // Writes the object when it or a child shows something; returns whether it wrote.
    static bool Walk(Transform t, int depth, StringBuilder sb) {
        if (!t.gameObject.activeInHierarchy) return false;
        string what = Describe(t.gameObject);
        var inner = new StringBuilder();
        bool any = false;
        for (int i = 0; i < t.childCount; i++) any |= Walk(t.GetChild(i), depth + 1, inner);
        if (what.Length == 0 && !any) return false;
        sb.Append(' ', depth * 2).Append(t.name).AppendLine(what);
        sb.Append(inner);
        return true;
    }

    static string Describe(GameObject go) {
        var parts = new List<string>();
        foreach (Component c in go.GetComponents<Component>()) {
            if (c is Behaviour b && !b.enabled) continue;
            switch (c) {
                case Text text: if (text.text.Length > 0) parts.Add("\"" + text.text.Replace("\n", "\\n") + "\""); break;
                case Button button: parts.Add(button.interactable ? "[button]" : "[button, disabled]"); break;
                case Toggle toggle: parts.Add(toggle.isOn ? "[toggle on]" : "[toggle off]"); break;
                case InputField input: parts.Add("[input \"" + input.text + "\"]"); break;
                case Slider slider: parts.Add("[slider " + slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "]"); break;
                case IPointerClickHandler _: parts.Add("[tap]"); break;
                case IDragHandler _: parts.Add("[drag]"); break;
            }
        }
        return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
    }

    // What happened since the last look: the scene, web view pages and scripts, videos opened, Android calls, opened URLs, errors.
    class Watch {
        string scene;
        readonly Dictionary<VoidVideoPlayer, VoidVideoPlayer.State> videos = new Dictionary<VoidVideoPlayer, VoidVideoPlayer.State>();
        int android, urls, errors;
        readonly Dictionary<UniWebView, (bool shown, string url, int js)> views = new Dictionary<UniWebView, (bool, string, int)>();

        public void Report() {
            string now = SceneManager.GetActiveScene().name;
            if (now != scene) { scene = now; Say("scene", now); }
            foreach (UniWebView v in UniWebView.LiveViews) {
                if (v == null) continue;
                views.TryGetValue(v, out var was);
                if (v.Shown && (!was.shown || v.Url != was.url)) Say("web view", "shows " + v.Url);
                if (!v.Shown && was.shown) Say("web view", "hidden");
                foreach (string js in v.EvaluatedJavaScript.Skip(was.js)) Say("web view", "runs " + js);
                views[v] = (v.Shown, v.Url, v.EvaluatedJavaScript.Count);
            }
            foreach (VoidVideoPlayer p in VoidVideoPlayer.Players) {
                videos.TryGetValue(p, out var was);
                if (p.state == VoidVideoPlayer.State.Preparing && was != p.state) Say("video", "opens " + p.PreparedUrl);
                videos[p] = p.state;
            }
            string[] calls;
            lock (EngineHost.AndroidLog) calls = EngineHost.AndroidLog.Skip(android).ToArray();
            android += calls.Length;
            foreach (string call in calls) Say("android", call);
            List<string> opened = Application.OpenedURLs;
            foreach (string url in opened.Skip(urls)) Say("open url", url);
            urls = opened.Count;
            foreach (Exception e in EngineHost.Errors.Skip(errors).ToArray())
                Say("error", e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim());
            errors = EngineHost.Errors.Count;
        }
    }
}
}
