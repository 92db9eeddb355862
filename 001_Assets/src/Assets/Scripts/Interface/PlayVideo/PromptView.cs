/*
 * PromptModel opens a shared prompt dialog. It has PanelManager open the PromptUI panel, fetches
 * that panel's PromptView and passes it the title, text, button labels and callbacks. The shorter
 * OpenPromptUI overloads forward to the full one with verification off and no second button.
 * PromptView shows either one centered button or a left and right pair. Every button click closes
 * the panel first, then either runs the stored callback or, when that button needs verification,
 * opens FamilyCenterUI and hands the callback to it. Background clicks close the dialog only while
 * IsClickBG is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PromptModel : Singleton<PromptModel>
{
    /// <summary>
    /// When false, background clicks are ignored. PromptView.OnDisable sets it back to true, so a
    /// caller's false lasts for one showing of the dialog.
    /// </summary>
    public bool IsClickBG = true;
    /// <summary>
    /// 打开提交位置
    /// </summary>
    /// <param name="type"></param>
    /// <param name="title"></param>
    /// <param name="desc"></param>
    /// <param name="btn1"></param>
    /// <param name="call1"></param>
    /// <param name="btn1needVer">btn1是否需要验证功能</param>
    /// <param name="btn2"></param>
    /// <param name="call2"></param>
    /// <param name="btn2needVer">btn2是否需要验证功能</param>
    public void OpenPromptUI(PromptType type, string title, string desc, string btn1, System.Action call1 = null, bool btn1needVer = false,
        string btn2 = "", System.Action call2 = null,bool btn2needVer = false, System.Action closeCallBack = null)
    {

        // The panel is opened before its PromptView is fetched and filled in.
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.PromptUI, true, false);
        PromptView v = ResManager.GetInstance().GetCompentForID<PromptView>((int)ModuleID.PromptUI);
        v.SetPromptInfo(type, title, desc, btn1, call1, btn1needVer, btn2, call2, btn2needVer, closeCallBack);

    }
    public void OpenPromptUI(PromptType type, string title, string desc, string btn1, System.Action call1 = null,
    string btn2 = "", System.Action call2 = null, System.Action closeCallBack = null)
    {
        // Two-button form: both verification flags are false.
        OpenPromptUI(type, title, desc, btn1, call1, false, btn2, call2, false,closeCallBack);
    }
    public void OpenPromptUI(PromptType type, string title, string desc, string btn1, System.Action call1)
    {
        // One-button forms pass an empty second label and leave the second callback and the close
        // callback null.
        OpenPromptUI(type, title, desc, btn1, call1, false, string.Empty);
    }
    public void OpenPromptUI(PromptType type, string title, string desc, string btn1)
    {
        OpenPromptUI(type, title, desc, btn1, null, false,string.Empty);
    }
}
public class PromptView : MonoBehaviour
{
    Text Title;
    Text Desc;

    Button CloseBtn;

    Button LeftBtn;
    Button RightBtn;
    Button CenterBtn;

    Text LeftText;
    Text RightText;
    Text CenterText;


    /// <summary>
    /// Selects the layout. A type other than OneBtnType or TwoBtnType changes no button visibility,
    /// leaving all three hidden after OnDisable.
    /// </summary>
    PromptType Type;

    System.Action CallBack1;
    System.Action CallBack2;
    System.Action CloseCallBack;

    //btn1是否需要验证功能
    bool Btn1NeedVer = false;
    bool Btn2NeedVer = false;

    void Awake()
    {
        Title = transform.Find("Title").GetComponent<Text>();
        Desc = transform.Find("Desc").GetComponent<Text>();
        // The "BG1" button acts as the background close area.
        CloseBtn = transform.Find("BG1").GetComponent<Button>();
        LeftBtn = transform.Find("LeftBtn").GetComponent<Button>();
        RightBtn = transform.Find("RightBtn").GetComponent<Button>();
        CenterBtn = transform.Find("CenterBtn").GetComponent<Button>();

        LeftText = LeftBtn.transform.Find("Text").GetComponent<Text>();
        RightText = RightBtn.transform.Find("Text").GetComponent<Text>();
        CenterText = CenterBtn.transform.Find("Text").GetComponent<Text>();

        CloseBtn.onClick.AddListener(OnClickClose);
        LeftBtn.onClick.AddListener(OnClickLeft);
        RightBtn.onClick.AddListener(OnClickRight);
        CenterBtn.onClick.AddListener(OnClickCenter);

    }

    /// <summary>
    /// Clearing here means each opening starts with hidden buttons and empty text. Resetting
    /// IsClickBG keeps a locked dialog from locking the next one.
    /// </summary>
    private void OnDisable()
    {
        LeftBtn.gameObject.SetActive(false);
        RightBtn.gameObject.SetActive(false);
        CenterBtn.gameObject.SetActive(false);

        Title.text = string.Empty;
        Desc.text = string.Empty;

        Singleton<PromptModel>.Instance.IsClickBG = true;
    }
    /// <summary>
    /// 设置提交窗口显示信息
    /// </summary>
    /// <param name="type"></param>
    /// <param name="title"></param>
    /// <param name="desc"></param>
    /// <param name="btn1"></param>
    /// <param name="call1"></param>
    /// <param name="btn1needVer">btn1是否需要验证功能</param>
    /// <param name="btn2"></param>
    /// <param name="call2"></param>
    /// <param name="btn2needVer">btn2是否需要验证功能</param>
    public void SetPromptInfo(PromptType type, string title, string desc, string btn1, System.Action call1 = null, bool btn1needVer = false,
        string btn2 = "", System.Action call2 = null, bool btn2needVer = false, System.Action closeCallBack = null)
    {
        Type = type;
        Title.text = title;
        Desc.text = desc;
        CallBack1 = call1;
        CallBack2 = call2;
        Btn1NeedVer = btn1needVer;
        Btn2NeedVer = btn2needVer;
        CloseCallBack = closeCallBack;
        // One-button layout: the center button carries btn1, and the btn2 arguments are stored but
        // not shown.
        if (Type == PromptType.OneBtnType)
        {
            LeftBtn.gameObject.SetActive(false);
            RightBtn.gameObject.SetActive(false);
            CenterBtn.gameObject.SetActive(true);
            CenterText.text = btn1;
        }
        else if (Type == PromptType.TwoBtnType)
        {
            LeftBtn.gameObject.SetActive(true);
            RightBtn.gameObject.SetActive(true);
            CenterBtn.gameObject.SetActive(false);
            LeftText.text = btn1;
            RightText.text = btn2; 
        }
    }

    void OnClickClose()
    {

        // While blocked, neither the close nor CloseCallBack happens.
        if (!Singleton<PromptModel>.Instance.IsClickBG)
        {
            return;
        }
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.PromptUI);
        // OnDisable does not clear the callbacks, so CloseCallBack is still set after the panel
        // closes.
        if (CloseCallBack != null)
        {
            CloseCallBack();
        }
    }

    void OnClickLeft()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.PromptUI);
        // With verification, this view never runs CallBack1 itself. FamilyCenterView receives it
        // through SetCallBack.
        if (Btn1NeedVer)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyCenterUI, true, false);
            FamilyCenterView v = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)ModuleID.FamilyCenterUI);
            v.SetCallBack(CallBack1,false);
        }
        else
        {
            if (CallBack1 != null)
            {
                CallBack1();
            }
        }
    }
    void OnClickRight()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.PromptUI);
        if (Btn2NeedVer)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyCenterUI, true, false);
            FamilyCenterView v = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)ModuleID.FamilyCenterUI);
            v.SetCallBack(CallBack2,false);
        }
        else
        {
            if (CallBack2 != null)
            {
                CallBack2();
            }
        }
    }
    /// <summary>
    /// The center button uses button 1's callback and verification flag, the same as the left
    /// button.
    /// </summary>
    void OnClickCenter()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.PromptUI);
        if (Btn1NeedVer)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyCenterUI, true, false);
            FamilyCenterView v = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)ModuleID.FamilyCenterUI);
            v.SetCallBack(CallBack1,false);
        }
        else
        {
            if (CallBack1 != null)
            {
                CallBack1();
            }
        }
    }


    void LeftCall()
    {
        Debug.Log("LeftCall");
    }
    void RightCall()
    {
        Debug.Log("RightCall");
    }

    
}
