// Stand-in of the app's web API: answers a request for /a/b with the file DIR/a/b, else DIR/a/b.json ({server} in it
// = this server's URL), else 404, and prints each request (method, path, form fields). Runs as a program or in-process (tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Text.RegularExpressions;

public class StubRequest {
    public string Method;
    public string Path;
    public Dictionary<string, string> Fields = new Dictionary<string, string>();
    public Dictionary<string, string> Headers = new Dictionary<string, string>();
    public override string ToString() {
        var parts = new List<string>();
        foreach (var f in Fields) parts.Add(f.Key + "=" + f.Value);
        return Method + " " + Path + (parts.Count > 0 ? " " + string.Join(" ", parts) : "");
    }
}

public class StubServer : IDisposable {
    readonly HttpListener listener = new HttpListener();
    readonly List<StubRequest> requests = new List<StubRequest>();
    public string DataDir { get; }
    public int Port { get; }
    public string BaseUrl => "http://127.0.0.1:" + Port + "/";
    public Action<StubRequest> OnRequest = r => Console.WriteLine(r);

    public StubServer(string dataDir, int port = 0) {
        DataDir = Path.GetFullPath(dataDir);
        Port = port != 0 ? port : FreePort();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        new Thread(Serve) { IsBackground = true, Name = "StubServer" }.Start();
    }

    /// <summary>The requests seen so far, oldest first.</summary>
    public List<StubRequest> Requests { get { lock (requests) return new List<StubRequest>(requests); } }

    public void ClearRequests() { lock (requests) requests.Clear(); }

    static int FreePort() {
        var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    void Serve() {
        while (listener.IsListening) {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); } catch (Exception) { return; }
            try { Answer(ctx); } catch (Exception e) { Console.Error.WriteLine("stub server: " + e.Message); }
        }
    }

    void Answer(HttpListenerContext ctx) {
        var req = new StubRequest { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.AbsolutePath };
        foreach (string key in ctx.Request.Headers.AllKeys) req.Headers[key] = ctx.Request.Headers[key];
        var query = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
        foreach (string key in query.AllKeys) if (key != null) req.Fields[key] = query[key];
        byte[] body;
        using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); body = ms.ToArray(); }
        ReadFields(ctx.Request.ContentType ?? "", body, req.Fields);
        lock (requests) requests.Add(req);
        OnRequest?.Invoke(req);

        string local = Path.GetFullPath(Path.Combine(DataDir, Uri.UnescapeDataString(req.Path).TrimStart('/')));
        string file = !local.StartsWith(DataDir) ? null
            : File.Exists(local) ? local : File.Exists(local + ".json") ? local + ".json" : null;
        if (file == null) {
            ctx.Response.StatusCode = 404;
            ctx.Response.Close();
            return;
        }
        byte[] reply = File.ReadAllBytes(file);
        // a reply names the server's files (a book's zip, a cover) by full URL, as the real one does: {server} is this server
        if (file.EndsWith(".json"))
            reply = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(reply).Replace("{server}", ctx.Request.Url.GetLeftPart(UriPartial.Authority) + "/"));
        ctx.Response.ContentType = file.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream";
        ctx.Response.ContentLength64 = reply.Length;
        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
        ctx.Response.Close();
    }

    static void ReadFields(string contentType, byte[] body, Dictionary<string, string> fields) {
        if (body.Length == 0) return;
        string text = Encoding.UTF8.GetString(body);
        if (contentType.Contains("multipart/form-data")) {
            foreach (Match m in Regex.Matches(text, "name=\"([^\"]+)\"(?:; filename=\"[^\"]*\")?\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*?)\\r\\n--", RegexOptions.Singleline))
                fields[m.Groups[1].Value] = m.Groups[2].Value.Length > 200 ? "<" + m.Groups[2].Value.Length + " bytes>" : m.Groups[2].Value;
        } else if (text.TrimStart().StartsWith("{")) {
            try {
                using var doc = System.Text.Json.JsonDocument.Parse(text);
                foreach (var p in doc.RootElement.EnumerateObject()) fields[p.Name] = p.Value.ToString();
            } catch (System.Text.Json.JsonException) { fields["body"] = text; }
        } else {
            var form = HttpUtility.ParseQueryString(text);
            foreach (string key in form.AllKeys) if (key != null) fields[key] = form[key];
        }
    }

    public void Dispose() {
        listener.Stop();
        listener.Close();
    }
}
