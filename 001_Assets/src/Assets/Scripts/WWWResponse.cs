using System;
using UnityEngine;

/// <summary>
/// What WWWManager tells a request's callback: an error, the progress so far, or the finished request.
/// </summary>
public class WWWResponse {
    /// <summary>The error, when the request failed or timed out.</summary>
    public string ErrorText;
    /// <summary>True once the request finished well.</summary>
    public bool isDone;
    /// <summary>The download progress, 0 to 1.</summary>
    public float progress;
    /// <summary>The finished request.</summary>
    public WWW Raw;

    public WWWResponse() {
    }

    public WWWResponse(float progress) {
        this.progress = progress;
    }

    public WWWResponse(string errorText) {
        ErrorText = errorText;
    }

    /// <summary>
    /// The finished request's body as T (string: the text, byte[]: the bytes); default when it did not finish.
    /// </summary>
    public T getData<T>() {
        if (Raw == null) {
            return default(T);
        }
        if (typeof(T) == typeof(string)) {
            return (T)(object)Raw.text;
        }
        if (typeof(T) == typeof(byte[])) {
            return (T)(object)Raw.bytes;
        }
        throw new NotSupportedException("WWWResponse.getData<" + typeof(T).Name + ">: only string or byte[]");
    }
}
