/*
 * Shows the app update prompt and its download progress. Awake registers the view with
 * VersionChecker, which can then call ShowProgress and ShowProgressMsg. Cancel closes the panel
 * and then calls StartView.CheckUserInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionUpdateView : MonoBehaviour
{
	
	private GameObject VersionUI;
    //取消
    private Button Cancle;
	//确定
	private Button Confirm;
	private Slider slider;
	private Text LoadText;
	
	/// <summary>
	/// Both must be set before Confirm is pressed; they start empty and are passed unchanged to
	/// DownloadAPK.
	/// </summary>
	public string downURL=string.Empty;
	public string downCode=string.Empty;
    
    private void Awake()
    {
		VersionUI = transform.Find("BG").gameObject;
		Cancle = VersionUI.transform.Find("Cancle").GetComponent<Button>();
		Confirm = VersionUI.transform.Find("Confirm").GetComponent<Button>();
		
		slider=transform.Find("Slider").GetComponent<Slider>();
		LoadText=slider.transform.Find("LoadText").GetComponent<Text>();
		Cancle.onClick.AddListener(OnClickCancle);
		
		Confirm.onClick.AddListener(OnClickConfirm);
		
		SingletonMonoBehaviour<VersionChecker>.Instance.versionView = this;
    }


	
	private void OnClickCancle()
	{
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.VerionUpdateUI);
        SingletonMonoBehaviour<StartView>.Instance.CheckUserInfo();
	}
	
	public void OnClickConfirm()
	{
		// Hides the dialog and shows the slider reset to zero before the download starts, so
		// progress always begins from empty.
		VersionUI.SetActive(false);
		slider.value=0;
		slider.gameObject.SetActive(true);
		SingletonMonoBehaviour<VersionChecker>.Instance.DownloadAPK(downURL ,downCode);
	}
	
	public void ShowProgressMsg(string msg)
	{
		LoadText.text=msg;
	}
	
	public void ShowProgress(float progress)
	{
		slider.value=progress;
	}



}
