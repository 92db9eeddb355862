using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine, the data folder and the web API stand-in are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test starts from: a fresh engine and data folder, and the web API stand-in (in-process) whose
/// replies the test writes itself.
/// </summary>
public static class TestApp {
    /// <summary>
    /// The process id keeps the folders of two test processes apart.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "arbook-tests-" + Environment.ProcessId);
    public static readonly string Replies = Path.Combine(Root, "server");
    public static readonly StubServer Server;
    // GlobalVars' shared state as the app starts with it, put back before each test
    static readonly (FieldInfo field, object value)[] startState;

    /// <summary>
    /// Both variables are set before the snapshot below. Reading GlobalVars' fields there runs its
    /// static initialiser.
    /// </summary>
    static TestApp() {
        Directory.CreateDirectory(Replies);
        Environment.SetEnvironmentVariable("APP_DATA_DIR", Path.Combine(Root, "data"));
        Server = new StubServer(Replies) { OnRequest = null };
        Environment.SetEnvironmentVariable("APP_SERVER_URL", Server.BaseUrl);
        // Only writable statics are kept. Readonly and const fields cannot be set back, and they
        // never change anyway. A field holding an object keeps that same object, not a copy of it.
        startState = typeof(GlobalVars).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => !f.IsInitOnly && !f.IsLiteral).Select(f => (f, f.GetValue(null))).ToArray();
    }

    /// <summary>A fresh start: no objects, no saved data, no replies, no requests seen.</summary>
    public static void Fresh() {
        EngineHost.Reset();
        // Deleting and then recreating leaves both folders empty but present, so Reply and the app
        // can write into them straight away.
        foreach (string dir in new[] { Path.Combine(Root, "data"), Replies }) {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
        }
        PlayerPrefs.Reload();
        Server.ClearRequests();
        Server.OnRequest = null;
        // Writable GlobalVars fields go back to their start values before the test's own changes.
        foreach (var (field, value) in startState) field.SetValue(null, value);
        // Every test starts logged in with this token unless it clears it, as StartTests does.
        GlobalVars.AUTH_TOKEN = "test-token";
    }

    /// <summary>The server answers a request for <paramref name="url"/> (a GlobalVars URL or a path) with this text.</summary>
    public static void Reply(string url, string body) {
        // A relative path is read against the server's base URL. An absolute GlobalVars URL keeps
        // its own path.
        string file = Path.Combine(Replies, new Uri(new Uri(Server.BaseUrl), url).AbsolutePath.TrimStart('/'));
        // "api/v1/unlogin" becomes server/api/v1/unlogin.json. "files/app_101.apk" keeps its name.
        if (!Path.HasExtension(file)) file += ".json";
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, body);
    }

    /// <summary>Runs frames until <paramref name="done"/> holds; fails the test after the timeout.</summary>
    public static void RunUntil(Func<bool> done, float seconds = 10) {
        Assert.True(EngineHost.RunUntil(done, seconds), "timed out");
    }

    /// <summary>The last request the server saw for that URL, or null.</summary>
    public static StubRequest Seen(string url) {
        string path = new Uri(new Uri(Server.BaseUrl), url).AbsolutePath;
        // Matches on the path alone, so a query string does not matter. With repeats, the latest
        // request wins.
        return Server.Requests.FindLast(r => r.Path == path);
    }

    /// <summary>A silent 8 kHz 16-bit mono WAV of that length (a book's or the app's sound).</summary>
    public static byte[] Wav(float seconds) {
        // Two bytes per 16-bit sample: 0.3 s gives 2400 samples, which is 4800 data bytes.
        int n = (int)(8000 * seconds) * 2;
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        // The RIFF size counts everything after its own field: the 36 header bytes that follow
        // plus the data.
        w.Write("RIFF".ToCharArray()); w.Write(36 + n); w.Write("WAVEfmt ".ToCharArray());
        // PCM format 1, one channel, 8000 Hz, 16000 bytes a second (8000 × 2), 2-byte blocks, 16
        // bits.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(n); w.Write(new byte[n]);
        return ms.ToArray();
    }
}
