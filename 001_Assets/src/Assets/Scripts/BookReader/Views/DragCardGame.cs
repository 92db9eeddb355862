/*
 * Runs a card-dragging game as a node: it plays a title clip, then reacts to drag results by
 * chaining audio clips and counting down the correct drags still needed. Audio state lives in
 * curPlayAudio, audioDuration and audioPlayStartTime, which the PlayAudio callbacks set once a
 * clip is loaded. OnUpdate acts when the elapsed time passes the clip's length. DragResult plays
 * the card's own clip, which is followed by a success or fault clip. When count reaches 0 the
 * onPass event is activated. Once that event reports success, the card objects are destroyed, the
 * node succeeds and STEP_COMPLETE is dispatched.
 */
using BookReader;
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DragCardGame : Node,IPlay
{
    public string click;
    public string success;
    public string fault;
    public string onPass;
    /// <summary>
    /// Number of successful drags still needed; it is decremented each time a success clip starts.
    /// </summary>
    public int count;

    private string titleAudio = "title.mp3";
    private BookReader.Event eventNode;

    private float audioPlayStartTime = 0;
    /// <summary>
    /// A value of 0 means no clip is being timed, and OnUpdate sets it back to 0 as soon as it
    /// handles a finished clip.
    /// </summary>
    private float audioDuration = 0;
    private bool isPass = false;
    /// <summary>
    /// Name of the clip whose end OnUpdate is waiting for; the title and click clips do not change
    /// it.
    /// </summary>
    private string curPlayAudio = null;


    private string CurCardAudio;
    private bool IsSuccess = false;

    public List<GameObject> childObjList = new List<GameObject>();
    private float mScoreStartTime;

    public DragCardGame()
    {

    }

    protected override void OnStart()
    {
        childObjList.Clear();
        ARReadController.Instance.PlayAudio(titleAudio, delegate (AudioClip audioClip)
        {
            audioDuration = audioClip.length;
            audioPlayStartTime = Time.time;
        });
        lastStatus = Status.Running;
        isPass = false;
        OnPlayEnter();

    }

    protected override Status OnUpdate()
    {
        if (audioDuration > 0f && ElapsedTime > audioDuration)
        {
            audioDuration = 0f;
            // The card's own clip has ended, so it is followed by the success or fault clip
            // according to the drag result.
            if (CurCardAudio != null && curPlayAudio== CurCardAudio)
            {
                if (IsSuccess)
                {
                    count--;
                    ARReadController.Instance.PlayAudio(success, delegate (AudioClip audioClip)
                    {
                        curPlayAudio = success;
                        audioDuration = audioClip.length;
                        audioPlayStartTime = Time.time;
                    });
                }
                else
                {
                    ARReadController.Instance.PlayAudio(fault, delegate (AudioClip audioClip)
                    {
                        curPlayAudio = fault;
                        audioDuration = audioClip.length;
                        audioPlayStartTime = Time.time;
                    });
                }
            }
            else if (curPlayAudio == success|| curPlayAudio==fault)
            { 
                // A success or fault clip has ended; once no drags are left, isPass makes sure the
                // pass event is activated only once.
                if(count==0&&!isPass)
                {
                    isPass = true;
                    eventNode = ARReadController.Instance.GetReadEventByTag(onPass) as BookReader.Event;
                    eventNode.SetActive(true);
                }
            }
        }

        // Event.status becomes Success when its children finish, and that ends the game.
        if (eventNode != null && eventNode.status == Status.Success)
        {
            for (int i=0;i< childObjList.Count;i++)
            {
                GameObject.Destroy(childObjList[i]);
            }
            childObjList.Clear();
            lastStatus = Status.Success;
            OnPlayExit();
        }
        // Children are ticked on every update, including after the game has succeeded.
        foreach (Node n in children)
        {
            n.Tick();
        }
        return lastStatus;
    }

    public void DragResult(bool isSuccess, string audio)
    {
        CurCardAudio = audio;
        IsSuccess = isSuccess;
        ARReadController.Instance.PlayAudio(CurCardAudio, delegate (AudioClip audioClip)
        {
            curPlayAudio = CurCardAudio;
            audioDuration = audioClip.length;
            audioPlayStartTime = Time.time;
        });
        OnPlayScore(isSuccess);
    }

    public void ClickCard()
    {
        ARReadController.Instance.PlayAudio(click, delegate (AudioClip audioClip)
        {
            audioDuration = audioClip.length;
            audioPlayStartTime = Time.time;
        });
    }

    private float ElapsedTime
    {
        get
        {
            return Time.time - audioPlayStartTime;
        }
    }

    #region 应用分

    public void OnPlayEnter()
    {
        this.mScoreStartTime = Time.time;
    }

    public void OnPlayScore(bool passed)
    {
        float spendTime = Time.time - mScoreStartTime;
        // Half the child count is reported as the question count; for example, 6 children give
        // "3". The time is measured from OnStart, not from the previous drag.
        int questionCount = children.Count / 2;
        ARReadController.Instance.DispatchScoreEvent(NodeName, spendTime, passed, (questionCount + string.Empty));
    }

    public void OnPlayExit()
    {
        ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE, flag);
    }

    #endregion



}
