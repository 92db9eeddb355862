/*
 * Runs a speech practice screen whose mode lives in currentType: 0 is an open conversation loop of
 * speech recognition, reply and spoken answer, while 1 and 2 fetch a category of word or dialogue
 * items from the server for position "1" or "2" and step through them. Stepping is a chain. A
 * coroutine advances currentReadIndex once speech output is idle, and OnTTSEndEvent picks the next
 * action from the text that just finished speaking. startRecord then captures the learner, and
 * scoreCallBack either records a passing score and speaks a praise line that restarts the
 * coroutine, or asks for a retry. When the index passes the last item, getScoreJson packs score1
 * into an upload, and the upload callback fetches the next category by cat_order. reouceList,
 * currentReadIndex, currentCategoryType and currentPosition are shared by all these steps, so a
 * resource fetch must set them before any stepping coroutine runs.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;
using System.Net.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;

/// <summary>
/// Keeps all session state in fields and reaches the IOSMainScoreResult component on Canvas through
/// GetComponent at each use rather than caching it.
/// </summary>
public class IOSMainScript : MonoBehaviour
{
    public GameObject Canvas;
    public Button QuitBtn;
    public Button GenduBtn;
    public Text GenduText;

    public Button KantuBtn;
    public Text KantuText;

    public Button XianliaoBtn;
    public Text XianliaoText;

    public Text scoreText;
    public Text wordText;
    public Text questionText;
    public Text answerText;

    public GameObject resourceIcon;
    public GameObject textBgFram;

    public GameObject duihuaFram1;
    public GameObject duihuaFram2;

    private VoiceView voiceView;

    public Animation _animation;

    /// <summary>
    /// Selected mode: 0 after Start and XianLiaoVoid, 1 after GenduVoid, 2 after KantuVoid; each
    /// mode switch returns early when the mode already matches, and WaitForNoTuLing acts only in 0.
    /// </summary>
    public int currentType = 0;
    public bool isConnectSuccess = false;

    public int type = 0;
    /// <summary>
    /// Comma-joined lists rebuilt on each fetch: DuihuauJson holds question:answer pairs, the other
    /// two hold word_name values. The coroutines split them only to count items and, for the first
    /// word, to get its text; item content itself is read from reouceList.
    /// </summary>
    public string DuihuauJson = string.Empty;
    public string Gendu = string.Empty;
    public string KantuShuohua = string.Empty;
    /// <summary>
    /// -1 means no item has started; each stepping coroutine increments it first, so the first run
    /// lands on 0 and plays the intro prompt, and reaching the list length ends the category and
    /// sets it back to -1.
    /// </summary>
    public int currentReadIndex = -1;

    public int currentId = 0;
    public int currentOrder = 0;
    /// <summary>
    /// Server cat_type kept as a string; "1" selects word items (word_name, word_image) and "2"
    /// dialogue items (dialogue_question, dialogue_answer) in OnTTSEndEvent, startRecord,
    /// scoreCallBack and getScoreJson.
    /// </summary>
    public string currentCategoryType;
    /// <summary>
    /// Position string sent with every fetch; in word mode "2" selects the KantuShuohua list and
    /// its intro, anything else the Gendu list.
    /// </summary>
    public string currentPosition = string.Empty;
    /// <summary>
    /// Raw items of the current category, read by both GetResByIndex and GetDuihuaResByIndex, so
    /// its item shape must match currentCategoryType.
    /// </summary>
    public JArray reouceList;
    /// <summary>
    /// cat_order values of the categories for the current position, in server order, filled by
    /// getOrderIndex and walked by getIndexByOrder.
    /// </summary>
    public List<int> orderIndexArray;

    /// <summary>
    /// Passing scores of the current category in the order earned; getScoreJson reads entry i as
    /// the score of resource i.
    /// </summary>
    public List<int> score1 = new List<int>();
    /// <summary>
    /// Full JSON of the last fetched category; getScoreJson reads it and copies it into
    /// currentresultResource before the next fetch overwrites it.
    /// </summary>
    public string currentResource = string.Empty;
    public string currentresultResource = string.Empty;

    private bool isHaveTuLing = false;
    /// <summary>
    /// currentTTs is the summary line built by getScoreJson; currentTTs1 is the intro line built by
    /// getNextResource for the following category.
    /// </summary>
    public string currentTTs = string.Empty;
    public string currentTTs1 = string.Empty;

    /// <summary>
    /// Gate on every stepping coroutine's WaitUntil: startTTSWithStr1 sets it false, and in this
    /// class only the end of a TTS containing the intro marker text sets it true again, so stepping
    /// pauses across the summary and the next intro.
    /// </summary>
    public bool isOtherTTSEnd = true;
    /// <summary>
    /// Scale given to the selected mode's button while the other two stay at 1.
    /// </summary>
    public float btnScale = 1.2f;

    // Use this for initialization
    void Start()
    {

        // voiceView stays null until startRecord opens the voice panel, and closeScore and
        // closeNow skip their work while it is null.
        voiceView = null;
        DuihuauJson = string.Empty;
        Gendu = string.Empty;
        KantuShuohua = string.Empty;
        Canvas.GetComponent<IOSMainScoreResult>().btnCheck.SetActive(false);

        XianliaoBtn.transform.localScale = new Vector3(btnScale, btnScale, btnScale);
        KantuBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        GenduBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        InitUI();

        currentType = 0;

        Debug.Log("Application.streamingAssetsPath == " + Application.persistentDataPath);

        // The three XSOther init calls come before any TTS call; SetTL gets "1" for mode 0 and "0"
        // when modes 1 and 2 are entered.
        XSOther.InitISR();
        XSOther.InitXS();
        XSOther.InitTTS();
        XSOther.SetTL("1");



        // Start neither schedules WaitForNoTuLing nor calls StartISR, unlike XianLiaoVoid.
        _animation.Play("Say hello");
        XSOther.StartTTSWithStr("大家好，我是大眼鹿！");
    }

    /// <summary>
    /// Fires 15 s after mode 0 starts listening or after a reply has been spoken, unless
    /// OnTulingReturn or a switch to mode 1 or 2 cancels it first. It stops recognition and speaks
    /// a nudge prompt; the currentType check keeps a late call from acting in modes 1 or 2.
    /// </summary>
    private void WaitForNoTuLing()
    {
        if (currentType == 0)
        {
            XSOther.CancelISR();
            PlayTTS("你好像没有说话哦，有什么可以帮你？");
        }
    }

    #region 获取资源
    public void setConnect()
    {
        isConnectSuccess = true;
    }

    /// <summary>
    /// Returns the lesson display to its empty state: texts cleared, both bubbles, the word frame
    /// and the picture hidden, and currentReadIndex back to -1 so the next stepping coroutine
    /// starts at the intro.
    /// </summary>
    public void InitUI()
    {

        QuitBtn.gameObject.SetActive(true);
        KantuBtn.gameObject.SetActive(true);
        GenduBtn.gameObject.SetActive(true);
        GenduText.gameObject.SetActive(true);
        XianliaoText.gameObject.SetActive(true);
        KantuText.gameObject.SetActive(true);
        scoreText.text = string.Empty;
        wordText.text = string.Empty;

        questionText.text = string.Empty;
        answerText.text = string.Empty;
        duihuaFram2.SetActive(false);

        duihuaFram1.SetActive(false);
        textBgFram.SetActive(false);
        resourceIcon.SetActive(false);
        currentReadIndex = -1;
    }

    /// <summary>
    /// Tears down a running lesson: drops recorded scores, ends the voice panel at once, stops
    /// speech output and recording, and stops every coroutine on this component, including image
    /// loads and stepping waits.
    /// </summary>
    public void AllClose()
    {
        clearScore();
        closeNow();
        XSOther.CancelTTS();
        XSOther.StopRecord();
        StopAllCoroutines();
    }

    public void XianLiaoVoid()
    {
        if (currentType == 0)
        {
            return;
        }
        // The 15 s timer is scheduled before AllClose; StopAllCoroutines does not cancel Invoke
        // timers, so it survives the teardown.
        Invoke("WaitForNoTuLing", 15f);
        XSOther.SetTL("1");
        XSOther.StartISR();
        playAni("idle");
        AllClose();
        currentType = 0;

        Canvas.GetComponent<IOSMainScoreResult>().btnCheck.SetActive(false);

        XianliaoBtn.transform.localScale = new Vector3(btnScale,btnScale,btnScale);
        KantuBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        GenduBtn.transform.localScale = new Vector3(1f, 1f, 1f);

        InitUI();

        _animation.Play("Say hello");
        XSOther.StartTTSWithStr("大家好，我是大眼鹿！");
    }

    /// <summary>
    /// Enters mode 1: cancels the mode-0 silence timer and recognition, tears down any lesson,
    /// highlights its button and requests the position "1" category; the rest continues in the
    /// fetch callback.
    /// </summary>
    public void GenduVoid()
    {
        if (currentType == 1)
        {
            return;
        }

        CancelInvoke("WaitForNoTuLing");
        XSOther.SetTL("0");
        XSOther.CancelISR();
        XSOther.GetISRAudioPermission();
        XSOther.GetTTSAudioPermission();

        AllClose();
        currentType = 1;
        isConnectSuccess = false;

        Canvas.GetComponent<IOSMainScoreResult>().btnCheck.SetActive(false);

        GenduBtn.transform.localScale = new Vector3(btnScale, btnScale, btnScale);
        XianliaoBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        KantuBtn.transform.localScale = new Vector3(1f, 1f, 1f);

        InitUI();

        getResourseForIndex("1");

    }

    /// <summary>
    /// Same sequence as GenduVoid for mode 2, requesting the position "2" category.
    /// </summary>
    public void KantuVoid()
    {
        if (currentType == 2)
        {
            return;
        }

        CancelInvoke("WaitForNoTuLing");
        XSOther.SetTL("0");
        XSOther.CancelISR();
        XSOther.GetISRAudioPermission();
        XSOther.GetTTSAudioPermission();

        AllClose();
        currentType = 2;
        isConnectSuccess = false;

        Canvas.GetComponent<IOSMainScoreResult>().btnCheck.SetActive(false);

        GenduBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        XianliaoBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        KantuBtn.transform.localScale = new Vector3(btnScale, btnScale, btnScale);
        InitUI();
        getResourseForIndex("2");
    }

    #endregion 获取资源


    /// <summary>
    /// Each spoken lesson line goes through here, and its text comes back through OnTTSEndEvent,
    /// which is how the flow knows which step finished.
    /// </summary>
    public void PlayTTS(string str)
    {
        XSOther.StartTTSWithStr(str);
        _animation.Play("Storytelling");
    }

    /// <summary>
    /// Dispatches on the text that just finished speaking. Word trace for item 0: the intro ends,
    /// item 0 is shown and its word spoken; that ends and the your-turn prompt plays; its end
    /// matches nothing and falls to startRecord. Later items speak their word, whose end also falls
    /// to startRecord.
    /// </summary>
    public void OnTTSEndEvent(string result)
    {
        Debug.Log("TTS End == " + result);


        if (result == "不要着急哦，还没有学到这里呢")
        {
            _animation.Play("idle");
        }
        else if (result.Contains("分类中你学会了"))
        {
            // End of the category summary: stops the coroutine that queued it, leaving
            // isOtherTTSEnd false.
            stopCorountineTTS1();
            Debug.Log("分类中你学会了 isOtherTTSEnd: " + isOtherTTSEnd);
        }
        else if (result.Contains("让我们进行"))
        {
            // End of the next-category intro: stops the result component's queued TTS and reopens
            // the gate the stepping coroutines wait on.
            Canvas.GetComponent<IOSMainScoreResult>().stopCorountineTTS();
            isOtherTTSEnd = true;
            Debug.Log("让我们进行 isOtherTTSEnd: " + isOtherTTSEnd);
        }
        else
        {
            XSOther.GetTTSAudioPermission();

            if (currentCategoryType == "1")
            {
                if (currentPosition == "2")
                {
                    // Text of item 0; matching it tells that the model reading of item 0 has
                    // ended, and a later item with the same word would take the same path.
                    string firstWord = KantuShuohua.Split(',')[0];

                    if (result == "请根据上方图片，读出正确的单词发音，请在滴的一声后大声读出来吧！")
                    {
                        wordText.text = GetResByIndex(currentReadIndex)[0];
                        drawReouceIcon(GetResByIndex(currentReadIndex)[1]);
                        textBgFram.SetActive(true);
                        resourceIcon.SetActive(true);

                        PlayTTS(firstWord);

                    }
                    else if (result == firstWord)
                    {
                        PlayTTS("现在请你来读");
                    }
                    else if (result == "读的不错，还可以更好哦！" || result == "恭喜你，读的真好！")
                    {
                        // Either praise line means scoreCallBack accepted a score, so the lesson
                        // advances; the retry and no-sound prompts reach the final else and record
                        // again.
                        StartCoroutine("getKantuShuohua");

                    }
                    else
                    {
                        startRecord();
                    }
                }
                else
                {
                    // Same flow as the position "2" branch, using the Gendu list and its own intro
                    // text.
                    string firstWord = Gendu.Split(',')[0];

                    if (result == "现在和大眼鹿一起读单词吧，请先听标准音！")
                    {
                        Debug.Log("---------------- currentReadIndex: " + currentReadIndex);
                        wordText.text = GetResByIndex(currentReadIndex)[0];
                        drawReouceIcon(GetResByIndex(currentReadIndex)[1]);
                        textBgFram.SetActive(true);
                        resourceIcon.SetActive(true);

                        PlayTTS(firstWord);

                    }
                    else if (result == firstWord)
                    {
                        PlayTTS("现在请你来读");
                    }
                    else if (result == "读的不错，还可以更好哦！" || result == "恭喜你，读的真好！")
                    {
                        Debug.Log("1111111111111111");
                        StartCoroutine("getGenduArr");
                    }
                    else
                    {
                        startRecord();
                    }
                }
            }
            else if (currentCategoryType == "2")
            {
                // Dialogue mode recognises the end of the spoken model answer by matching it
                // against every item's dialogue_answer, then shrinks both bubbles and queues the
                // next pair; any other text, such as the read-after-me or retry prompt, starts a
                // recording.
                for (int i = 0; i < reouceList.Count; i++)
                {
                    JObject dialogue = JsonConvert.DeserializeObject<JObject>(reouceList[i].ToString());
                    if (dialogue["dialogue_answer"].Value<string>() == result)
                    {
                        OnDisableAnswerEvent();
                        OnDisableQuestionEvent();
                        StartCoroutine("getDuihuaArr");
                        return;
                    }
                }
                startRecord();
            }
        }
    }

    /// <summary>
    /// Waits 1 s after the permission call, then plays the Audio/wrongpage clip through
    /// AudioManager; AudioEndCall only logs.
    /// </summary>
    IEnumerator PlayAudio()
    {
        XSOther.GetTTSAudioPermission();
        yield return new WaitForSeconds(1f);
        Debug.Log("播放音乐");
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack("Audio/wrongpage", AudioEndCall);
    }

    void AudioEndCall()
    {
        Debug.Log("AudioEndCall");
    }

    /// <summary>
    /// Advances one word item once speech is idle and the gate is open. With three words,
    /// successive runs move the index to 0, 1 and 2; the fourth run reaches 3, equal to the split
    /// length, and ends the category by uploading scores.
    /// </summary>
    IEnumerator getGenduArr()
    {
        Debug.Log("开始 协程: " + XSOther.IsSpeeking());
        yield return new WaitUntil(() =>!XSOther.IsSpeeking() && isOtherTTSEnd);

        currentReadIndex++;

        string[] words = Gendu.Split(',');
        Debug.Log("长度：" + words.Length + " currentReadIndex:" + currentReadIndex);
        if (currentReadIndex == words.Length)
        {
            Debug.Log("111");
            currentReadIndex = -1;
            // StopAllCoroutines comes before setScoreCall, so the startTTSWithStr1 coroutine that
            // getScoreJson starts is not affected by it.
            StopAllCoroutines();

            closeScore();
            setScoreCall();
        }
        else if (currentReadIndex == 0)
        {
            Debug.Log("222");
            // Index 0 only speaks the intro; OnTTSEndEvent shows item 0 when that intro ends.
            PlayTTS("现在和大眼鹿一起读单词吧，请先听标准音！");
        }
        else
        {
            Debug.Log("333");
            // Items after the first are shown and spoken at once; GetResByIndex returns word_name
            // at [0] and word_image at [1].
            wordText.text = GetResByIndex(currentReadIndex)[0];
            drawReouceIcon(GetResByIndex(currentReadIndex)[1]);


            PlayTTS(GetResByIndex(currentReadIndex)[0]);
        }




    }

    /// <summary>
    /// Dialogue counterpart: the item count comes from splitting DuihuauJson on commas, and each
    /// step shows the question bubble and speaks the read-after-me prompt with the question
    /// appended.
    /// </summary>
    IEnumerator getDuihuaArr()
    {
        yield return new WaitUntil(() => !XSOther.IsSpeeking() && isOtherTTSEnd);

        currentReadIndex++;

        string[] dialogues = DuihuauJson.Split(',');
        if (currentReadIndex == dialogues.Length)
        {
            Debug.Log("长度：" + dialogues.Length + ":" + currentReadIndex);
            currentReadIndex = -1;
            StopAllCoroutines();
            // Both bubbles are shrunk before the upload so the finished category leaves none on
            // screen.
            OnDisableAnswerEvent();
            OnDisableQuestionEvent();

            closeScore();

            setScoreCall();

        }
        else
        {
            // The 0.3 s pause equals the hide tween length in OnDisableQuestionEvent, so the
            // question bubble has finished shrinking and deactivating before OnQuestionEvent
            // reuses it.
            yield return new WaitForSeconds(0.3f);
            OnQuestionEvent(GetDuihuaResByIndex(currentReadIndex)[0]);
            PlayTTS("请跟我读，" + GetDuihuaResByIndex(currentReadIndex)[0]);
        }
    }


    /// <summary>
    /// Same stepping as getGenduArr over the KantuShuohua list; only the intro text differs, and
    /// its end is handled by the position "2" branch of OnTTSEndEvent.
    /// </summary>
    IEnumerator getKantuShuohua()
    {
        yield return new WaitUntil(() => !XSOther.IsSpeeking() && isOtherTTSEnd);

        currentReadIndex++;

        string[] words = KantuShuohua.Split(',');
        Debug.Log("长度：" + words.Length + " currentReadIndex:" + currentReadIndex);
        if (currentReadIndex == words.Length)
        {
            Debug.Log("111");
            currentReadIndex = -1;
            StopAllCoroutines();

            closeScore();
            setScoreCall();
        }
        else if (currentReadIndex == 0)
        {
            Debug.Log("222");
            PlayTTS("请根据上方图片，读出正确的单词发音，请在滴的一声后大声读出来吧！");
        }
        else
        {
            wordText.text = GetResByIndex(currentReadIndex)[0];
            drawReouceIcon(GetResByIndex(currentReadIndex)[1]);
            PlayTTS(GetResByIndex(currentReadIndex)[0]);
        }




    }

    /// <summary>
    /// Pops the question bubble in from zero scale over 0.3 s; zeroing the scale before activation
    /// keeps it from showing a frame at full size.
    /// </summary>
    public void OnQuestionEvent(string str)
    {
        questionText.text = str;
        duihuaFram1.transform.localScale = new Vector3(0f,0f,0f);
        duihuaFram1.SetActive(true);
        duihuaFram1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).OnComplete(() =>
        {
            Debug.Log(string.Format("OnQuestionEvent OnComplete: {0}",duihuaFram1.activeSelf));

        });

    }

    /// <summary>
    /// Same pop-in as OnQuestionEvent for the answer bubble.
    /// </summary>
    public void OnAnswerEvent(string str)
    {
        answerText.text = str;
        duihuaFram2.transform.localScale = new Vector3(0f, 0f, 0f);
        duihuaFram2.SetActive(true);
        duihuaFram2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).OnComplete(() =>
        {
        });

    }

    /// <summary>
    /// Shrinks the question bubble over 0.3 s and clears its text and deactivates it only when the
    /// tween completes, so the text stays visible while it shrinks.
    /// </summary>
    public void OnDisableQuestionEvent()
    {

        duihuaFram1.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(() =>
        {
            questionText.text = string.Empty;
            duihuaFram1.SetActive(false);

            Debug.Log(string.Format("OnDisableQuestionEvent OnComplete: {0}",duihuaFram1.activeSelf));


        });

    }

    public void OnDisableAnswerEvent()
    {

        duihuaFram2.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(() =>
        {
            answerText.text = string.Empty;
            duihuaFram2.SetActive(false);


        });

    }

    /// <summary>
    /// Shows the recognised text in the question bubble, the same bubble that lesson questions use.
    /// </summary>
    public void OnIsrReturn(string isrStr)
    {

        OnQuestionEvent(isrStr);
    }

    /// <summary>
    /// Handles a mode-0 reply. "#Error" goes straight back to listening without speaking; a null or
    /// empty reply speaks a fallback line; any other text fills the answer bubble and is spoken.
    /// Only the non-error paths cancel the 15 s silence timer.
    /// </summary>
    public void OnTulingReturn(string info)
    {
        XSOther.GetISRAudioPermission();

        if (info == "#Error")
        {
            _animation.Play("idle");
            XSOther.StartISR();
        }
        else
        {

            CancelInvoke("WaitForNoTuLing");
            Debug.Log("tuling: " + info);
            if (info == null || info.Equals(string.Empty))
            {
                OnAnswerEvent("没有听清楚哦，请再说一遍");
                PlayTTS("没有听清楚哦，请再说一遍");
            }
            else
            {
                OnAnswerEvent(info);
                PlayTTS(info);
            }
        }
    }

    /// <summary>
    /// After a mode-0 reply has been spoken: hides both bubbles, re-arms the 15 s silence timer and
    /// resumes recognition, closing the listen-reply loop.
    /// </summary>
    public void OnTulingTTSEndEvent(string result)
    {
        XSOther.GetISRAudioPermission();

        Debug.Log("TTTS result: " + result);

        OnDisableAnswerEvent();
        OnDisableQuestionEvent();

        Invoke("WaitForNoTuLing", 15f);

        _animation.Play("idle");
        XSOther.StartISR();
    }

    /// <summary>
    /// Returns word_name and word_image of reouceList item index, or an empty list when index is
    /// negative or past the end. Callers index [0] and [1] directly, so an empty list throws
    /// ArgumentOutOfRangeException there; index -1 before a lesson starts is one such case.
    /// </summary>
    public List<string> GetResByIndex(int index)
    {
        List<string> result = new List<string>();


        if (index < 0)
        {
            Debug.Log("Index < 0 : index = " + index);
            return result;
        }

        if (index >= reouceList.Count)
        {
            Debug.Log("Index >= reouceList.Count : index = " + index);
            return result;
        }

        if (reouceList.Count == 0)
        {
            Debug.Log("reouceList.Count == 0 : index = " + index);
            return result;
        }

        JObject jsonData = JsonConvert.DeserializeObject<JObject>(reouceList[index].ToString());

        string name = jsonData["word_name"].Value<string>();
        string url = jsonData["word_image"].Value<string>();

        result.Add(name);
        result.Add(url);
        return result;
    }

    /// <summary>
    /// Same bounds handling as GetResByIndex, returning dialogue_question and dialogue_answer for
    /// dialogue items.
    /// </summary>
    public List<string> GetDuihuaResByIndex(int index)
    {
        List<string> result = new List<string>();

        if (index < 0)
        {
            Debug.Log("DH Index < 0 : index = " + index);
            return result;
        }

        if (index >= reouceList.Count)
        {
            Debug.Log("DH Index >= reouceList.Count : index = " + index);
            return result;
        }

        if (reouceList.Count == 0)
        {
            Debug.Log("DH reouceList.Count == 0 : index = " + index);
            return result;
        }

        JObject jsonData = JsonConvert.DeserializeObject<JObject>(reouceList[index].ToString());

        string question = jsonData["dialogue_question"].Value<string>();
        string answer = jsonData["dialogue_answer"].Value<string>();

        result.Add(question);
        result.Add(answer);
        return result;
    }

    #region 录音打分
    /// <summary>
    /// Ends any panel left from the previous attempt, opens the voice panel and starts recording
    /// against the expected text of the current item: word_name in word mode, dialogue_question in
    /// dialogue mode. currentReadIndex must point at a valid item.
    /// </summary>
    public void startRecord()
    {
        XSOther.GetTTSAudioPermission();
        closeScore();
        Singleton<PanelManager>.Instance.OpenPanel((int)WindowID.VOICE_VIEW, false, false, false);
        voiceView = ResManager.GetInstance().GetCompentForID<VoiceView>((int)WindowID.VOICE_VIEW);
        voiceView.StartRecord();
        _animation.Play("Listen");

        // Both position branches make the same three calls.
        if (currentCategoryType == "1")
        {
            if (currentPosition == "2")
            {
                wordText.text = GetResByIndex(currentReadIndex)[0];
                drawReouceIcon(GetResByIndex(currentReadIndex)[1]);
                XSOther.StartRecord(GetResByIndex(currentReadIndex)[0]);
            }
            else
            {
                wordText.text = GetResByIndex(currentReadIndex)[0];
                drawReouceIcon(GetResByIndex(currentReadIndex)[1]);
                XSOther.StartRecord(GetResByIndex(currentReadIndex)[0]);
            }
        }
        else if (currentCategoryType == "2")
        {
            questionText.text = GetDuihuaResByIndex(currentReadIndex)[0];
            XSOther.StartRecord(GetDuihuaResByIndex(currentReadIndex)[0]);
        }

    }

    /// <summary>
    /// "-1" means no audio was received; the no-sound prompt is spoken, and its end falls to
    /// startRecord for another attempt. Any other value is parsed as a float in the current
    /// culture, so non-numeric text throws FormatException, and the panel reports back through
    /// scoreCallBack.
    /// </summary>
    public void showScore(string score)
    {
        if (score == "-1")
        {
            PlayTTS("未收到声音，请再来一次！");
        }
        else
        {
            float scoreFloat = Convert.ToSingle(score);

            voiceView.ShowScore(scoreFloat, scoreCallBack);
        }
    }
    /// <summary>
    /// Word mode records 60 to 89 and 90 to 100, each answered with a praise line that advances the
    /// lesson; anything else, above 100 included, only gets the retry prompt. Example: 75 records
    /// and plays the first praise line, 95 the second, 59 records nothing. Dialogue mode accepts 60
    /// or more, then shows and speaks the model answer.
    /// </summary>
    void scoreCallBack(int score)
    {
        closeScore();

        Debug.Log("scoreCallBack");
        if (currentCategoryType == "1")
        {
            if (score >= 60 && score <= 89)
            {
                getScore(score.ToString());
                PlayTTS("读的不错，还可以更好哦！");
            }
            else if (score >= 90 && score <= 100)
            {
                getScore(score.ToString());
                PlayTTS("恭喜你，读的真好！");
            }
            else
            {
                PlayTTS("不够标准，请您再读一次！");
            }
        }
        else if (currentCategoryType == "2")
        {
            if (score >= 60)
            {
                getScore(score.ToString());
                OnAnswerEvent(GetDuihuaResByIndex(currentReadIndex)[1]);
                PlayTTS(GetDuihuaResByIndex(currentReadIndex)[1]);
            }
            else
            {
                // A failed dialogue attempt hides the answer bubble at once, without the tween.
                duihuaFram2.SetActive(false);
                PlayTTS("不够标准，请您再读一次！");
            }
        }



    }

    /// <summary>
    /// Callers pass int.ToString(), so the parse gets a plain integer back.
    /// </summary>
    public void getScore(string score)
    {
        int scoreValue = int.Parse(score);

        score1.Add(scoreValue);
    }

    public void clearScore()
    {
        score1.Clear();
    }

    /// <summary>
    /// Unlike closeScore and closeNow this has no null check, so startRecord must have run before
    /// it.
    /// </summary>
    public void stopRecord()
    {
        voiceView.StopRecord();
    }

    public void closeScore()
    {
        if (voiceView == null)
        {
            return;
        }

        voiceView.End();
    }

    public void closeNow()
    {
        if (voiceView == null)
        {
            return;
        }

        voiceView.EndNow();
    }

    /// <summary>
    /// Builds the upload body from currentResource and score1: one entry per resource up to
    /// info.resource_num, with its resource_id, the score at the same position in score1, and the
    /// word or dialogue answer as content. Example: resource_num 3 and score1 [75, 92, 60] give
    /// three entries with those scores in resource order. It also queues the spoken summary.
    /// </summary>
    public string getScoreJson()
    {
        Debug.Log("获取打分Json");

        JObject resource = JsonConvert.DeserializeObject<JObject>(currentResource);

        int resourceNum = resource["info"]["resource_num"].Value<int>();
        JArray jsonArray = resource["info"]["resources"].Value<JArray>();
        List<JsonScore> infoList = new List<JsonScore>();
        // score1[i] throws ArgumentOutOfRangeException when fewer scores were recorded than
        // resource_num.
        for (int i = 0; i < resourceNum; i++)
        {
            JsonScore jsonScore = new JsonScore();
            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());

            jsonScore.resource_id = jsonData["resource_id"].Value<int>();
            jsonScore.score = score1[i];
            // The literal content survives only when currentCategoryType is neither "1" nor "2";
            // the type value "word" below follows the same rule.
            jsonScore.content = "uuu";
            if (currentCategoryType == "1")
            {
                jsonScore.content = jsonData["word_name"].Value<string>();
            }
            else if (currentCategoryType == "2")
            {
                jsonScore.content = jsonData["dialogue_answer"].Value<string>();
            }
            infoList.Add(jsonScore);
        }

        ScoreResult scoreResult = new ScoreResult();


        scoreResult.position = currentPosition;
        scoreResult.category_id = resource["info"]["category_id"].Value<int>();
        scoreResult.type = "word";
        if (currentCategoryType == "2")
        {
            scoreResult.type = "2";
        }
        else if (currentCategoryType == "1")
        {
            scoreResult.type = "1";
        }
        scoreResult.info = infoList;

        string jsonString = JsonConvert.SerializeObject(scoreResult);

        // The summary states resource_num as the number learned, with a word wording for type "1"
        // and a dialogue wording for type "2".
        currentTTs = "在" + resource["info"]["category_name"].Value<string>() + "分类中你学会了" + resourceNum + "个单词！";
        if (currentCategoryType == "2")
        {
            currentTTs = "在" + resource["info"]["category_name"].Value<string>() + "分类中你学会了" + resourceNum + "组对话哦！";
        }

        // Kept apart from currentResource, which the next-category fetch replaces.
        currentresultResource = currentResource;

        // Started by name because stopCorountineTTS1 stops it with StopCoroutine(string), which
        // only matches coroutines started by name.
        StartCoroutine("startTTSWithStr1", currentTTs);

        Debug.Log("打分的json数据" + jsonString);

        return jsonString;
    }



    /// <summary>
    /// Closes the stepping gate at once, then waits for any current speech to finish before
    /// speaking str, so the summary does not cut into a line already playing.
    /// </summary>
    IEnumerator startTTSWithStr1(string str)
    {
        isOtherTTSEnd = false;
        Debug.Log("IOSMainScript startTTSWithStr:");
        yield return new WaitUntil(()=>!XSOther.IsSpeeking());
        PlayTTS(str);
    }

    void stopCorountineTTS1()
    {
        Debug.Log("stopCorountineTTS1");

        StopCoroutine("startTTSWithStr1");
    }


    /// <summary>
    /// Hides the image until the new sprite is ready, then loads from the cache file for this URL's
    /// file name if it exists, otherwise from the URL itself.
    /// </summary>
    public void drawReouceIcon(string url)
    {
        string iconPath = GetLocalImagePath(url);
        Image iconImage = resourceIcon.GetComponent<Image>();
        iconImage.enabled = false;

        if (File.Exists(iconPath))
        {
            StartCoroutine(DownloadImage("file:///" + iconPath, iconImage, true));
        }
        else
        {
            StartCoroutine(DownloadImage(url, iconImage, false));
        }




    }

    /// <summary>
    /// Fetches with WWW; for a remote load with no error it saves the texture as PNG under the
    /// URL's file name in persistentDataPath, and a local load is never rewritten. The sprite is
    /// built and shown whether or not the request reported an error.
    /// </summary>
    IEnumerator DownloadImage(string url, Image image, bool local)
    {

        //使用WWW类发送网络请求
        WWW www = new WWW(url);


        //等待请求完成
        yield return www;


        //获取纹理数据
        Texture2D tex2d = www.texture;
        if (!local && string.IsNullOrEmpty(www.error))
        {
            string iconPath = GetLocalImagePath(url);
            byte[] bytes = tex2d.EncodeToPNG();
            File.WriteAllBytes(iconPath, bytes);
        }




        //创建精灵并赋值
        Sprite sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
        image.enabled = true;
        resourceIcon.SetActive(true);
    }

    /// <summary>
    /// Keys the cache by file name alone: a URL ending in /img/cat.png maps to cat.png in
    /// persistentDataPath, so two URLs with the same file name share one cache file.
    /// </summary>
    private string GetLocalImagePath(string url)
    {
        return Path.Combine(Application.persistentDataPath, Path.GetFileName(url));
    }


    #endregion 录音打分


    #region 插入




    /// <summary>
    /// 播放一个动作
    /// </summary>
    /// <param name="name">动作的名称</param>
    public void playAni(string name)
    {
        _animation.CrossFade(name, 0.5f);
    }

    /// <summary>
    /// 播放待机动作（用于动作之间的衔接）
    /// </summary>
    public void playIdle()
    {
        _animation.CrossFade("idle", 0.5f);
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="name">需要播放的动作</param>
    public void playAnimation(string name)
    {
        _animation.CrossFade(name, 0.5f);
        StartCoroutine(WaitForAnimationPlayOver(name));
    }

    /// <summary>
    /// 等动作播放完自动回到待机状态
    /// </summary>
    /// <param name="animationName"></param>
    /// <returns></returns>
    IEnumerator WaitForAnimationPlayOver(string animationName)
    {
        // Waits the clip's length at normal speed, then blends to idle over 0.5 s; an unknown clip
        // name makes the indexer return null and this line throws.
        yield return new WaitForSeconds(_animation[animationName].length);
        _animation.CrossFade("idle", 0.5f);
    }

    #endregion 插入

    #region 外部调用
    //上传成绩
    public void setScoreCall()
    {
        // getScoreJson runs as the argument, so uploading also queues the summary TTS; the server
        // answer goes to SetScoreCodeCallBack.
        SingletonMonoBehaviour<NetManager>.Instance.setScore(getScoreJson(), SetScoreCodeCallBack);
    }

    /// <summary>
    /// A response that MethodManager parses into a JObject moves on to the category after
    /// currentOrder; a null parse leaves the current screen as it is.
    /// </summary>
    private void SetScoreCodeCallBack(string str)
    {
        Debug.Log("str ====== " + str);
        JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (obj != null)
        {
            getNextResource(getIndexByOrder(currentOrder));
        }

    }

    /// <summary>
    /// Returns the cat_order that follows order in orderIndexArray, wrapping to the first. Example
    /// with [3, 5, 8]: 5 gives 8, 8 wraps to 3, and 4, not present, also gives 3. An empty list
    /// throws ArgumentOutOfRangeException at the final orderIndexArray[0].
    /// </summary>
    public int getIndexByOrder(int order)
    {
        for (var i = 0; i < orderIndexArray.Count; i++)
        {
            if (orderIndexArray[i] == order)
            {
                if (i == orderIndexArray.Count - 1)
                {
                    return orderIndexArray[0];
                }
                else
                {
                    return orderIndexArray[i + 1];
                }
            }
        }
        return orderIndexArray[0];
    }

    /// <summary>
    /// Requests the current category for a position; on a parsable reply it resets the lesson,
    /// stores the category fields and the comma list for its type, draws the icon on the check
    /// button and starts the matching stepping coroutine. Position "2" handles only cat_type 1, so
    /// another type there stores currentCategoryType but starts no coroutine.
    /// </summary>
    public void getResourseForIndex(string str)
    {
        // Stopped before posting so no stepping coroutine of the previous lesson runs while the
        // reply is pending.
        StopAllCoroutines();
        SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.BASE_URL + "api/V3/ai/getResourseForIndex2", new NameValueCollection()
        {
            {"position",str}
        }, (WWWResponse response) =>
        {
            string jsonStr = response.getData<string>();
            Debug.Log("jsonStr ==================== " + jsonStr);
            JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (obj != null)
            {
                // Reset again inside the callback, so the new lesson starts from index -1 with no
                // scores and no running coroutines.
                AllClose();
                InitUI();
                currentResource = jsonStr;

                JObject reply = JsonConvert.DeserializeObject<JObject>(jsonStr);


                string iconUrl = reply["info"]["category_image"].Value<string>();






                Debug.Log("当前阅读进度" + reply["info"]["category_id"].Value<int>());

                currentOrder = reply["info"]["cat_order"].Value<int>();
                currentId = reply["info"]["category_id"].Value<int>();
                Debug.Log("currenrId ==== " + currentId);
                // Stored raw, then set to "1" or "2" in the position "1" branches and in the
                // position "2" word branch.
                currentCategoryType = reply["info"]["cat_type"].Value<string>();
                currentPosition = str;
                if (str == "1")
                {
                    if (reply["info"]["cat_type"].Value<int>() == 1)
                    {
                        currentCategoryType = "1";
                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        reouceList = jsonArray;
                        Debug.Log("单词跟读 listStr == " + jsonArray.Count);
                        Gendu = string.Empty;
                        // Builds the list with no trailing comma: words a, b, c give "a,b,c",
                        // whose split length 3 is the count the coroutine checks.
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                Gendu += jsonData["word_name"].Value<string>();
                            }
                            else
                            {
                                Gendu += jsonData["word_name"].Value<string>() + ",";
                            }
                        }

                        Debug.Log("Gendu == " + Gendu);
                        type = 1;
                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().btnCheck);
                        StartCoroutine("getGenduArr");
                    }
                    else
                    {
                        // At position "1" any cat_type other than 1 is handled as dialogue.
                        currentCategoryType = "2";
                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        reouceList = jsonArray;
                        Debug.Log("句子 listStr == " + jsonArray.Count);
                        DuihuauJson = string.Empty;
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                DuihuauJson += jsonData["dialogue_question"].Value<string>() + ":" + jsonData["dialogue_answer"].Value<string>();
                            }
                            else
                            {
                                DuihuauJson += jsonData["dialogue_question"].Value<string>() + ":" + jsonData["dialogue_answer"].Value<string>() + ",";
                            }
                        }
                        type = 1;
                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().btnCheck);
                        StartCoroutine("getDuihuaArr");
                    }
                }
                else if (str == "2")
                {
                    if (reply["info"]["cat_type"].Value<int>() == 1)
                    {
                        currentCategoryType = "1";
                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        reouceList = jsonArray;
                        Debug.Log("看图说话 listStr == " + jsonArray.Count);
                        KantuShuohua = string.Empty;
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                KantuShuohua += jsonData["word_name"].Value<string>();
                            }
                            else
                            {
                                KantuShuohua += jsonData["word_name"].Value<string>() + ",";
                            }
                        }

                        Debug.Log("KantuShuohua == " + KantuShuohua);
                        type = 2;
                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().btnCheck);
                        StartCoroutine("getKantuShuohua");
                    }
                }
            }
            // Issued from the callback for every reply, parsable or not, so orderIndexArray is
            // refreshed for this position.
            getOrderIndex(str);
        }, true);
    }

    /// <summary>
    /// Replaces orderIndexArray with the cat_order of every category in info; a reply that does not
    /// parse leaves the old list in place.
    /// </summary>
    public void getOrderIndex(string type)
    {
        SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.BASE_URL + "api/V3/ai/getCategoryList2", new NameValueCollection()
        {
            {"position",type}
        },
        (WWWResponse response) =>
        {
            string jsonStr = response.getData<string>();
            Debug.Log("jsonStr == " + jsonStr);
            JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (obj != null)
            {
                JObject reply = JsonConvert.DeserializeObject<JObject>(jsonStr);
                JArray jsonArray = reply["info"].Value<JArray>();
                orderIndexArray.Clear();   // this mode's order only
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                    orderIndexArray.Add(jsonData["cat_order"].Value<int>());
                }
            }
        }, true);
    }

    /// <summary>
    /// Loads the category with cat_order id at currentPosition, resets fully through AllClose and
    /// calls gotoBack2 on the result component before stepping starts. cat_type is compared as the
    /// string "1", and any other value is handled as dialogue.
    /// </summary>
    public void getUnlockedResource(int id)
    {
        StopAllCoroutines();
        SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.BASE_URL + "api/V3/ai/getNextResource2", new NameValueCollection()
        {
            {"position",currentPosition},
            {"cat_order",""+id+""}
        },
        (WWWResponse response) =>
        {
            string jsonStr = response.getData<string>();
            Debug.Log("jsonStr == " + jsonStr);
            JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (obj != null)
            {
                AllClose();
                InitUI();
                currentResource = jsonStr;

                JObject reply = JsonConvert.DeserializeObject<JObject>(jsonStr);
                string iconUrl = reply["info"]["category_image"].Value<string>();

                currentId = reply["info"]["category_id"].Value<int>();
                currentOrder = reply["info"]["cat_order"].Value<int>();
                Debug.Log("currentId ==== " + currentId);
                currentCategoryType = reply["info"]["cat_type"].Value<string>();

                if (currentCategoryType == "1")
                {
                    if (currentPosition == "2")
                    {

                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        reouceList = jsonArray;
                        Debug.Log("看图说话 listStr == " + jsonArray.Count);
                        KantuShuohua = string.Empty;
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                KantuShuohua += jsonData["word_name"].Value<string>();
                            }
                            else
                            {
                                KantuShuohua += jsonData["word_name"].Value<string>() + ",";
                            }
                        }

                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().btnCheck);
                        Canvas.GetComponent<IOSMainScoreResult>().gotoBack2();
                        StartCoroutine("getKantuShuohua");
                    }
                    else
                    {
                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        reouceList = jsonArray;
                        Debug.Log("单词跟读 listStr == " + jsonArray.Count);
                        Gendu = string.Empty;
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                Gendu += jsonData["word_name"].Value<string>();
                            }
                            else
                            {
                                Gendu += jsonData["word_name"].Value<string>() + ",";
                            }
                        }

                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().btnCheck);
                        Canvas.GetComponent<IOSMainScoreResult>().gotoBack2();
                        StartCoroutine("getGenduArr");
                    }
                }
                else
                {
                    JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                    reouceList = jsonArray;
                    Debug.Log("句子 listStr == " + jsonArray.Count);
                    DuihuauJson = string.Empty;
                    for (int i = 0; i < jsonArray.Count; i++)
                    {
                        JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                        if (i == jsonArray.Count - 1)
                        {
                            DuihuauJson += jsonData["dialogue_question"].Value<string>() + ":" + jsonData["dialogue_answer"].Value<string>();
                        }
                        else
                        {
                            DuihuauJson += jsonData["dialogue_question"].Value<string>() + ":" + jsonData["dialogue_answer"].Value<string>() + ",";
                        }
                    }
                    Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().btnCheck);
                    Canvas.GetComponent<IOSMainScoreResult>().gotoBack2();
                    StartCoroutine("getDuihuaArr");
                }

            }
        }, true);
    }

    /// <summary>
    /// Loads the category with the given cat_order after an upload. It clears scores, ends the
    /// voice panel and stops recording, but does not cancel TTS, so a summary already speaking
    /// continues. It builds currentTTs1, draws the icon into two result images and starts the
    /// pop-up before queuing the stepping coroutine behind the isOtherTTSEnd gate.
    /// </summary>
    public void getNextResource(int order)
    {
        // Also stops startTTSWithStr1 if it is still waiting for speech to end; isOtherTTSEnd
        // keeps whatever value it had.
        StopAllCoroutines();
        SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.BASE_URL + "api/V3/ai/getNextResource2", new NameValueCollection()
        {
            {"position",currentPosition},
            {"cat_order",""+order+""}
        },
        (WWWResponse response) =>
        {
            string jsonStr = response.getData<string>();
            Debug.Log("jsonStr === " + jsonStr);
            JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (obj != null)
            {
                clearScore();
                closeNow();
                XSOther.StopRecord();
                InitUI();
                currentResource = jsonStr;
                JObject reply = JsonConvert.DeserializeObject<JObject>(jsonStr);
                string iconUrl = reply["info"]["category_image"].Value<string>();

                currentId = reply["info"]["category_id"].Value<int>();
                Debug.Log("currentId ==== " + currentId);
                currentOrder = reply["info"]["cat_order"].Value<int>();
                currentCategoryType = reply["info"]["cat_type"].Value<string>();
                if (currentCategoryType == "1")
                {
                    if (currentPosition == "2")
                    {

                        currentTTs1 = "让我们进行" + reply["info"]["category_name"].Value<string>() + "分类单词的阅读吧";

                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        Debug.Log("看图说话 listStr == " + jsonArray.Count);
                        reouceList = jsonArray;
                        KantuShuohua = string.Empty;
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                KantuShuohua += jsonData["word_name"].Value<string>();
                            }
                            else
                            {
                                KantuShuohua += jsonData["word_name"].Value<string>() + ",";
                            }
                        }

                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().Icon_fenlei);
                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().lockedItemImage);
                        // Hands the full category JSON and its type to the result component's
                        // pop-up.
                        Canvas.GetComponent<IOSMainScoreResult>().doPopUpAni(currentResource, currentCategoryType);
                        StartCoroutine("getKantuShuohua");
                    }
                    else
                    {
                        currentTTs1 = "让我们进行" + reply["info"]["category_name"].Value<string>() + "分类单词的阅读吧";

                        JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                        reouceList = jsonArray;
                        Debug.Log("单词跟读 listStr == " + jsonArray.Count);
                        Gendu = string.Empty;
                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                            if (i == jsonArray.Count - 1)
                            {
                                Gendu += jsonData["word_name"].Value<string>();
                            }
                            else
                            {
                                Gendu += jsonData["word_name"].Value<string>() + ",";
                            }
                        }

                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().Icon_fenlei);
                        Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().lockedItemImage);
                        Canvas.GetComponent<IOSMainScoreResult>().doPopUpAni(currentResource, currentCategoryType);
                        StartCoroutine("getGenduArr");
                    }
                }
                else
                {
                    JArray jsonArray = reply["info"]["resources"].Value<JArray>();
                    reouceList = jsonArray;
                    Debug.Log("句子 listStr == " + jsonArray.Count);
                    DuihuauJson = string.Empty;
                    currentTTs1 = "让我们进行" + reply["info"]["category_name"].Value<string>() + "分类的对话练习吧";
                    for (int i = 0; i < jsonArray.Count; i++)
                    {
                        JObject jsonData = JsonConvert.DeserializeObject<JObject>(jsonArray[i].ToString());
                        if (i == jsonArray.Count - 1)
                        {
                            DuihuauJson += jsonData["dialogue_question"].Value<string>() + ":" + jsonData["dialogue_answer"].Value<string>();
                        }
                        else
                        {
                            DuihuauJson += jsonData["dialogue_question"].Value<string>() + ":" + jsonData["dialogue_answer"].Value<string>() + ",";
                        }
                    }
                    Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().Icon_fenlei);
                    Canvas.GetComponent<IOSMainScoreResult>().drawIcon(iconUrl, Canvas.GetComponent<IOSMainScoreResult>().lockedItemImage);
                    Canvas.GetComponent<IOSMainScoreResult>().doPopUpAni(currentResource, currentCategoryType);
                    StartCoroutine("getDuihuaArr");
                }
            }
        }, true);
    }
    #endregion 外部调用
}
