/*
 * LinkCardGame runs a matching round over LinkCard children that come in pairs. OnStart counts the
 * pairs left and turns off multi-touch, and OnUpdate ticks every child and returns lastStatus.
 * Each drop ends in OnLinkEnd: all cards are disabled and a score event is sent. A match then
 * shows a dialog image that fades in and out before the pair is counted. A miss plays the fault
 * audio and uses its length as a wait before the cards are re-enabled. When no pairs are left the
 * game succeeds and dispatches STEP_COMPLETE.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VoidAR_Unity;
using ConstLib;
using DG.Tweening.Core;
using System;

namespace BookReader
{
    public class LinkCardGame : Node, IPlay
    {
        private int checkCount;
        public String success;
        public String fault;
        public String successDialog;

        //开始播放音效时间
        private float audioPlayStartTime = 0;
        //音效时长
        private float audioDuration = 0;

        private float mScoreStartTime;

        public LinkCardGame()
        {
        }

        protected override void OnStart()
        {
            ARReadController.Instance.IsEnterGame = true;
            lastStatus = Status.Running;
            // This uses integer division, so 6 children give 3 pairs and a 7th card would never be
            // counted.
            checkCount = children.Count / 2;
            // With multi-touch off only one touch is handled, so two cards cannot be dragged at
            // once.
            Input.multiTouchEnabled = false;
            OnPlayEnter();
        }

        protected override Status OnUpdate()
        {
            // audioDuration is only set after a miss; for example, a 1.2s fault clip started at
            // t=10 re-enables the cards on the first frame after t=11.2.
            if (audioDuration > 0 && ElapsedTime > audioDuration)
            {
                audioDuration = 0;
                SetCardDisabled(false);
            }

            foreach (Node child in children)
            {
                child.Tick();
            }
            // This stays Running until OnLinkSuccess sets Success on the last pair.
            return lastStatus;
        }


        private void GameOver()
        {
            DebugLogManager.DebugInfo("============GameOver==================");
            foreach (Node child in children)
            {
                child.Stop(Status.Success);
                ARReadController.Instance.IsEnterGame = false;
            }
        }

        public void OnLinkEnd(bool matched)
        {
            ARReadController.Instance.PlayAudio(matched ? success : fault, (audioClip) => {
                // Only a miss records the clip timing, because after a match the cards are
                // re-enabled by OnLinkSuccess instead.
                if (!matched)
                {
                    audioDuration = audioClip.length;
                    audioPlayStartTime = Time.time;
                }
            });

            if (matched)
            {
                // successDialog is read as "image|audio": part 0 is the dialog image and part 1 is
                // the audio played once the fade-in ends, so both parts are required.
                string[] dialogArr = successDialog.Split('|');
                Image img = ARReadController.Instance.AddUIImage(dialogArr[0], true);
                Color color = img.color;
                color.a = 0;
                img.color = color;
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData("C", img.GetComponent<RectTransform>());
                // The dialog's timeline is 1s wait, 0.4s fade-in, 1.5s hold, then a 0.2s fade-out,
                // so a pair is counted and the cards are freed about 3.1s after a match.
                img.DOFade(1f, 0.4f).SetDelay(1f).OnComplete(()=> {
                    img.DOFade(0f, 0.2f).SetDelay(1.5f).OnComplete(()=> {
                        OnLinkSuccess();
                        GameObject.Destroy(img.gameObject);
                    });
                    ARReadController.Instance.PlayAudio(dialogArr[1], (audioClip) => { });
                });

            }

            // All cards are locked immediately; they stay locked until the fault audio ends or
            // OnLinkSuccess runs.
            SetCardDisabled(true);
            OnPlayScore(matched);
        }

        private void OnLinkSuccess()
        {
            checkCount--;
            DebugLogManager.DebugInfo("checkCount = " + checkCount);
            if (checkCount == 0)
            {
                // lastStatus is set before GameOver stops the children, so this node returns
                // Success on its next OnUpdate.
                lastStatus = Status.Success;
                GameOver();
                OnPlayExit();
            }
            else
            {
                SetCardDisabled(false);
            }
        }

        private void SetCardDisabled(bool disabled)
        {
            foreach (Node child in children)
            {
                (child as LinkCard).SetDisabled(disabled);
            }
        }

        private float ElapsedTime { get { return Time.time - audioPlayStartTime; } }

        public void OnPlayEnter()
        {
            // This is only set in OnStart, so every score event reports the time since the game
            // began, not since the previous attempt.
            mScoreStartTime = Time.time;
        }

        public void OnPlayScore(bool passed)
        {
            float spendTime = Time.time - mScoreStartTime;
            // The question count is the pair count and is passed on as a string.
            int questionCounts = children.Count / 2;
            ARReadController.Instance.DispatchScoreEvent(NodeName, spendTime, passed, questionCounts + string.Empty);
        }

        public void OnPlayExit()
        {
            ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE, flag);
        }
    }
}
