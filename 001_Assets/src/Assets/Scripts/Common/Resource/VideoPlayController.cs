using BookReader;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class VideoPlayController : MonoBehaviour
{
    public string source;
    private RawImage targetImage;
    private VoidVideoPlayer vPlayer;
    void Start()
    {
        vPlayer = gameObject.AddComponent<VoidVideoPlayer>();
        string finalPath = "file://" + Path.Combine(FileManager.PackagePath, string.Format("{0}/{1}", "41B3818BD4CC4902A66CAB60BE32C65C", source));
        DebugLogManager.DebugInfo("finalPath = " + finalPath);
        vPlayer.url = finalPath;
        vPlayer.playOnAwake = true;
        vPlayer.AddEventListener(VoidAREvent.READY, OnReady);
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        BookReader.RectTransformExtensions.SetWidth(rect, Screen.width);
        targetImage = gameObject.GetComponent<RawImage>();
        targetImage.enabled = false;
    }

    void OnReady(VoidAREvent evt)
    {
        Texture2D texture = vPlayer.texture;
        DebugLogManager.DebugInfo("Video play start  " + vPlayer.videoWidth + " , " + vPlayer.videoHeight + " Screen.width = " + Screen.width);
        texture.Resize(vPlayer.videoWidth, vPlayer.videoHeight);
         targetImage.texture = texture;
        targetImage.enabled = true;
        // For a 1920x1080 video the ratio is 1.78; the float cast avoids integer division, which
        // would give 1.
        GetComponent<AspectRatioFitter>().aspectRatio = (float)vPlayer.videoWidth/ vPlayer.videoHeight;
    }
}
