/*
 * Gives public wrappers around native recording and playback functions bound through "__Internal",
 * which resolves them from the iOS player binary itself. Most wrappers log a line before calling
 * through. The names cover initialising, starting and stopping a recording, playing back, and
 * releasing the engine.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class XStest : MonoBehaviour
{
    #region ios
 
    [DllImport("__Internal")]
private static extern void initSDK();


    [DllImport("__Internal")]
    private static extern void starRecord(string str);

   [DllImport("__Internal")]
 private static extern void stopRrecord();

   [DllImport("__Internal")]
   private static extern void startPlay();

   [DllImport("__Internal")]
    private static extern void deletEngin();
    #endregion


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartPlay()
    {
        Debug.Log("play back");
        startPlay();
    }

    public void StartInit()
    {
        Debug.Log("start IOS");
        initSDK();
    }

    public void StartRecord()
    {
        Debug.Log("start XS");
        // The native call always receives "English" as its argument.
        starRecord("English");
    }

    public void StopRecord()
    {
        Debug.Log("stop XS");
        stopRrecord();
    }

    public void DeletEngin()
    {

        deletEngin();
    }
}
