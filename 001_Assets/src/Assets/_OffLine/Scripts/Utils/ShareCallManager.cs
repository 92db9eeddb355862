/*
 * Handles the return from a WeChat share. ShareCallBack asks the server for the share award using
 * the static ShareId and ShareType, which must be set beforehand. The reply handler applies any
 * reward and, three seconds later, leaves the share flow according to EnterMark. The object
 * survives scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class ShareCallManager : MonoBehaviour
{

    public static int EnterMark = 0;
    public static int ShareType;
    public static int ShareId;

    public void Awake()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    public void ShareCallBack()
    {
        Debug.Log("接收微信分享返回回调");        
        SingletonMonoBehaviour<NetManager>.Instance.getShareAwardToServer(ShareId, ShareType, ShareAwardCallBack);
    }

    void ShareAwardCallBack(string str)
    {
        Debug.Log("微信奖励数据==" + str);
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);
        if (jObj != null)
        {
            if((int)jObj["info"]["is_reward"] == 1)
            {
                // The server's balance replaces the local gold rather than being added to it.
                GlobalVars.UserDatas.UserGold = (int)jObj["info"]["deer_money"];
                
                SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jObj["info"]["notice"]);
            }

            // The wait runs whether or not a reward was granted, but not when ToJObject returns
            // null.
            StartCoroutine(Wait());
            
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(3f);
        // EnterMark 0 loads the scanner scene, 1 removes the dubbing detail panel, and any other
        // value does nothing.
        if (EnterMark == 0)
        {
            Debug.Log("ShareCallBack LoadSceneManager.");
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
        }
        else if(EnterMark == 1)
        {
            Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.DubbingListDetailsUI);
        }
    }
}
