using System.Runtime.InteropServices;
using UnityEngine;

public static class XSOther
{
#if UNITY_IPHONE && !UNITY_EDITOR
    [DllImport("__Internal")]
    private static extern void initTTS();
    [DllImport("__Internal")]
    private static extern void setTTSString(string str);
    [DllImport("__Internal")]
    private static extern void startTTS();
    [DllImport("__Internal")]
    private static extern void startTTSWithStr(string str);
    [DllImport("__Internal")]
    private static extern void cancelTTS();
    [DllImport("__Internal")]
    private static extern void getTTSAudioPermission();
    [DllImport("__Internal")]
    private static extern string isSpeeking();
    [DllImport("__Internal")]
    private static extern void setTL(string str);
    [DllImport("__Internal")]
    private static extern void initISR();
    [DllImport("__Internal")]
    private static extern void startISR();
    [DllImport("__Internal")]
    private static extern void cancelISR();
    [DllImport("__Internal")]
    private static extern void stopISR();
    [DllImport("__Internal")]
    private static extern void getISRAudioPermission();
    [DllImport("__Internal")]
    private static extern string isISR();
    [DllImport("__Internal")]
    private static extern void initSDK();
    [DllImport("__Internal")]
    private static extern void starRecord(string str);
    [DllImport("__Internal")]
    private static extern void stopRrecord();
    [DllImport("__Internal")]
    private static extern void startPlay();
    [DllImport("__Internal")]
    private static extern void getAudioPermission();
    [DllImport("__Internal")]
    private static extern void deletEngin();

    public static void InitTTS()
    {
    }

    public static void StartTTSWithStr(string str)
    {
    }

    public static void GetTTSAudioPermission()
    {
    }

    public static bool IsSpeeking()
    {
        return false;
    }

    public static void SetTL(string str)
    {
    }

    public static void CancelTTS()
    {
    }

    public static void SetTTSString(string str)
    {
        setTTSString(str);
    }

    public static void StartTTS()
    {
        startTTS();
    }

    public static void InitISR()
    {
    }

    public static void StartISR()
    {
    }

    public static void CancelISR()
    {
    }

    public static void GetISRAudioPermission()
    {
    }

    public static void StopISR()
    {
        stopISR();
    }

    public static bool IsISR()
    {
        string str = isISR();
        bool temp = false;
        if (str == "1") {
            temp = true;
        }
        return temp;
    }

    //beging
    public static void StartXSPlay()
    {
        Debug.Log("play back");
        startPlay();
    }

    public static void InitXS()
    {
    }

    public static void StartRecord(string str)
    {
        Debug.Log("start XS");
        starRecord(str);
    }

    public static void StopRecord()
    {
        Debug.Log("stop XS");
        stopRrecord();
    }

    //Delet
    public static void DeletEngin()
    {
        deletEngin();
    }

    //Permission
    public static void GetAudioPermission()
    {
        getAudioPermission();
    }

#else
    public static void InitTTS()
    {

    }

    public static void StartTTSWithStr(string str)
    {

    }

    public static void GetTTSAudioPermission()
    {

    }

    public static bool IsSpeeking()
    {
        return false;
    }

    public static void SetTL(string str)
    {

    }

    public static void CancelTTS()
    {

    }

    public static void SetTTSString(string str)
    {
        
    }

    public static void StartTTS()
    {
        
    }

    public static void InitISR()
    {

    }

    public static void StartISR()
    {

    }

    public static void CancelISR()
    {

    }

    public static void GetISRAudioPermission()
    {

    }

    public static void StopISR()
    {
        
    }

    public static bool IsISR()
    {
        return false;
    }

    //beging
    public static void StartXSPlay()
    {
        Debug.Log("play back");
    }

    public static void InitXS()
    {
    }

    public static void StartRecord(string str)
    {
        Debug.Log("start XS");
    }

    public static void StopRecord()
    {
        Debug.Log("stop XS");
    }

    //Delet
    public static void DeletEngin()
    {
        
    }

    //Permission
    public static void GetAudioPermission()
    {
    
    }

#endif
}
