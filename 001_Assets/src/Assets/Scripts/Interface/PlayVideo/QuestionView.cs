/*
 * Shows a question's title and a voice-answer countdown for a BookReader.Question node. SetInfo
 * resets the view and stores the node. StartVoice starts the countdown, which Update drains over
 * GlobalVars.VOICE_TIMEOUT seconds, and running out scores a wrong answer. VoiceOnCallBack plays
 * the right-answer audio when the question's answer contains the heard text, and otherwise scores
 * a wrong answer. On a wrong result the question plays its wrong audio when readCount is 0, and
 * otherwise sets IsRun false.
 */
using UnityEngine;
using UnityEngine.UI;
using BookReader;


public class QuestionView : MonoBehaviour
{
    Text Title; 
    Button Play;
    GameObject VoiceBG;
    Button PlayVoice;
    GameObject StopVoice;
    Image VoiceProcess;
    

    /// <summary>
    /// Gates the countdown in Update. Only StartVoice sets it, and EndVoice and Init clear it.
    /// </summary>
    bool IsRecord;
    /// <summary>
    /// Every use casts this with "as" to BookReader.Question, so a node of any other type gives
    /// null and throws on access.
    /// </summary>
    Node QuestionNode;
    void Awake()
    {
        Title = transform.FindChild("Title").GetComponent<Text>(); 
        Play = transform.FindChild("Play").GetComponent<Button>();
        VoiceBG = transform.FindChild("VoiceBG").gameObject;
        VoiceProcess = VoiceBG.transform.FindChild("VoiceProgress").GetComponent<Image>();
        PlayVoice = VoiceProcess.transform.FindChild("PlayVoice").GetComponent<Button>();
        StopVoice = VoiceBG.transform.FindChild("VoiceIcon").gameObject;

        Play.onClick.AddListener(OnClickPlayTitle);
        PlayVoice.onClick.AddListener(OnClickPlayVoice);
    }

    /// <summary>
    /// Hides the progress ring and the Play button. SetInfo shows Play again afterwards.
    /// </summary>
    void Init()
    {
        IsRecord = false;
        VoiceProcess.gameObject.SetActive(false); 
        StopVoice.SetActive(true);
        
        Play.gameObject.SetActive(false);
        
    }


    public void SetInfo(Node node,string title)
    {
        Init();
       
        QuestionNode = node;
        Title.text = title;
        Play.gameObject.SetActive(true);
    }
    /// <summary>
    /// 开始监听语音
    /// </summary>
    public void StartVoice()
    {
        // A fill of 1 means the full timeout remains.
        VoiceProcess.fillAmount = 1;
        IsRecord = true;
        VoiceProcess.gameObject.SetActive(true);
        StopVoice.SetActive(false);
    }
    void EndVoice()
    {
        VoiceProcess.fillAmount = 1;
        IsRecord = false;
        VoiceProcess.gameObject.SetActive(false);
        StopVoice.SetActive(true);
    }

    void OnDisable()
    {
        Init();
    }
    void Update()
    {
        if (IsRecord)
        {
            // For example, with a 5-second timeout at 60 frames per second, each frame removes
            // about 1/300. Image.fillAmount is clamped at 0, which is why the equality check below
            // is eventually reached.
            VoiceProcess.fillAmount -= Time.deltaTime / GlobalVars.VOICE_TIMEOUT;
            if (VoiceProcess.fillAmount == 0)
            {
                EndVoice();
                (QuestionNode as BookReader.Question).OnPlayScore(false);
                if ((QuestionNode as BookReader.Question).readCount == 0)
                {
                    (QuestionNode as BookReader.Question).PlayWrongAudio();
                }
                else
                {
                    (QuestionNode as BookReader.Question).IsRun = false;
                }
                
            }
        }

        // The B, N and M keys feed fixed words into the answer path as if they had been
        // recognised.
        if (Input.GetKeyDown(KeyCode.B))
        {
            VoiceOnCallBack("cat");
        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            VoiceOnCallBack("dog");
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            VoiceOnCallBack("son");
        }
    }

    void OnClickPlayTitle()
    {
        (QuestionNode as BookReader.Question).PlayAudio();
        // Replaying the title ends any running countdown, so it cannot time out meanwhile.
        EndVoice();
        
    }

    void OnClickPlayVoice()
    {
        EndVoice();
    }

    public void VoiceOnCallBack(string info)
    {
        Debug.Log("监听答案：" + info);
        // The countdown stops before judging, so a timeout cannot score the same attempt a second
        // time.
        EndVoice();
        if ((QuestionNode as BookReader.Question).answer.Contains(info))
        {
            (QuestionNode as BookReader.Question).PlayRightAudio();
        }
        else
        {
            (QuestionNode as BookReader.Question).OnPlayScore(false);
            if ((QuestionNode as BookReader.Question).readCount == 0)
            {
                (QuestionNode as BookReader.Question).PlayWrongAudio();
            }
            else
            {
                (QuestionNode as BookReader.Question).IsRun = false;
            }


        }
    }
}
