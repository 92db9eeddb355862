// Stand-in of the VoidAR SDK's IMarker: an image target the SDK tracks (its image path, size, and whether it is in view).
using UnityEngine;

public interface IMarker
{
    /// <summary>
    /// The key VoidAR stores the marker under. A ".jpg" extension selects the image loader; any
    /// other selects the binary one.
    /// </summary>
    string GetPath();
    void SetPath(string path);
    void SetActive(bool active);
    Vector2 Size { get; set; }
    VoidAR.StorageType storageType { get; set; }
}
