/*
 * A timed notice: SetInfo shows the message, starts a 3-second wait, then closes the panel through
 * PanelManager and calls the optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegisterPromptView : MonoBehaviour
{
    Action CallBack;

    Text Msg;

    bool IsInit = false;
    /// <summary>
    /// Caches the Text child on first use, so SetInfo works even if called before any Awake-style
    /// setup.
    /// </summary>
    void Init()
    {
        if (IsInit == false)
        {
            Msg = transform.Find("Text").GetComponent<Text>();
            IsInit = true;
        }
    }
    /// <summary>
    /// 注册会弹出的窗口
    /// </summary>
    public void SetInfo(string msg, Action callBack = null)
    {
        Init();
        CallBack = callBack;

        Msg.text = msg;
        // Each call starts its own wait. The callback it runs is whichever was stored last.
        StartCoroutine(WaitTime());
    }
   
    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(3);
        Singleton<PanelManager>.Instance.ClosePanel((int)E_PanelType.RegisterPromptView);

        if (CallBack != null)
        {
            CallBack();
        }
    }
}
