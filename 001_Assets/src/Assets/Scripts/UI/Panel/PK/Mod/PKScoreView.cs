/*
 * Animates a "+N" score label for the PK panel: it drops from above the screen to the middle,
 * pauses, then shrinks while flying onto the winning side's score text. When it lands it resets
 * itself and reports back. Init must receive the owning PKView and SetNode the PKSelect before
 * ScoreMove runs, because the sound names come from the select and the sounds and end callback go
 * through the view. On landing, the caller's score-update delegate runs first and
 * PKView.ScoreMoveEnd second, so the shown total changes before the next narration starts.
 */
using BookReader;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class PKScoreView : MonoBehaviour
{
    private Text Score;

    private RectTransform ScoreRect;

    private PKView View;

    private PKSelect m_Select;

    /// <summary>
    /// Points per round. It is used for the label text and by PKView.UpdateScore, so the label and
    /// the totals stay in step. For example, 100 shows "+100" and adds 100 to the winner.
    /// </summary>
    public int AddScoreValue = 100;

    private void Awake()
    {
        Score = transform.Find("Score").GetComponent<Text>();
        ScoreRect = Score.GetComponent<RectTransform>();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(PKView view)
    {
        View = view;
        InitEffectScore();
    }

    /// <summary>
    /// 设置节点
    /// </summary>
    /// <param name="select"></param>
    public void SetNode(PKSelect select)
    {
        m_Select = select;
    }

    /// <summary>
    /// 初始化特效内容
    /// </summary>
    private void InitEffectScore()
    {
        Score.text = "+" + AddScoreValue;
        ScoreRect.gameObject.SetActive(false);
        // Parks the label one screen height above its anchor at double scale and hides it, so each
        // ScoreMove starts large and off-screen until it is shown again.
        ScoreRect.anchoredPosition3D = new Vector3(0, Screen.height, 0);
        ScoreRect.localScale = new Vector3(2, 2, 2);
    }

    /// <summary>
    /// 分数飞向用户
    /// </summary>
    /// <param name="result">true自己加分,false别人加分</param>
    /// <param name="selfScore">自己得分obj</param>
    /// <param name="otherScore">别人得分obj</param>
    /// <param name="resultCall">更新分数回掉</param>
    public void ScoreMove(bool result, Text selfScore, Text otherScore, Action<bool> resultCall)
    {
        ScoreRect.gameObject.SetActive(true);
        if (result)
        {
            View.PlayAudio(m_Select.scoredown);
            // Drops to local Y 0 in 0.5 s, and Wait starts only when the drop ends. The whole
            // effect takes 0.5 s falling, 0.5 s paused and 0.5 s flying.
            ScoreRect.DOLocalMoveY(0, 0.5f).OnComplete(() =>
            {
                StartCoroutine(Wait(result, selfScore, otherScore, resultCall)); //等待
            });
        }
        else
        {
            View.PlayAudio(m_Select.scoredown);
            ScoreRect.DOLocalMoveY(0, 0.5f).OnComplete(() =>
            {
                StartCoroutine(Wait(result, selfScore, otherScore, resultCall)); //等待
            });
        }
    }

    private IEnumerator Wait(bool result, Text selfScore, Text otherScore, Action<bool> resultCall)
    {
        yield return new WaitForSeconds(0.5f);
        if (result)
        {
            View.PlayAudio(m_Select.scoreup);
            ScoreRect.DOScale(0.5f, 0.5f);
            // Moves in world position so the label can reach a Text under a different parent,
            // while shrinking to 0.5 over the same 0.5 s.
            ScoreRect.DOMove(selfScore.transform.position, 0.5f).OnComplete(() =>
            {
                // The reset runs before the callbacks, so the label is already hidden and back at
                // the top if ScoreMoveEnd starts the next step at once.
                InitEffectScore();
                resultCall(result);
                View.ScoreMoveEnd(result);
            });
        }
        else
        {
            View.PlayAudio(m_Select.scoreup);
            ScoreRect.DOScale(0.5f, 0.5f);
            ScoreRect.DOMove(otherScore.transform.position, 0.5f).OnComplete(() =>
            {
                InitEffectScore();
                resultCall(result);
                View.ScoreMoveEnd(result);
            });
        }
    }
}
