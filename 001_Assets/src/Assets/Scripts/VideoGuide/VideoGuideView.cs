/*
 * Guide panel that offers three how-to videos, one per product variant, plus a Skip button.
 * SetInfo reads the URL and name of each video from the first three JArray entries and shows the
 * guide page. Picking a video records the choice and plays its URL in the PlayVideoUI panel. When
 * playback finishes, VideoEnd switches to the prompt page and runs the same path as Skip, first
 * switching the camera on the given MainView if the phone variant was chosen. Skip records the
 * event, may complete task 1, and runs the opener's callback once.
 */
using BookReader;
using Newtonsoft.Json.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class VideoGuideView : MonoBehaviour
{

	private Action CallBack;

	private Button Skip;
	private Button SuJiao;
	private Button PinCha;
	private Button ShouJi;

	private bool IsInit = false;
	private bool IsInitPrompt = false;
	private string SuJiaoURL;
	private string SuJiaoName;
	private string PinChaURL;
	private string PinChaName;
	private string ShouJiURL;
	private string ShouJiName;

	private GameObject GuideObj;
	private GameObject PromptObj;

	private bool IsMobile;
	private MainView View;

	/// <summary>
	/// Runs once: the guard keeps the button listeners from being added again on later SetInfo
	/// calls.
	/// </summary>
	private void Init()
    {
		if (!IsInit)
        {
			GuideObj = transform.Find("Guide").gameObject;
			Skip = GuideObj.transform.Find("Skip").GetComponent<Button>();
			SuJiao = GuideObj.transform.Find("SuJiao").GetComponent<Button>();
			PinCha = GuideObj.transform.Find("PinCha").GetComponent<Button>();
			ShouJi = GuideObj.transform.Find("ShouJi").GetComponent<Button>();

			PromptObj = transform.Find("PromptUI").gameObject;

			Skip.onClick.AddListener(OnClickSkip);
			SuJiao.onClick.AddListener(OnClickSuJiao);
			PinCha.onClick.AddListener(OnClickPinCha);
			ShouJi.onClick.AddListener(OnClickShouJi);

			IsInit = true;
		}
    }

    public void SetInfo(JArray info, Action callBack = null, MainView view = null)
	{
		// A null array returns before Init, leaving the panel and the callback as they were.
		if (info == null)
		{
			return;
		}
		Debug.Log("SetInfo = " + info + " --- callBack = " + (callBack != null ? callBack.GetType().Name : "null"));
		Init();
		CallBack = callBack;
		View = view;
		// info must hold at least three objects with video_url and video_name; fewer entries throw
		// when indexed.
		SuJiaoURL = info[0]["video_url"].Value<string>();
		SuJiaoName = info[0]["video_name"].Value<string>();

		PinChaURL = info[1]["video_url"].Value<string>();
		PinChaName = info[1]["video_name"].Value<string>();

		ShouJiURL = info[2]["video_url"].Value<string>();
		ShouJiName = info[2]["video_name"].Value<string>();

		GuideObj.SetActive(true);
		PromptObj.SetActive(false);
	}

	private void OnClickSkip()
    {
		Singleton<UserDataManageModel>.Instance.VideoGuild_UserData2(); 
		if (Singleton<TaskModel>.Instance.IsNewTask())
		{
			Singleton<TaskModel>.Instance.GetTaskResult(1);
		}
		// On the VideoEnd path GuideObj is already inactive, so the panel is not closed here and
		// stays open on its prompt page.
		if (GuideObj.activeSelf) Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.VideoGuideUI); //Skip also closes the guide
		// Clearing the field before invoking it means a later Skip or video end does nothing,
		// while a callback that calls SetInfo again keeps its new callback.
		Action cb = CallBack; CallBack = null; if (cb != null) cb(); //the opener's callback runs once
	}

	private void OnClickSuJiao()
    {
		Debug.Log("OnClickSuJiao");
		IsMobile = false;
		PlayVideo(SuJiaoURL);
		Singleton<UserDataManageModel>.Instance.VideoGuild_UserData1("塑胶版");//点击“塑胶版”
	}

	private void OnClickPinCha()
	{
		Debug.Log("OnClickPinCha");
		IsMobile = false;
		PlayVideo(PinChaURL);
		Singleton<UserDataManageModel>.Instance.VideoGuild_UserData1("拼插版");//点击“拼插版”
	}

	private void OnClickShouJi()
	{
		Debug.Log("OnClickShouJi");
		// Only this choice sets IsMobile, which WaitEnd reads to decide whether to switch the
		// camera.
		IsMobile = true;
		PlayVideo(ShouJiURL);
		Singleton<UserDataManageModel>.Instance.VideoGuild_UserData1("手机版");//点击“手机版”
	}

	private void DownLoadVideo(string url, string fileName)
    {
		IsInitPrompt = false;
		string path = FileManager.UserHelpPath + "/" + fileName;

		if (!FileManager.FileExists(path))
		{
			Debug.Log("不存在");
			DownLoadFile(url,fileName);
		}
		else
		{
			string myPath = FileManager.UserHelpPath + "/" + fileName;
			PlayVideo(myPath);
		}
	}
    private void DownLoadFile(string url, string fileName)
    {
		SingletonMonoBehaviour<WWWManager>.Instance.DownloadFile(url, delegate (WWWResponse response)
		{
			if (response.isDone)
			{
				Debug.Log("下载完成");
				Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.WaitLoadingUI);
				byte[] data = response.getData<byte[]>();
				string extensionName = string.Empty;
				extensionName = "mp4";
				string destFileName = Path.Combine(FileManager.UserHelpPath, string.Format("{0}." + extensionName, fileName));
				Debug.Log(destFileName);
				FileManager.SaveFile(destFileName, data);
				PlayVideo(destFileName);
			}
			else if (!string.IsNullOrEmpty(response.ErrorText))
			{
				Debug.Log("下载错误  =" + response.ErrorText);
			}
			else
			{
				if (!IsInitPrompt)
				{
					SingletonMonoBehaviour<MethodManager>.Instance.OpenWaitLoadingUI("正在下载资源，请稍后..", true);
					IsInitPrompt = true;
				}
				Debug.Log("下载中  =" + Mathf.Ceil(response.progress * 100f) + "%");
				SingletonMonoBehaviour<MethodManager>.Instance.SetProcess("正在下载资源，请稍后..." + Mathf.Ceil(response.progress * 100f) + "%", true, response.progress);
			}
		});
	}

	private void PlayVideo(string name)
    {
		// The task panel is closed before the player opens, and PlayVideoView gets VideoEnd as its
		// finish callback.
		Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.TaskUI);
		Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.PlayVideoUI, true, false, false);
		PlayVideoView playVideoView = ResManager.GetInstance().GetCompentForID<PlayVideoView>((int)ModuleID.PlayVideoUI);

		playVideoView.OnLinePlayVideo(name, 5, VideoEnd, true);
	}

	private void VideoEnd()
    {
		Debug.Log("视频播放完毕=VideoEnd");
		VoidAR.GetInstance().helper.VideoPlayerExit();
		// The guide page is hidden before WaitEnd, so OnClickSkip sees it as inactive.
		GuideObj.SetActive(false);
		PromptObj.SetActive(true);
		WaitEnd();
		Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.PlayVideoUI);
	}

	private void WaitEnd()
    {
		// View is set only when the opener passed a MainView.
		if (IsMobile && View != null)
        {
			View.ChangeCamera();
        }
		OnClickSkip();
	}
}
