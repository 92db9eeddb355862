/*
 * Downloads an Android update package, checks it against a server-supplied MD5 and hands it to the
 * system installer, reporting progress to a VersionUpdateView along the way. DownloadAPK keeps the
 * URL and version so that the failure prompts can restart the same download through the
 * parameterless overload. A finished download is saved to the temp folder and hashed. Only a
 * matching hash leads to InstallAPK, which is tried a second time in retry mode if the first
 * attempt throws. ServerMD5 and versionView must be assigned before a download finishes.
 */
using cn.sharesdk.unity3d;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

public class VersionChecker : SingletonMonoBehaviour<VersionChecker>
    {
    public VersionUpdateView versionView;
    /// <summary>
    /// Compared with string.Equals against the hash of the saved file, so it must use the same case
    /// and format that FileManager.GetMD5HashFromFile returns.
    /// </summary>
    public string ServerMD5;
    private string URL;
    private string NewVersion;

    public void ToUpdatePage(string url)
    {
        Application.OpenURL(url);
        Application.Quit();
    }
    public void DownloadAPK(string url, string newVersion)
    {
        // Kept so that the parameterless DownloadAPK, passed as the prompt button action, can
        // repeat this exact download.
        URL = url;
        NewVersion = newVersion;
        // The callback runs many times: while in progress, once when done, or on error; each
        // branch below handles one of these cases.
        SingletonMonoBehaviour<WWWManager>.Instance.DownloadFile2(url, delegate (WWWResponse response)
        {
            if (response.isDone)
            {
                byte[] data = response.getData<byte[]>();
                string destFileName = Path.Combine(FileManager.TempPath, string.Format("version_{0}.apk", newVersion));
                OnDebug("下载完成 apk大小 =" + data.Length + " save path=" + destFileName);

                FileManager.SaveFile(destFileName, data);

                if (FileManager.GetMD5HashFromFile(destFileName).Equals(ServerMD5))
                {
                    //安装,适配安卓7.0或更高时候报错的问题
                    bool ret = InstallAPK(destFileName, false);
                    // A thrown Java exception makes InstallAPK return false; the retry passes
                    // bReTry, which on API levels below 24 drops the explicit installer component.
                    if (!ret)
                    {
                        Debug.Log("Install try again!");
                        ret = InstallAPK(destFileName, true);
                    }
                    Debug.Log("Install result = " + ret);
                }
                else
                {
                    OpenError();
                }


            }
            else if (!string.IsNullOrEmpty(response.ErrorText))
            {

                DebugLogManager.DebugErrorInfo("下载错误  =" + response.ErrorText);
                // A timeout and any other error both offer a one-button prompt that restarts the
                // download; only the message differs.
                if (response.ErrorText.Equals(GlobalVars.TIMEOUT_TIP))
                {
                    Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "下载失败", "网络异常，请重试", "确定", DownloadAPK);
                }
                else
                {
                    OpenError();
                }


            }
            else
            {
                OnDebug("下载中  =" + Mathf.Ceil(response.progress * 100f) + "%");
            }
            // Runs for every callback, including errors, so the view keeps the last reported
            // progress.
            versionView.ShowProgress(response.progress);
        });
    }
    private void DownloadAPK()
    {
        DownloadAPK(URL, NewVersion);
    }

    private void OpenError()
    {
        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "下载失败", "下载异常，请重试", "确定", DownloadAPK);
    }

    /// <summary>
    /// Builds an ACTION_VIEW intent for the APK and starts it from Unity's current activity. True
    /// means startActivity returned without a Java exception; false means one was caught and
    /// logged.
    /// </summary>
    public bool InstallAPK(string path, bool bReTry = false)
    {
        try
        {
            DebugLogManager.DebugInfo("InstallAPK 1");
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string ACTION_VIEW = intentClass.GetStatic<string>("ACTION_VIEW");
            AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);
            AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
            DebugLogManager.DebugInfo("InstallAPK 2");
            //获取app的api level
            AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build$VERSION");
            int apiLevel = buildClass.GetStatic<int>("SDK_INT");
            AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            DebugLogManager.DebugInfo("InstallAPK apiLevel = " + apiLevel);
            AndroidJavaObject uri = null;
            // Below API 24 a plain file Uri is used with FLAG_ACTIVITY_NEW_TASK, and the first
            // attempt also pins the intent to the package installer activity by class name.
            if (apiLevel < 24)//7.0
            {
                DebugLogManager.DebugInfo("InstallAPK 3a");
                int FLAG_ACTIVITY_NEW_TASK = intent.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
                AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
                uri = uriClass.CallStatic<AndroidJavaObject>("fromFile", file);
                intent.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
                intent.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
                if (!bReTry)
                {
                    intent.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
                }
            }
            else
            {
                DebugLogManager.DebugInfo("InstallAPK 3b");
                // From API 24 a content Uri comes from FileProvider with the authority identifier
                // + ".fileprovider". That authority must match a provider declared for the app, or
                // getUriForFile throws and the method returns false.
                int FLAG_GRANT_READ_URI_PERMISSION = intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");
                intent.Call<AndroidJavaObject>("setFlags", FLAG_GRANT_READ_URI_PERMISSION);
                AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                uri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", context, Application.identifier + ".fileprovider", file);
            }
            intent.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
            DebugLogManager.DebugInfo("InstallAPK 4");
            currentActivity.Call("startActivity", intent);
            DebugLogManager.DebugInfo("InstallAPK 5");
            return true;
        }
        catch (System.Exception e)
        {
            DebugLogManager.DebugErrorInfo("InstallAPK Error:" + e.Message + " -- " + e.StackTrace);
            return false;
        }
    }

    //删除更新历史文件
    public void DeleteApk()
    {
        // Builds the same name DownloadAPK used, but with the running VERSION_CODE, so it removes
        // the package only when that code equals the newVersion string of the earlier download.
        string strApk = Path.Combine(FileManager.TempPath, string.Format("version_{0}.apk", GlobalVars.VERSION_CODE));
        if (FileManager.FileExists(strApk))
        {
            FileManager.DeleteFile(strApk);
        }
    }
    /// <summary>
    /// Logs the message and also shows it on the update view, so versionView must be set.
    /// </summary>
    void OnDebug(string infoStr)
    {
        DebugLogManager.DebugInfo(infoStr);
        versionView.ShowProgressMsg(infoStr);
    }
}
