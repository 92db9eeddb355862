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
    /// The finished request's body as T (string or byte[]).
    /// </summary>
    public T getData<T>() {
        throw new NotImplementedException("see issue 3");
    }
}
