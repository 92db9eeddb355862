// Stand-in of UnityEngine.WWW: a real request (HttpClient for http(s), the disk for file://) that a coroutine can yield on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly object m_Sync = new object();
        private volatile bool m_IsDone;
        private float m_Progress;
        private byte[] m_Bytes;
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        private AssetBundle m_AssetBundle;
        private bool m_Disposed;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        // A request with data is a POST, without data a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
            m_Url = url;
            Start(url, postData, headers == null ? null : new Dictionary<string, string>(headers), null);
        }

        private WWW(string url, string cacheFile) {
            m_Url = url;
            if (File.Exists(cacheFile)) Start("file://" + cacheFile, null, null, null);
            else Start(url, null, null, cacheFile);
        }

        private void Start(string url, byte[] postData, Dictionary<string, string> headers, string saveTo) {
            HttpTransport.Fetch(url, postData, headers, p => { lock (m_Sync) m_Progress = p; }, m_Cancel.Token)
                .ContinueWith(t => {
                    HttpResult r = t.IsCompletedSuccessfully ? t.Result : new HttpResult { error = t.IsCanceled ? "Request aborted" : t.Exception.GetBaseException().Message };
                    if (r.error == null && saveTo != null && r.bytes != null) {
                        try { File.WriteAllBytes(saveTo, r.bytes); } catch (IOException) { }
                    }
                    lock (m_Sync) {
                        m_Bytes = r.bytes ?? new byte[0];
                        m_Error = r.error;
                        m_ResponseHeaders = r.headers;
                        m_Progress = 1f;
                    }
                    m_IsDone = true;
                });
        }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_IsDone; } }

        public override bool keepWaiting { get { return !m_IsDone; } }

        public float progress { get { lock (m_Sync) return m_IsDone ? 1f : m_Progress; } }

        /// <summary>
        /// Stays 0 until the request ends and then jumps to 1, while Unity reports the actual
        /// upload as it goes.
        /// </summary>
        public float uploadProgress { get { return m_IsDone ? 1f : 0f; } }

        // null until done, and on success; "404 Not Found"-style text or the transport's message on failure.
        public string error { get { if (!m_IsDone) return null; lock (m_Sync) return m_Error; } }

        public Dictionary<string, string> responseHeaders {
            get {
                if (!m_IsDone) return new Dictionary<string, string>();
                lock (m_Sync) return new Dictionary<string, string>(m_ResponseHeaders);
            }
        }

        public byte[] bytes {
            get {
                if (!NotDoneCheck("bytes")) return new byte[0];
                lock (m_Sync) return m_Bytes;
            }
        }

        public int bytesDownloaded { get { lock (m_Sync) return m_Bytes != null ? m_Bytes.Length : 0; } }

        public string text {
            get {
                if (!NotDoneCheck("text")) return "";
                byte[] b = bytes;
                if (b == null || b.Length == 0) return "";
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        // A new texture from the downloaded PNG/JPEG on each call (an 8x8 texture when the data is not an image).
        public Texture2D texture {
            get {
                if (!NotDoneCheck("texture")) return null;
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// The same readable texture as texture, while Unity's version gives a texture whose pixels
        /// can't be read back.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }

        public void LoadImageIntoTexture(Texture2D tex) {
            if (!NotDoneCheck("LoadImageIntoTexture")) return;
            tex.LoadImage(bytes);
        }

        public AudioClip GetAudioClip() { return GetAudioClip(true, false, AudioType.UNKNOWN); }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false, AudioType.UNKNOWN); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }

        /// <summary>
        /// threeD, stream and audioType are ignored, and the format is left to
        /// AudioClip.FromFileData, while Unity decodes according to the given type.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) {
            if (!NotDoneCheck("GetAudioClip")) return null;
            string clipName = m_Url;
            int slash = clipName.LastIndexOf('/');
            if (slash >= 0) clipName = clipName.Substring(slash + 1);
            int dot = clipName.LastIndexOf('.');
            if (dot > 0) clipName = clipName.Substring(0, dot);
            return AudioClip.FromFileData(bytes, clipName);
        }

        public AssetBundle assetBundle {
            get {
                if (!NotDoneCheck("assetBundle")) return null;
                lock (m_Sync) {
                    if (m_AssetBundle == null && m_Error == null) m_AssetBundle = AssetBundle.LoadFromMemory(m_Bytes);
                    return m_AssetBundle;
                }
            }
        }

        private bool NotDoneCheck(string what) {
            if (m_IsDone) return true;
            Debug.LogError("WWW." + what + ": the download is not finished yet (" + m_Url + ")");
            return false;
        }

        // Aborts a request still in flight; what was already downloaded stays readable.
        public void Dispose() {
            if (m_Disposed) return;
            m_Disposed = true;
            if (!m_IsDone) m_Cancel.Cancel();
        }

        // Downloads once and keeps the file in the bundle cache (under temporaryCachePath), keyed by URL and version.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }

        /// <summary>
        /// The crc is ignored, so a cached or downloaded file is never checked against it, while
        /// Unity rejects a bundle whose checksum doesn't match.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) {
            string key;
            using (SHA1 sha = SHA1.Create()) key = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(url ?? "")));
            string cacheFile = Path.Combine(Caching.Folder, key + "_" + version);
            return new WWW(url, cacheFile);
        }

        // URL-encodes as Unity does (UTF-8, '+' for space, lowercase hex).
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e) {
            if (s == null) return null;
            if (s == "") return "";
            return HttpUtility.UrlEncode(s, e);
        }

        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }

        public static string UnEscapeURL(string s, Encoding e) {
            if (s == null) return null;
            return HttpUtility.UrlDecode(s, e);
        }
    }
}
