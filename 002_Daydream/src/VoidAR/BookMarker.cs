// Stand-in of the VoidAR SDK's BookMarker: an image target made in code for a saved book cover; tells its callback when it comes into or out of view.
using System;
using UnityEngine;

public class BookMarker : IMarker
{
    private string path;
    private bool active;
    private readonly Action<BookMarker, bool> onFind;

    /// <summary>
    /// path stays unset until SetPath, and VoidAR keys markers by GetPath, so set it before adding
    /// the marker.
    /// </summary>
    public BookMarker(string markerKey, Action<BookMarker, bool> onFind)
    {
        this.markerKey = markerKey;
        this.onFind = onFind;
    }

    public string markerKey { get; set; }
    public VoidAR.StorageType storageType { get; set; }
    public Vector2 Size { get; set; }

    public string GetPath() { return path; }

    public void SetPath(string path) { this.path = path; }

    /// <summary>Called by the SDK each frame with whether the target is tracked; the callback hears the changes.</summary>
    public void SetActive(bool active)
    {
        // Only changes reach onFind. The marker starts inactive, so the first true is reported and
        // a first false is not.
        if (this.active == active) return;
        this.active = active;
        if (onFind != null) onFind(this, active);
    }
}
