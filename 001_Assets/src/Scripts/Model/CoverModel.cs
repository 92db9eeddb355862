/*
 * Holds the shared state for the cover panel: the plan id, icon and video URLs, plan and book
 * names, a more link, and navigation flags that CoverView reads and resets. Each OpenCoverUI
 * overload opens the COVER panel, fetches its CoverView and forwards its arguments to the matching
 * SetInfo overload. VideoEnd and VideoEndCall take no parameters so they can be handed over as
 * end-of-video callbacks; both reopen the cover in VIDEOEND mode with the stored IconURL.
 * CloseCallType's unnumbered members follow on, so HomePage is 3 and Home is 4.
 */
using UnityEngine;
using System;

//封面
public enum CoverType
{
    //完成阅读/动漫SP
    READALL = 0,
    /// <summary>
    /// AWARD has no value and follows NOCOMPLETERECOMMED = 4, so it is 5. CoverView's switch has no
    /// case for COMIC or NONE, so those types show only the cover icon.
    /// </summary>
    COMIC = 1,
    //视频
    VIDEOEND = 3,
    //无数据
    NONE = 2,
    //未完成推荐视频
    NOCOMPLETERECOMMED = 4,
    //领取蛇皮
    AWARD
}
//关闭类型
public enum CloseCallType
{
    //什么也不干
    None = 0,
    //关闭过后返回地图
    Map = 1,
    //关闭后返回版块
    Chapter = 2,
    //关闭后返回扫描上一层页面
    HomePage,
    //卸载地图
    Home
}
public class CoverModel : Singleton<CoverModel>
{
    public string PlanId;
    public string IconURL;
    public string VideoURL;

    /// <summary>
    /// CoverView's VIDEOEND mode uses this to choose between showing plan and book names or only
    /// the plan name, and between two local audio clips.
    /// </summary>
    public bool IsMapEnter;     //是否在读树地图入口播放
    /// <summary>
    /// CoverView.Close reads this only when the type is VIDEOEND; it then clears it and opens the
    /// read tree map, so the flag works once per set.
    /// </summary>
    public bool IsReadTreeEnter;//播放完视频否返回读树地图

    /// <summary>
    /// When a HomePage close sees this true, it resets it to false and opens the read tree map in
    /// mode 2 instead of loading the scanner scene.
    /// </summary>
    public bool IsNewReadPlan; //播放推荐视频时判断是否更换了Plan;

    public string PlanName;
    public string BookName;
    /// <summary>
    /// Opened by CoverView's More button.
    /// </summary>
    public string MoreURL;

    /// <summary>
    /// 打开封面界面
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iconUrl"></param>
    /// <param name="closeCall">关闭时的回调类型</param>
    /// <param name="isVideo"> 是否为播放视频,</param>
    /// <param name="wantIsCall">播放完后是否调取 想看</param>
    public void OpenCoverUI(CoverType type, string iconUrl,CloseCallType closeCall = CloseCallType.None,bool isVideo = true,bool wantIsCall = false)
    {
        // The panel is opened before its component is looked up, and SetInfo is called last; the
        // other overloads keep the same order.
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.COVER);
        CoverView view = ResManager.GetInstance().GetCompentForID<CoverView>(ResManager.RESOURCE.COVER);
        view.SetInfo(type, iconUrl, closeCall, isVideo, wantIsCall);
    }

    /// <summary>
    /// 打开封面界面
    /// </summary>
    /// <param name="time">显示时间，时间结束后关闭此页面</param>
    /// <param name="starNum">显示几个星星</param>
    public void OpenCoverUI(float time, int starNum, string iconurl)
    {
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.COVER);
        CoverView view = ResManager.GetInstance().GetCompentForID<CoverView>(ResManager.RESOURCE.COVER);
        view.SetInfo(time, starNum, iconurl);
    }

    /// <summary>
    /// 打开界面，等待n秒后执行回调
    /// </summary>
    /// <param name="time"></param>
    /// <param name="CallBack"></param>
    public void OpenCoverUI(float time,Action callBack)
    {
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.COVER);
        CoverView view = ResManager.GetInstance().GetCompentForID<CoverView>(ResManager.RESOURCE.COVER);
        view.SetInfo(time, callBack);
    }

    public void OpenCoverUI(string audioUrl, string cover, Action audioEndCallBack = null)
    {
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.COVER);
        CoverView view = ResManager.GetInstance().GetCompentForID<CoverView>(ResManager.RESOURCE.COVER);
        view.SetInfo(audioUrl, cover, audioEndCallBack);
    }

    public void VideoEnd()
    {
        // Uses the defaults: no close action, a video label and no want call.
        OpenCoverUI(CoverType.VIDEOEND, IconURL);
    }

    public void VideoEndCall()
    {
        // HomePage makes CoverView.Close then load the scanner scene or open a new read tree map,
        // depending on IsNewReadPlan.
        OpenCoverUI(CoverType.VIDEOEND, IconURL, CloseCallType.HomePage, true, false);
    }
}
