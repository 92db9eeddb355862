/*
 * Runs a pair-matching game over FlipCard children. OnInit loads one back sprite for every child.
 * Cards register through TweenDeal, and once all have registered, GetCardData moves them one after
 * another to their effect positions. After `delay` seconds, OnUpdate flips them all face-down.
 * OnFilp remembers the first card turned up and, when the second card's audio ends, compares tags:
 * a matching pair leaves through EffectOut and a non-matching pair flips back. When the result
 * audio ends, the cards are re-enabled, or the game ends with Success once no pairs remain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace BookReader
{

    /// <summary>
    /// 2 FlipCardGame
    /// </summary>
    public class FlipCardGame : Node,IPlay
    {
        /// <summary>
        /// The first face-up card of the current attempt, and null between attempts.
        /// </summary>
        private FlipCard lastOpenCard;

        public string back;
        //check flipcard pare
        private int checkCount;
        public string success;
        public string fault;
        //Flip Card Effect audio
        public string cardEfAudio = "cardeffect.mp3";
        //title audio
        public string titleAudio = "fanfanle.mp3";
        //Play Title audio ?
        public bool playTitle = true;
        //Play card effect delay time
        public float delay = 2;
        //Card effect filp group
        private List<FlipCard> FlipCardList =new List<FlipCard>();
        private float audioPlayStartTime;
        private float audioDuration; 
        private float startTime;
        private int sequenceIndex = 0;
        private string curAudio;
        /// <summary>
        /// Children are ticked only after the title audio ends, or from the start when no title
        /// plays.
        /// </summary>
        private bool isUpdateChild = false;
        private FlipCard CurCard;
        private bool IsStart = false;


        public override void OnInit()
		{
            // Resetting the deal state lets a re-initialised game deal again from the first card.
            FlipCardList.Clear();
            sequenceIndex = 0;
            IsStart = false;
			base.OnInit();
          
            //share sprite resources
            ARReadController.Instance.LoadSprite(back,true,(Sprite sprite)=>{
                foreach (var c in children)
                {
                    (c as FlipCard).backSprite = sprite;
                }
            });
		}

        protected override void OnStart()
        {
            ARReadController.Instance.IsEnterGame = true;
            if(playTitle)
            {
                isUpdateChild = false;
                ARReadController.Instance.PlayAudio(titleAudio,(AudioClip audioClip)=>{
                    curAudio = titleAudio;
                    audioDuration = audioClip.length;
                    audioPlayStartTime = Time.time;
                });
            }
            else
            {
                isUpdateChild = true;
            }
            lastStatus = Status.Running;
            // For example, 8 cards make 4 pairs.
            checkCount = children.Count/2;
        }

        protected override Status OnUpdate()
        {
            //delay play flip effect
            if(startTime > 0 && Time.time - startTime > delay && IsStart)
            {
                startTime = 0;
                foreach (var c in children)
                {
                    (c as FlipCard).DoFlip();
                }
                OnPlayEnter();
            }
            //play title audio complete,start
            else if(audioDuration > 0 && ElapsedTime > audioDuration)
            {
                audioDuration = 0;
                // checkCount reaches zero only after the last match, so the game ends when that
                // match's success audio finishes.
                if(checkCount == 0)
                {
                    //success
                    lastStatus = Status.Success;
                    GameOver();
                    OnPlayExit();
                }
                else
                {
                    //ready to enter play time
                    SetFlipDisabled(false);
                }
                // Only the end of the title audio turns on child ticking.
                if(curAudio == titleAudio)
                {
                    isUpdateChild = true;
                }
            }
            if(isUpdateChild)
            {
                foreach (var c in children)
                {
                    c.Tick();
                }
            }
            if(lastStatus == Status.Success)
            {
                ARReadController.Instance.IsEnterGame = false;   
            }
            return lastStatus;
        }

        //Flip Handler
        public void OnFilp(FlipCard card,int status)
        {
            // Status 0 from the first card turning up records it as the open card.
            if(lastOpenCard == null && status == 0)
            {
                lastOpenCard = card;
                return;
            }
            // Status 1 from the open card itself is ignored, so the comparison waits for the
            // second card's audio.
            if(lastOpenCard == null || card == lastOpenCard)
            {
                return;
            }
            if(status == 1)
            {
                DebugLogManager.DebugInfo(lastOpenCard.tag +"==="+ card.tag);
                if(lastOpenCard.tag == card.tag)
                {
                    //Flip success wage
                    DebugLogManager.DebugInfo("success");
                    checkCount--;
                    lastOpenCard.EffectOut();
                    card.EffectOut();
                    ARReadController.Instance.PlayAudio(success,(AudioClip audioClip)=>{
                        audioDuration = audioClip.length;
                        audioPlayStartTime = Time.time;
                    });

                }
                else
                {
                    //Flip fault
                    DebugLogManager.DebugInfo("fault");
                    ARReadController.Instance.PlayAudio(fault,(AudioClip audioClip)=>{
                        audioDuration = audioClip.length;
                        audioPlayStartTime = Time.time;
                    });
                    lastOpenCard.DoFlip();
                    card.DoFlip();
                }
                // passed is true when the two tags match.
                OnPlayScore(lastOpenCard.tag == card.tag);
                lastOpenCard = null;
            }
            else
            {
                // When the second card starts turning up (status 0), every card is locked until
                // the result audio ends.
                SetFlipDisabled(true);
            }
        }
        //game over
        private void GameOver()
        {
            DebugLogManager.DebugInfo("============GameOver==================");
        }
        
        //Set card disabled
        private void SetFlipDisabled(bool disabled)
        {
            foreach (var c in children)
            {
                (c as FlipCard).SetDisabled(disabled);
            }
        }

        //Elapsed time
        private float ElapsedTime
        {
            get{
               return Time.time - audioPlayStartTime;
            }
        }


        //Trigger PlayCardEffect
        public void TweenDeal(FlipCard card)
        {
            FlipCardList.Add(card);
            // The deal starts only when every child has registered, and only cards with an effect
            // register.
            if(FlipCardList.Count == children.Count)
            {
                GetCardData();
            }
        }

        private void GetCardData()
        {
            if(sequenceIndex < FlipCardList.Count)
            {
                CurCard = FlipCardList[sequenceIndex];
                sequenceIndex++;
                // The effect is read as "x/y/z,time" with invariant culture. For example,
                // "100/-50/0,0.5" moves the card to (100,-50,0) over 0.5 s. Each OnComplete calls
                // back here, so cards move one at a time.
                string[] effectParts = CurCard.effect.Split(',');
                string[] toCoords = effectParts[0].Split('/');
                float time = float.Parse(effectParts[1], CultureInfo.InvariantCulture);
                Vector3 to = new Vector3(float.Parse(toCoords[0], CultureInfo.InvariantCulture),float.Parse(toCoords[1], CultureInfo.InvariantCulture),float.Parse(toCoords[2], CultureInfo.InvariantCulture));
                PlayAudio(cardEfAudio);
                CurCard.mImage.rectTransform.DOLocalMove(to,time).OnComplete(()=>{
                   GetCardData();
                });
            }
            else
            {
                // The deal is finished, so OnUpdate starts timing the flip-down delay.
                startTime = Time.time;
                IsStart = true;
                FlipCardList.Clear();
                sequenceIndex = 0;
            }
        }
        private void PlayAudio(string source)
        {
            // The card effect sound plays and nothing waits for it to end.
            ARPagesController.Instance.PlayAudio(source,(AudioClip audioClip)=>{
            });
        }

        float mScoreStartTime;
        //mScoreStartTime
        public void OnPlayEnter()
        {
            mScoreStartTime = Time.time;
        }
        //mScoreStartTime
        public void OnPlayScore(bool passed) {
            float elapsedTime = Time.time - mScoreStartTime;
            int step = children.Count/2;
            ARReadController.Instance.DispatchScoreEvent(NodeName,elapsedTime,passed,step + "");
        }

        public void OnPlayExit()
        {
            ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE,flag);
        }
    }
}
