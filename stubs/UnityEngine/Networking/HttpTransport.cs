// Stand-in helper for WWW (Unity builds WWW on its UnityEngine.Networking layer): fetches http(s) URLs with HttpClient and file:// URLs from disk, off the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpResult
    {
        public byte[] bytes;
        public string error;
        public int status;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
    }

    internal static class HttpTransport
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true }) {
            // HttpClient gives up after 100 seconds and the request then ends with "Request
            // timeout", while Unity's web requests default to no timeout.
            Timeout = TimeSpan.FromSeconds(100)
        };

        // Starts the request; progress receives 0..1 while the body arrives.
        internal static Task<HttpResult> Fetch(string url, byte[] postData, Dictionary<string, string> headers,
                                              Action<float> progress, CancellationToken cancel) {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return Task.Run(() => ReadFile(url), cancel);
            return Task.Run(() => Send(url, postData, headers, progress, cancel), cancel);
        }

        internal static string FilePath(string url) {
            string path = url.Substring("file://".Length);
            if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) path = path.Substring("localhost".Length);
            if (!File.Exists(path)) {
                string unescaped = Uri.UnescapeDataString(path);
                if (File.Exists(unescaped)) path = unescaped;
            }
            return path;
        }

        private static HttpResult ReadFile(string url) {
            HttpResult r = new HttpResult();
            string path = FilePath(url);
            try {
                r.bytes = File.ReadAllBytes(path);
                r.status = 200;
            } catch (Exception e) {
                r.error = e is FileNotFoundException || e is DirectoryNotFoundException
                    ? "Cannot open file: " + path + " (not found)"
                    : e.Message;
            }
            return r;
        }

        private static async Task<HttpResult> Send(string url, byte[] postData, Dictionary<string, string> headers,
                                                   Action<float> progress, CancellationToken cancel) {
            HttpResult r = new HttpResult();
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) {
                r.error = "Unsupported URL";
                return r;
            }
            // Unity does not check internetReachability before a request, but this stub fails at
            // once, without contacting the host, when reachability reports NotReachable.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                r.error = "Cannot resolve destination host";
                return r;
            }
            try {
                using (HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri)) {
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    if (headers != null) {
                        foreach (KeyValuePair<string, string> h in headers) {
                            // Content-Type belongs to the body (dropped on a GET); the length is computed.
                            if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) {
                                if (req.Content == null) continue;
                                req.Content.Headers.Remove("Content-Type");
                                req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                                continue;
                            }
                            req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel)) {
                        r.status = (int)resp.StatusCode;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                        long? total = resp.Content.Headers.ContentLength;
                        using (Stream s = await resp.Content.ReadAsStreamAsync(cancel))
                        using (MemoryStream ms = new MemoryStream()) {
                            byte[] buf = new byte[64 * 1024];
                            int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel)) > 0) {
                                ms.Write(buf, 0, n);
                                if (total.HasValue && total.Value > 0 && progress != null)
                                    progress(Math.Min(1f, (float)ms.Length / total.Value));
                            }
                            r.bytes = ms.ToArray();
                        }
                        if (r.status >= 400) {
                            string reason = resp.ReasonPhrase;
                            if (string.IsNullOrEmpty(reason)) reason = ((HttpStatusCode)r.status).ToString();
                            r.error = r.status + " " + reason;
                        }
                    }
                }
            } catch (OperationCanceledException) when (!cancel.IsCancellationRequested) {
                r.error = "Request timeout";
            } catch (OperationCanceledException) {
                r.error = "Request aborted";
            } catch (HttpRequestException e) {
                SocketException se = e.InnerException as SocketException;
                if (se != null && se.SocketErrorCode == SocketError.HostNotFound) r.error = "Cannot resolve destination host";
                else if (se != null || e.HttpRequestError == HttpRequestError.ConnectionError) r.error = "Cannot connect to destination host";
                else r.error = e.Message;
            } catch (Exception e) {
                r.error = e.Message;
            }
            return r;
        }
    }
}
