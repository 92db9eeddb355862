// Stand-in of the VoidAR SDK's platform helpers (IVoidARHelper, VoidARDefaultHelper, VoidARAndroidHelper, VoidARiOSHelper): the calls into the native side.
using System;

public interface IVoidARHelper
{
    void Init(int markerType, bool extensionTracking, int trackMax, bool isMirror, float sceneScale);
    void GetFOV(int screenWidth, int screenHeight, ref float fov, ref float x, ref float y);
    void InitBGTexture(ref int tex1, ref int tex2, ref int width, ref int height);
    bool OpenCamera(int cameraIndex, int width, int height, int fps);
    void CloseCamera();
    void StartCapture();
    void StopCapture();
    bool HasNetworkConnection();
    void UnloadResource();
    void Match();
    void Reset();
    int GetTrackingStatus();
    void AddShapeImageTarget(ref int success, byte[] name, int tracking);
    void SetShapeMatchLevel(int level);
    void GetMatchResult(IntPtr image, ref int width, ref int height, ref int cameraType, double[] matrices, byte[] names, ref int detectCount, int[] status);
    byte[] GetNewCloudTarget(ref int cloudCode, byte[] url, byte[] name, byte[] metadata, ref int width, ref int height);
    void SetUser(string accessKey, string secretKey, int useCloud, int privateCloud, string host, int port, string path);
    void EnabledExtensionTracking(bool use);
    void AddImageTarget(string path, int storageType);
    void AddImageBinaryTarget(string path);
    void FinishAddImageTargets();
    void saveImageTargetDescriptor(string path);
    void RemoveImageTarget(string name);
    void StartMarkerlessTracking(ref int errorCode);
    void ResetMarkerless(ref int errorCode);
    void StartProfile();
    void StopProfile();
    void SetCameraMirror(bool isMirror);
    void SetAPPKey(string appKey, ref int result);
    void VideoPlayerExit();
}

/// <summary>The helper for the editor and desktop players; the Android and iOS helpers add their platform calls.</summary>
public class VoidARDefaultHelper : IVoidARHelper
{
    public IntPtr DebugLog { get; private set; }

    public void SetDebugLog(IntPtr callback) { DebugLog = callback; }

    public void Init(int markerType, bool extensionTracking, int trackMax, bool isMirror, float sceneScale) { VoidARNative.Init(markerType, extensionTracking, trackMax, isMirror, sceneScale); }
    public void GetFOV(int screenWidth, int screenHeight, ref float fov, ref float x, ref float y) { VoidARNative.GetFOV(screenWidth, screenHeight, ref fov, ref x, ref y); }
    public void InitBGTexture(ref int tex1, ref int tex2, ref int width, ref int height) { VoidARNative.InitBGTexture(ref tex1, ref tex2, ref width, ref height); }
    public bool OpenCamera(int cameraIndex, int width, int height, int fps) { return VoidARNative.OpenCamera(cameraIndex, width, height, fps); }
    public void CloseCamera() { VoidARNative.CloseCamera(); }
    public void StartCapture() { VoidARNative.StartCapture(); }
    public void StopCapture() { VoidARNative.StopCapture(); }
    public bool HasNetworkConnection() { return VoidARNative.HasNetworkConnection(); }
    public void UnloadResource() { VoidARNative.UnloadResource(); }
    public void Match() { VoidARNative.Match(); }
    public void Reset() { VoidARNative.Reset(); }
    public int GetTrackingStatus() { return VoidARNative.GetTrackingStatus(); }
    public void AddShapeImageTarget(ref int success, byte[] name, int tracking) { success = 0; }   // no shape target is ever in view
    public void SetShapeMatchLevel(int level) { VoidARNative.ShapeMatchLevel = level; }
    public void GetMatchResult(IntPtr image, ref int width, ref int height, ref int cameraType, double[] matrices, byte[] names, ref int detectCount, int[] status) { VoidARNative.GetMatchResult(image, ref width, ref height, ref cameraType, matrices, names, ref detectCount, status); }
    public byte[] GetNewCloudTarget(ref int cloudCode, byte[] url, byte[] name, byte[] metadata, ref int width, ref int height) { return VoidARNative.GetNewCloudTarget(ref cloudCode, url, name, metadata, ref width, ref height); }
    public void SetUser(string accessKey, string secretKey, int useCloud, int privateCloud, string host, int port, string path) { VoidARNative.SetUser(accessKey, secretKey, useCloud, privateCloud, host, port, path); }
    public void EnabledExtensionTracking(bool use) { VoidARNative.ExtensionTracking = use; }
    public void AddImageTarget(string path, int storageType) { VoidARNative.AddTarget(path, storageType == 0); }
    public void AddImageBinaryTarget(string path) { VoidARNative.AddTarget(path, false); }
    public void FinishAddImageTargets() { VoidARNative.TargetsLoaded = true; }
    public void saveImageTargetDescriptor(string path) { VoidARNative.SaveTargetDescriptor(path); }
    public void RemoveImageTarget(string name) { VoidARNative.RemoveTarget(name); }
    public void StartMarkerlessTracking(ref int errorCode) { VoidARNative.StartMarkerlessTracking(ref errorCode); }
    public void ResetMarkerless(ref int errorCode) { VoidARNative.ResetMarkerless(ref errorCode); }
    public void StartProfile() { VoidARNative.Profiling = true; }
    public void StopProfile() { VoidARNative.Profiling = false; }
    public void SetCameraMirror(bool isMirror) { VoidARNative.SetCameraMirror(isMirror); }
    public void SetAPPKey(string appKey, ref int result) { VoidARNative.SetAPPKey(appKey, ref result); }

    /// <summary>The native video player is let go: every VoidVideoPlayer stops.</summary>
    public void VideoPlayerExit() { VoidVideoPlayer.StopAll(); }
}

public class VoidARAndroidHelper : VoidARDefaultHelper
{
    public void setNativeCallback(IntPtr callback) { VoidARNative.SetNativeCallback(callback); }

    public void checkPermission(string permission, ref bool permitted) { permitted = VoidARNative.CheckPermission(permission); }

    public void requestPermission(string permission) { VoidARNative.RequestPermission(permission); }
}

public class VoidARiOSHelper : VoidARDefaultHelper
{
}
