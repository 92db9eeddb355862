// Stand-in of the VoidAR SDK's native side (the camera device and VoidAR-Plugin): answers as a device that grants the camera; sees what the host scans.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// The one AR camera device. It grants permission and opens; it has no picture, so what it "sees" is named by the host:
/// Scan(name) makes a loaded image target whose path or file name (less its extension) is `name` tracked (reported by GetMatchResult while
/// matching runs), and, while cloud matching is on (VoidAR-Plugin's _startCloudMatching) and the network is up, queues one
/// cloud result whose name and metadata are `name` with a blank camera image, handed out once by GetNewCloudTarget.
/// </summary>
public static class VoidARNative
{
    public const int FrameWidth = 800, FrameHeight = 480;
    public const int CloudImageWidth = 64, CloudImageHeight = 64;
    private const float VerticalFov = (float)(Math.PI / 3);     // 60 degrees

    [DllImport("VoidAR-Plugin")]
    private static extern int VoidAR_IsCloudMatching();

    private static readonly List<string> targets = new List<string>();
    private static IntPtr nativeCallback;
    private static string tracked;
    private static string pendingCloud;

    public static bool CameraPermission = true;     // a test may set false: checkPermission then says no until requestPermission grants
    public static bool Initialized { get; private set; }
    public static int MarkerType { get; private set; }
    public static bool CameraOpen { get; private set; }
    public static int CameraIndex { get; private set; }
    public static bool Capturing { get; private set; }
    public static bool Mirror { get; private set; }
    public static bool Matching { get; private set; }
    public static bool MarkerlessTracking { get; private set; }
    public static string User { get; private set; }
    public static int ShapeMatchLevel { get; internal set; }
    public static bool ExtensionTracking { get; internal set; }
    public static bool TargetsLoaded { get; internal set; }
    public static bool Profiling { get; internal set; }
    public static IList<string> Targets { get { return targets.AsReadOnly(); } }
    public static string Tracked { get { return tracked; } }

    /// <summary>Whether the app switched cloud matching on (VoidAR-Plugin's _startCloudMatching/_stopCloudMatching).</summary>
    public static bool CloudMatching { get { return VoidAR_IsCloudMatching() != 0; } }

    /// <summary>Host hook: the camera now sees the cover or page named `name`. Returns what it led to, for the host to show.</summary>
    public static string Scan(string name)
    {
        if (!CameraOpen || !Capturing) return "camera is not capturing: nothing seen";
        List<string> took = new List<string>();
        tracked = null;
        foreach (string t in targets) {
            if (t == name || Path.GetFileNameWithoutExtension(t) == name) { tracked = t; break; }
        }
        if (tracked != null) took.Add(Matching ? "marker " + tracked + " tracked" : "marker " + tracked + " seen (image matching off)");
        if (MarkerType == 1) { tracked = name; took.Add("markerless scene tracked"); }
        if (CloudMatching && HasNetworkConnection()) { pendingCloud = name; took.Add("cloud match queued"); }
        return took.Count == 0 ? "nothing matches " + name : string.Join(", ", took);
    }

    /// <summary>Host hook: a fresh device (between tests): closed, no targets, nothing seen, permission granted.</summary>
    public static void ResetDevice()
    {
        targets.Clear();
        nativeCallback = IntPtr.Zero;
        tracked = pendingCloud = null;
        CameraPermission = true;
        Initialized = CameraOpen = Capturing = Mirror = Matching = MarkerlessTracking = ExtensionTracking = TargetsLoaded = Profiling = false;
        ShapeMatchLevel = 0;
        MarkerType = CameraIndex = 0;
        User = null;
    }

    /// <summary>Host hook: the camera looks away; nothing is tracked any more.</summary>
    public static void LookAway() { tracked = null; pendingCloud = null; }

    /// <summary>Host hook: the native side sends a message to the SDK's C# side (Android's native callback), e.g. "PERMISSION_GRANTED".</summary>
    public static unsafe bool SendNativeMessage(string code, string message)
    {
        if (nativeCallback == IntPtr.Zero) return false;
        IntPtr c = Marshal.StringToCoTaskMemUTF8(code), m = Marshal.StringToCoTaskMemUTF8(message);
        try { ((delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>)nativeCallback)(c, m); }
        finally { Marshal.FreeCoTaskMem(c); Marshal.FreeCoTaskMem(m); }
        return true;
    }

    internal static void SetNativeCallback(IntPtr callback) { nativeCallback = callback; }

    internal static bool CheckPermission(string permission) { return CameraPermission; }

    internal static void RequestPermission(string permission)
    {
        CameraPermission = true;     // the user allows it
        SendNativeMessage("PERMISSION_GRANTED", permission);
    }

    internal static void Init(int markerType, bool extensionTracking, int trackMax, bool isMirror, float sceneScale)
    {
        Initialized = true;
        MarkerType = markerType;
        Mirror = isMirror;
    }

    internal static void GetFOV(int screenWidth, int screenHeight, ref float fov, ref float x, ref float y)
    {
        fov = VerticalFov;
        y = 2f * (float)Math.Tan(VerticalFov / 2);
        x = y * FrameWidth / FrameHeight;
    }

    internal static void InitBGTexture(ref int tex1, ref int tex2, ref int width, ref int height)
    {
        tex1 = 1;
        tex2 = 2;
        width = FrameWidth;
        height = FrameHeight;
    }

    internal static bool OpenCamera(int index, int width, int height, int fps)
    {
        CameraOpen = true;
        CameraIndex = index;
        return true;
    }

    internal static void CloseCamera() { CameraOpen = false; Capturing = false; tracked = null; }

    internal static void StartCapture() { if (CameraOpen) Capturing = true; }

    internal static void StopCapture() { Capturing = false; }

    internal static void SetCameraMirror(bool mirror) { Mirror = mirror; }

    internal static bool HasNetworkConnection() { return Application.internetReachability != NetworkReachability.NotReachable; }

    internal static void Match() { Matching = true; }

    internal static void Reset() { tracked = null; }

    internal static int GetTrackingStatus() { return Capturing && Matching && tracked != null ? 1 : 0; }

    // a target is its picture (or descriptor) file, absolute or, for StorageType.Assets, in the app's assets (the
    // streaming-assets folder here); one whose file cannot be read is not loaded and is never seen
    internal static void AddTarget(string path, bool inAssets)
    {
        string file = inAssets && !Path.IsPathRooted(path) ? Path.Combine(Application.streamingAssetsPath, path) : path;
        if (!File.Exists(file)) { Debug.LogWarning("VoidAR: cannot load target " + path); return; }
        if (!targets.Contains(path)) targets.Add(path);
        TargetsLoaded = false;
    }

    // the descriptor cache: here, the list of target paths, one a line
    internal static void SaveTargetDescriptor(string path) { File.WriteAllLines(path, targets); }

    internal static void RemoveTarget(string path) { targets.Remove(path); if (tracked == path) tracked = null; }

    internal static void UnloadResource() { targets.Clear(); tracked = null; Matching = false; }

    internal static void SetUser(string accessKey, string secretKey, int useCloud, int privateCloud, string host, int port, string path) { User = accessKey; }

    internal static void SetAPPKey(string appKey, ref int result) { result = string.IsNullOrEmpty(appKey) ? 0 : 1; }

    internal static void StartMarkerlessTracking(ref int errorCode) { MarkerlessTracking = true; errorCode = 0; }

    internal static void ResetMarkerless(ref int errorCode) { tracked = null; errorCode = 0; }

    /// <summary>One camera frame's result: camera type (-1 no frame, 1 back, 3 front), the tracked target names ("path|w|h,"), their matrices.</summary>
    internal static void GetMatchResult(IntPtr image, ref int width, ref int height, ref int cameraType, double[] matrices, byte[] names, ref int detectCount, int[] status)
    {
        detectCount = 0;
        if (!Capturing) { cameraType = -1; return; }
        cameraType = CameraIndex == 1 ? 3 : 1;
        width = FrameWidth;
        height = FrameHeight;
        if (!Matching || tracked == null) return;
        detectCount = 1;
        if (status != null && status.Length > 0) status[0] = 1;
        // the target faces the camera, 500 units ahead (identity rotation, column-major translation)
        for (int k = 0; k < 16; k++) matrices[k] = k % 5 == 0 ? 1 : 0;
        matrices[14] = -500;
        if (MarkerType == 1) {
            matrices[16] = 1;
            matrices[17] = matrices[18] = matrices[19] = 0;
        } else {
            byte[] s = Encoding.UTF8.GetBytes(tracked + "|0|0,");
            Array.Copy(s, names, Math.Min(s.Length, names.Length));
        }
    }

    /// <summary>The cloud's answer: code 0 with the queued target (name and metadata = the scanned name, a blank RGB24 image), else -1.</summary>
    internal static byte[] GetNewCloudTarget(ref int cloudCode, byte[] url, byte[] name, byte[] metadata, ref int width, ref int height)
    {
        if (pendingCloud == null || !CloudMatching || !HasNetworkConnection()) { cloudCode = -1; return new byte[0]; }
        string n = pendingCloud;
        pendingCloud = null;
        cloudCode = 0;
        Put(name, n);
        Put(metadata, n);
        Put(url, "");
        width = CloudImageWidth;
        height = CloudImageHeight;
        byte[] pixels = new byte[width * height * 3];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = 128;
        return pixels;
    }

    private static void Put(byte[] buffer, string s)
    {
        Array.Clear(buffer, 0, buffer.Length);
        byte[] b = Encoding.UTF8.GetBytes(s);
        Array.Copy(b, buffer, Math.Min(b.Length, buffer.Length - 1));
    }
}
