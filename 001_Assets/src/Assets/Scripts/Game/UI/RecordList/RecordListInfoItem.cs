/*
 * Drives one row of a recycled record list: UpdateItem binds the row to entry _index of
 * GlobalVars.recordList and resets its playback position. Play plays the book's recordings one
 * after another, from the local folder RecordPath/BookID when it exists and from the audio_url
 * list otherwise. After each clip starts, a coroutine waits out its length and any pause before
 * starting the next. Stop pauses, and the next Play resumes instead of restarting. Delete removes
 * the local folder and asks the server to delete the book's recordings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Collections;

public class RecordListInfoItem : UILoopGridItem
{
    private Image BookIcon; //图片
    private Text BookNum;  //序号
    private Text BookNameText;  //书籍名称
    private Button PlayBtn;
    private Button ShareBtn;
    private Button DeleteBtn;
    private Button StopBtn;

    private string BookID;
    private string BookName;
    private JArray RecordAuioList;

    private bool IsInit;
    /// <summary>
    /// Index of the next clip in the current sequence; reset to 0 on rebind and when the sequence
    /// ends.
    /// </summary>
    private int AudioIndex;

    private string filePath;

    /// <summary>
    /// True after a pause, so Play resumes the paused clip instead of starting over.
    /// </summary>
    private bool IsClickStop;


    private void Init()
    {
        if (!IsInit)
        {
            BookIcon = transform.Find("Icon").GetComponent<Image>();
            BookNum = transform.Find("Num").GetComponent<Text>();
            BookNameText = transform.Find("Name").GetComponent<Text>();
            PlayBtn = transform.Find("PlayBtn").GetComponent<Button>();
            ShareBtn = transform.Find("ShareBtn").GetComponent<Button>();
            DeleteBtn = transform.Find("DeleteBtn").GetComponent<Button>();
            StopBtn = transform.Find("StopBtn").GetComponent<Button>();

            PlayBtn.onClick.AddListener(OnClickPlay);
            ShareBtn.onClick.AddListener(OnClickShare);
            DeleteBtn.onClick.AddListener(OnClickDelete);
            StopBtn.onClick.AddListener(OnClickStop);

            IsInit = true;
        }
    }
    public override void UpdateItem(int _index, GameObject _item)
    {
        Init();
        JObject jObj = (JObject)GlobalVars.recordList[_index];
        BookID = jObj["book_id"].Value<string>();
        BookName = jObj["book_name"].Value<string>();
        RecordAuioList = jObj["book_audio"].Value<JArray>();
        AudioIndex = 0;

        // Puts a zero before the 1-based index: index 0 gives "01", and index 11 gives "012".
        BookNum.text = "0"+(_index + 1).ToString();
        BookNameText.text = BookName;


        filePath = Path.Combine(FileManager.RecordPath, string.Format("{0}", BookID));//得到存音频的路径
    }

    /// <summary>
    /// Drops the paused state and restores the buttons, so the row next shows Play and starts from
    /// the beginning.
    /// </summary>
    private void OnDisable()
    {
        IsClickStop = false;
        PlayBtn.gameObject.SetActive(true);
        StopBtn.gameObject.SetActive(false);
    }

    private void OnClickPlay()
    {
        PlayBtn.gameObject.SetActive(false);
        StopBtn.gameObject.SetActive(true);

        if (IsClickStop)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.ContinuPlayAudio();
        }
        else
        {
            DebugLogManager.DebugInfo(FileManager.DirectoryExists(filePath).ToString());
            // The source is chosen only here; later clips keep the same source through
            // WaitLocalEnd or WaitServerEnd.
            if (FileManager.DirectoryExists(filePath))  //本地存在
            {
                DebugLogManager.DebugInfo(FileManager.GetFileNamesFromDirectory(filePath).Count.ToString());
                PlayLocalAudio(filePath);
            }
            else                                        //本地不存在
            {
                PlayServerAudio();
            }
        }


    }

    private void OnClickShare()
    {
    }

    private void OnClickDelete()
    {
        if (FileManager.DirectoryExists(filePath))  //删除本地文件
        {
            FileManager.DelectDirectory(filePath);
        }

        GlobalVars.BookId = BookID;     //DeleteAudioInfo deletes GlobalVars.BookId's recordings: this row's book
        // The reply's msg is shown whenever the reply parses, whatever its result.
        SingletonMonoBehaviour<NetManager>.Instance.DeleteAudioInfo(GetServerDataCall, "-1");  //删除服务器文件
    }

    private void OnClickStop()  //点击暂停
    {
        IsClickStop = true;
        PlayBtn.gameObject.SetActive(true);
        StopBtn.gameObject.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.PauseAudio();
    }

    private void PlayLocalAudio(string path)  //播放本地音频文件
    {
        // The file list is read again for every clip and AudioIndex picks the next name. Past the
        // end, the sequence resets and Play shows again.
        List<string> audioNames = FileManager.GetFileNamesFromDirectory(path);

        if (AudioIndex < audioNames.Count)
        {
            string url = Path.Combine(FileManager.RecordPath, string.Format("{0}/{1}", BookID, audioNames[AudioIndex]));
            // Prefixes GlobalVars.LOCAL_FILE_STARTWITH unless the combined path already starts
            // with it.
            if (!url.StartsWith(GlobalVars.LOCAL_FILE_STARTWITH))
            {
                url = GlobalVars.LOCAL_FILE_STARTWITH + url;
            }
            DebugLogManager.DebugInfo(url);
            SingletonMonoBehaviour<AudioManager>.Instance.ServerAudio(url, WaitLocalEnd);
            // Advanced after the clip starts, so the end callback plays the one after it.
            AudioIndex++;
        }
        else
        {
            AudioIndex = 0;
            IsClickStop = false;
            PlayBtn.gameObject.SetActive(true);
            StopBtn.gameObject.SetActive(false);
        }
    }


    private void PlayServerAudio() //播放服务器音频
    {
        // The same sequence as PlayLocalAudio, but over the book_audio entries from the record
        // list.
        if (AudioIndex < RecordAuioList.Count)
        {
            JObject jObj = RecordAuioList[AudioIndex].Value<JObject>();
            string url = jObj["audio_url"].Value<string>();
            DebugLogManager.DebugInfo(url);
            SingletonMonoBehaviour<AudioManager>.Instance.ServerAudio(url, WaitServerEnd);
            AudioIndex++;
        }
        else
        {
            AudioIndex = 0;
            IsClickStop = false;
            PlayBtn.gameObject.SetActive(true);
            StopBtn.gameObject.SetActive(false);
        }
    }

    private void WaitServerEnd()
    {
        StartCoroutine(WaitServerAudioEnd());
    }

    private void WaitLocalEnd()
    {
        StartCoroutine(WaitLocalAudioEnd());
    }

    /// <summary>
    /// Waits AudioLengh seconds first, then for GetAudioPlay to turn false, so a clip stretched by
    /// a pause still finishes before the next one starts.
    /// </summary>
    private IEnumerator WaitServerAudioEnd()
    {
        float time = SingletonMonoBehaviour<AudioManager>.Instance.AudioLengh();
        DebugLogManager.DebugInfo("等待时间="+time);
        yield return new WaitForSeconds(time);
        yield return new WaitUntil(() => !SingletonMonoBehaviour<AudioManager>.Instance.GetAudioPlay());//暂停时等继续播放完
        PlayServerAudio();
    }

    private IEnumerator WaitLocalAudioEnd()
    {
        float time = SingletonMonoBehaviour<AudioManager>.Instance.AudioLengh();
        DebugLogManager.DebugInfo("等待时间=" + time);
        yield return new WaitForSeconds(time);
        yield return new WaitUntil(() => !SingletonMonoBehaviour<AudioManager>.Instance.GetAudioPlay());//暂停时等继续播放完
        PlayLocalAudio(filePath);
    }

    private void GetServerDataCall(string text)
    {
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(text);
        if (jObj != null)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(jObj["msg"].Value<string>());
        }
    }
}
