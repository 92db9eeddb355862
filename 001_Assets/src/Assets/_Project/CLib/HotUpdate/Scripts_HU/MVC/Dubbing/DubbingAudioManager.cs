/*
 * Packs a finished dubbing recording folder into a zip, uploads it with the dubbing score, and on
 * acceptance moves the UI to the share panel. The chain runs GetAudioPath, then BuildZip, then the
 * zip callback BuildSuccess, then the LoadZIP coroutine, then the upload, then ZIPSaveCallback and
 * finally WaitTime, each step started by the one before it. The zip is named after
 * GlobalVars.BookId both when it is written and when it is read back, so both steps rely on that
 * value staying the same between them.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class DubbingAudioManager : MonoBehaviour
{
    private string FolderPath;
    private string ZIPPath;

    /// <summary>
    /// 原生传过来的音频路径
    /// </summary>
    /// <param name="fileName"></param>
    public void GetAudioPath(string fileName)
    {
        BuildZip(fileName);
    }

    /// <summary>
    /// 压缩文件
    /// </summary>
    private void BuildZip(string fileName)
    {
        Debug.Log("原生传入名称=="+fileName);
        FolderPath = FileManager.DubbingMp3Path + "/" + fileName;
        Debug.Log("准备压缩文件夹路径==="+FolderPath);

        var files = FileManager.GetFileNamesFromDirectory(FolderPath);
        for (int i = 0; i < files.Count; i++)
        {
            // Any name containing ".wav" is deleted before zipping, so those files stay out of the
            // archive; a name like "a.wav.txt" also matches.
            if (files[i].Contains(".wav"))
            {
                FileManager.DeleteFile(FolderPath + "/" + files[i]);
            }
        }

        if (!string.IsNullOrEmpty(FolderPath))
        {
            // One archive path per book: a later recording for the same BookId targets the same
            // zip path.
            ZIPPath = FileManager.DubbingAudioZIPPath + "/" + GlobalVars.BookId + ".zip"; ;
            Debug.Log("ZIP路径=="+ZIPPath);
            ZipHelper.ZipCreateMuilFiles(FolderPath, ZIPPath, BuildSuccess);//压缩回调
        }
    }

    /// <summary>
    /// 为了规避生成时间长取名不一致问题
    /// </summary>
    private void BuildSuccess()
    {
        Debug.Log("文夹压缩成功");
        StartCoroutine(LoadZIP());
    }

    private IEnumerator LoadZIP()
    {
        var path = GlobalVars.LOCAL_FILE_STARTWITH + FileManager.DubbingAudioZIPPath + "/" + GlobalVars.BookId + ".zip";
        // Reads the zip back through WWW with the local-file prefix, so its bytes can be sent in
        // the upload request.
        WWW www = new WWW(path);
        yield return www;
        byte[] bytes = www.bytes;
        SingletonMonoBehaviour<NetManager>.Instance.getSaveZipToServer(Singleton<DubbingModel>.Instance.GetDubbingScore(), bytes, ZIPSaveCallback);
    }

    private void ZIPSaveCallback(string str)
    {
        Debug.Log("ZIP保存数据==="+str);
        JObject jObject = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObject != null)
        {
            // Only an is_upload of 1 stores the voice id and moves on; any other value leaves the
            // current panels open.
            if (jObject["info"]["is_upload"].Value<int>() == 1)
            {
                Singleton<DubbingModel>.Instance.ZIPSuccessId=(jObject["info"]["voice_id"].Value<int>());
                Debug.Log("上传获取的ZIP配音ID=="+ Singleton<DubbingModel>.Instance.ZIPSuccessId);
                StartCoroutine(WaitTime());
            }
        }
    }

    private IEnumerator WaitTime()
    {
        // The 3-second pause keeps the score panels on screen before they close and the share
        // panel opens.
        yield return new WaitForSeconds(3f);
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingHeighScoreUI);
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingScoreUI);
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.DubbingShareUI, true, false, false);
    }
}
