/*
 * Queues HTTP, download, local-file and upload requests and runs them from one endless coroutine.
 * Each frame it starts at most one queued request while fewer than GlobalVars.WWW_LIMIT are in
 * flight, then polls every in-flight WWW and reports an error, completion, timeout or download
 * progress through that request's callback. The public methods build a WWWRequest and enqueue it,
 * and WWWRequest.Send creates the WWW when the loop dequeues it. The FastWWW and AssetBundle
 * helpers skip the queue and the limit and run as their own coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Specialized;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class WWWManager : SingletonMonoBehaviour<WWWManager> {
    /// <summary>
    /// Key source for sendingMap, incremented once per sent request so each in-flight request gets
    /// a distinct key.
    /// </summary>
    int requestIdGen = 0;
    Queue<WWWRequest> requestQueue = new Queue<WWWRequest>();
    /// <summary>
    /// In-flight requests by id; its Count is what the concurrency limit is checked against.
    /// </summary>
    Dictionary<int, WWWRequest> sendingMap = new Dictionary<int, WWWRequest>();

    IEnumerator Start() {
        while (true) {
            //=====发送请求=====
            int availableCount = GlobalVars.WWW_LIMIT - sendingMap.Count;
            if (availableCount > 0 && requestQueue.Count > 0) {
                WWWRequest request = requestQueue.Dequeue();
                // Send creates the WWW and records StartTime, which the timeout check below
                // measures from.
                request.Send();
                sendingMap.Add(requestIdGen++, request);
            }

            if (sendingMap.Count > 0) {
                //=====发送中的请求=====
                List<int> completetedIds = new List<int>();
                foreach (int reqId in sendingMap.Keys) {
                    WWWRequest request = sendingMap[reqId];
                    WWW www = request.RawWWW;

                    // The error is checked before isDone, so a failed request gets the error
                    // response, not a success response.
                    if (!string.IsNullOrEmpty(www.error)) { //出错
                        Debug.Log("www.error = " + www.error);
                        request.RespCallback(new WWWResponse(www.error));
                        completetedIds.Add(reqId);
                        www.Dispose();
                    } else if (www.isDone) { //请求完成
                        WWWResponse resp = new WWWResponse();
                        resp.Raw = www;
                        resp.progress = 1.0f;
                        resp.isDone = true;
                        request.RespCallback(resp);
                        // The WWW is disposed right after the callback returns, so callbacks must
                        // read Raw's data synchronously.
                        www.Dispose();
                        completetedIds.Add(reqId);
                    } else {
                        double elapsedMs = (DateTime.Now - request.StartTime).TotalMilliseconds;
                        // A request is only timed out while its progress is still 0; once it has
                        // started moving it is never timed out here. WWW_TIMEOUT is in seconds, so
                        // a value of 10 means 10000 ms since Send.
                        if (www.progress == 0.0f && elapsedMs > GlobalVars.WWW_TIMEOUT * 1000) {
                            //超时处理
                            www.Dispose();
                            request.RespCallback(new WWWResponse(GlobalVars.TIMEOUT_TIP));
                            completetedIds.Add(reqId);
                        } else if (request.Type == RequestType.Download) {
                            //下载处理
                            request.RespCallback(new WWWResponse(www.progress));
                        }
                    }
                }

                //清除已完成请求
                foreach (int key in completetedIds) {
                    sendingMap.Remove(key);
                }
            }

            // Sending and polling are paced at one pass per frame, and the loop runs for as long
            // as the component lives.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Throws NullReferenceException when AUTH_TOKEN is empty, so every method that calls this
    /// fails before login. When a form is given, its own headers are copied first and the token and
    /// language are added to them.
    /// </summary>
    public Dictionary<string, string> GetAuthHeader(WWWForm form = null) {
        if (string.IsNullOrEmpty (GlobalVars.AUTH_TOKEN)) {
			throw new NullReferenceException ("user auth not initialized, make sure call http method after login");
		}
		Dictionary<string, string> header;
		if (form != null) {
			header = new Dictionary<string, string> (form.headers);
			header.Add (GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
			header.Add (GlobalVars.LanuageParam, Localization.Instance.CurrentLanguage);
		} else {
			header = new Dictionary<string, string> ();
			header.Add (GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
			header.Add (GlobalVars.LanuageParam, Localization.Instance.CurrentLanguage);
		}
		
		return header;
	}

	/*  WWW Start   */
	#region "WWW public methods"
	public void Get(string url, NameValueCollection query, Action<WWWResponse> callback) {
        WWWRequest request = new WWWRequest {
            Data = null,
            Headers = GetAuthHeader(),
            RespCallback = callback,
            Type = RequestType.Get,
            Url = url + QueryToString(query)
        };

        requestQueue.Enqueue(request);
    }        

    public void Get(string url, NameValueCollection query, Action<WWWResponse> callback, Dictionary<string, string> headers, byte[] data) {
        // The log indexes headers by LanuageParam, so headers must contain that key or this throws
        // KeyNotFoundException.
        DebugLogManager.DebugInfo("Get headers = "+headers[GlobalVars.LanuageParam]+"\nurl = "+url);
        WWWRequest request = new WWWRequest {
            Data = data,
            Headers = headers,
            RespCallback = callback,
            Type = RequestType.Get,
            Url = url + QueryToString(query)
        };

        requestQueue.Enqueue(request);
    }
        
    public void FastGet(string url, NameValueCollection query, Action<string> callback,Dictionary<string, string> headers, byte[] data) {
        DebugLogManager.DebugInfo("FastGet headers = "+headers[GlobalVars.LanuageParam]+"\nurl = "+url);
        url = url + QueryToString(query);
        // Unlike Get, this bypasses the queue and the concurrency limit and runs at once,
        // delivering only the response text.
        StartCoroutine(FastWWW(url,headers,data,callback));
    }

    public IEnumerator FastWWW(string url,Dictionary<string, string> headers,byte[] data, Action<string> callback) {
        DebugLogManager.DebugInfo("FastWWW headers = "+headers[GlobalVars.LanuageParam]+"\nurl = "+url);
        WWW www =new WWW(url, data, headers);
        yield return www;
        if (string.IsNullOrEmpty (www.error)) {
            callback(www.text);
        } else {
            // On failure the callback still gets a JSON string carrying errorcode 404, so callers
            // can parse both outcomes the same way.
            callback("{\"errorcode\":\"404\",\"msg\":\"网络开小差了\"}");
            DebugLogManager.DebugInfo("url="+url+"    www.error="+www.error);
        }
        www.Dispose();
        Resources.UnloadUnusedAssets ();
    }

    //有headers的fastwww
    public IEnumerator FastWWW(string url, Dictionary<string,string> headers, byte[] data,Action<WWW> callback) {
        DebugLogManager.DebugInfo("FastWWW headers = "+headers[GlobalVars.LanuageParam]+"\nurl = "+url);
        WWW www =new WWW(url, data, headers);
        yield return www;
        // The callback runs only on success; on error the caller is never called back.
        if (string.IsNullOrEmpty (www.error)) {
            callback(www);
        }
        www.Dispose ();
    }

    //无headers fastwww
    public IEnumerator FastWWW(string url,Action<WWW> callback) {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty (www.error)) {
            callback(www);
        }
        www.Dispose ();
    }

    //无headers fastwww
    public IEnumerator FastWWW(string url, bool isBool, Action<WWW, bool> callback)
    {
        WWW www = new WWW(url);
        yield return www;
        {
            if (string.IsNullOrEmpty(www.error))
            {
                // isBool is passed through unchanged next to the WWW; as in the other overloads,
                // nothing is called on error.
                callback(www, isBool);
            }
        }
        www.Dispose();
    }
        
    public void Post (string url, NameValueCollection query, Action<WWWResponse> callback, bool isNeedToken=true)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        if (isNeedToken)
        {
            headers = GetAuthHeader();
        }
        else
        {
            // Without a token only the language header is sent, so this path works before login.
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add(GlobalVars.LanuageParam, Localization.Instance.CurrentLanguage);
            headers = header;
        }
        headers.Add("Content-Type", "application/json");
        DebugLogManager.DebugInfo("Post headers = "+headers[GlobalVars.LanuageParam]+"\nurl = "+url);
        // A null query sends the empty body of a fresh WWWForm; otherwise the body is the JSON
        // from QueryToJson, matching the content type set above.
        byte[] data = query == null ? new WWWForm().data : System.Text.Encoding.UTF8.GetBytes(QueryToJson(query));
		WWWRequest request = new WWWRequest {
			Data = data,
            Headers = headers,
			RespCallback = callback,
			Type = RequestType.Post,
			Url = url
		};
		requestQueue.Enqueue(request);
	}

	public void DownloadFile (string url, Action<WWWResponse> callback) {
		// While a Download request runs, the Start loop sends the callback a progress response
		// each frame, then a final completed one.
		WWWRequest request = new WWWRequest {
			Data = null,
			Headers = GetAuthHeader(),
			RespCallback = callback,
			Type = RequestType.Download,
			Url = url
		};
		requestQueue.Enqueue(request);
	}

    public void DownloadFile2(string url, Action<WWWResponse> callback) {
        Debug.Log("DownloadFile2 url="+url);
        // No headers are built here, so unlike DownloadFile this does not need a login token.
        WWWRequest request = new WWWRequest {
            Data = null,
            Headers = null,
            RespCallback = callback,
            Type = RequestType.Download,
            Url = url
        };
        requestQueue.Enqueue(request);
    }

	public void LoadLocalFile (string path, Action<WWWResponse> callback) {
		// The local-file prefix is added only when missing, so an already-prefixed path is not
		// doubled.
		if (!path.StartsWith (GlobalVars.LOCAL_FILE_STARTWITH)) {
			path = GlobalVars.LOCAL_FILE_STARTWITH + path;
		}
		WWWRequest request = new WWWRequest {
			Data = null,
			Headers = GetAuthHeader(),
			RespCallback = callback,
			Type = RequestType.Local,
			Url = path
		};
		requestQueue.Enqueue(request);
	}

	public void LoadStreamingAsset (string path, Action<WWWResponse> callback) {
		WWWRequest request = new WWWRequest {
			Data = null,
			Headers = GetAuthHeader(),
			RespCallback = callback,
			Type = RequestType.Local,
			Url = System.IO.Path.Combine (VoidARUtils.GetStreamDirForWWW (), path)
		};
		requestQueue.Enqueue (request);
	}
		
	public void UploadFile(string url, byte[] data, NameValueCollection query, Action<WWWResponse> callback) {
		Dictionary<string, string> headers = GetAuthHeader();
		// Each query pair is added as a header, and Send then turns every header into a form field
		// beside the binary data. Adding a key that is already present throws.
		foreach (string key in query.AllKeys) {
			headers.Add(key, query[key]);
		}
		WWWRequest request = new WWWRequest {
			Data = data,
			Headers = headers,
			RespCallback = callback,
			Type = RequestType.Upload,
			Url = url
		};
		requestQueue.Enqueue(request);
	}
		
	public void LoadLocalAssetsBundle(string url,string prefabName, Action<GameObject> callback)
    {
        StartCoroutine(LoadAssetsBundleFromFile(url,prefabName, callback));
    }

    public void LoadServerAssetsBundle(string url,string prefabName, Action<GameObject> callback)
    {
        StartCoroutine(LoadAssetsBundleFromServer(url, prefabName, callback));
    }
     
    /// <summary>
    /// If the bundle fails to load, the callback is never called; if the prefab is not in the
    /// bundle, it is called with null.
    /// </summary>
    IEnumerator LoadAssetsBundleFromFile(string url, string prefabName, Action<GameObject> callback)
    {
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(url);
        yield return bundleLoadRequest;

        AssetBundle myLoadedAssetBundle = bundleLoadRequest.assetBundle;
        if (myLoadedAssetBundle == null)
        {
            DebugLogManager.DebugInfo("Failed to load AssetBundle!");
            yield break;
        }

        AssetBundleRequest assetLoadRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>(prefabName);
        yield return assetLoadRequest;

        GameObject prefab = assetLoadRequest.asset as GameObject;

        callback(prefab);

        // Unload(false) frees the bundle but keeps objects already loaded from it, so the prefab
        // handed to the callback stays usable.
        myLoadedAssetBundle.Unload(false);
    }

    IEnumerator LoadAssetsBundleFromServer(string url,string prefabName, Action<GameObject> callback)
    {
        while (!Caching.ready)
        {
            yield return null;
        }

        // The cache version is 5: a cached copy of this URL stored with the same version is reused
        // instead of being downloaded.
        var www = WWW.LoadFromCacheOrDownload(url, 5);
        yield return www;
        if (www.error != null)
        {
            DebugLogManager.DebugInfo(www.error);
            yield break; 
        }

        var ab = www.assetBundle;
        GameObject prefab = ab.LoadAsset(prefabName) as GameObject;

        callback(prefab);

        ab.Unload(false);
    }
	#endregion
	/*  WWW End   */

	private string QueryToString(NameValueCollection query) {
		string result = string.Empty;
		if (query == null || query.AllKeys.Length == 0) {
			return result;
		}
		// Only values are URL-escaped, not keys. For a=1 and b=2 the loop builds "a=1&b=2&", the
		// trailing '&' is cut, and "?a=1&b=2" is returned.
		foreach (string key in query.AllKeys) {
			string value = WWW.EscapeURL (query [key]);
			result += string.Format ("{0}={1}&", key, value);
		}
		return "?" + result.Substring (0, result.Length - 1);
	}

    //将NamevalueCollection转化为json格式数据
    private string QueryToJson(NameValueCollection nvc)
    {
        string str = "{";
        foreach (string key in nvc.AllKeys)
        {
            // Backslashes are escaped before quotes so the backslashes added for quotes are not
            // doubled, and a null value becomes "". Every value is written as a JSON string: name
            // = say "hi" gives {"name": "say \"hi\""}, and an empty collection gives {}.
            string value = (nvc[key] ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            str += string.Format("\"{0}\": \"{1}\",", key, value);
        }
        str = str.TrimEnd(',');
        str += "}";
        return str;
    }

	/// <summary>
	/// Url, Headers, Data, Type and RespCallback are set at enqueue time; StartTime and RawWWW are
	/// filled in by Send.
	/// </summary>
	private class WWWRequest {
		public string Url { get; set; }
		public Dictionary<string, string> Headers { get; set; }
		public Byte[] Data { get; set; }
		public RequestType Type { get; set; }
		public Action<WWWResponse> RespCallback { get; set; }
		public DateTime StartTime { get; set; }
		public WWW RawWWW { get; set; }

		public void Send() {            
			if (Type == RequestType.Upload) {
				WWWForm form = new WWWForm ();
				// Uploads send Data as the binary field "audio", while the actual headers come
				// from GetAuthHeader(form), which adds the token and language to the form's own
				// headers.
				form.AddBinaryData("audio", Data);
				foreach (var pair in Headers) {
					form.AddField (pair.Key, pair.Value);
				}
				RawWWW = new WWW (Url, form.data, SingletonMonoBehaviour<WWWManager>.Instance.GetAuthHeader (form));                
			} else if (Type == RequestType.Post) {
				RawWWW = new WWW (Url, Data, Headers);
			} else if (Type == RequestType.Get) {
				RawWWW = new WWW (Url, null, Headers);
			} else {
				// Download and Local requests are created from the URL alone.
				RawWWW = new WWW (Url);
			}
			StartTime = DateTime.Now;
		}
	}

    public enum HttpStatus {
        Transmitting, //传输中
        Finished, //完成
    }
		
	private enum RequestType {
		Get,
		Post,
		Download,
		Local,
		Upload,
	}
}
