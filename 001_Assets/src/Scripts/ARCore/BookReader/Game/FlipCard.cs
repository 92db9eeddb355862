/*
 * Implements a memory card button owned by a FlipCardGame parent. A flip tweens scaleX between 1
 * and -1 and shows backSprite while the scale is at or below zero. A card that finishes turning
 * face-up plays its audio, and OnUpdate reports status 1 to the parent once that audio's length
 * has elapsed. A card that starts turning up from the back reports status 0. Matched cards run
 * EffectOut, which pulses the card, shows an optional word image and fades it before exiting.
 */
using UILib;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace BookReader
{
    /// <summary>
    /// FilpCard
    /// </summary>
    public class FlipCard:UIButton
    {
        //Flip effect
        public string effect;
        //back sprite 
        public Sprite backSprite;
        //face sprite it from ab
        private Sprite faceSprite;
        /// <summary>
        /// Public so the parent's deal tween can move this image.
        /// </summary>
        public Image mImage;
        //is back flag
        private bool isBack = false;
        //card word
        public string word;

        /// <summary>
        /// Used to report status 1 to the parent once the face-up audio's length has passed.
        /// </summary>
        private float audioPlayStartTime;
        private float audioDuration;
        private Node parentNode;
        private Sprite wordSprite;

        protected override void Create()
        { 
            inPackage = true;
            center = "C";
            // Clicks are ignored until the parent enables the card.
            disabled = true;//默认false
            base.Create();
            // The parent is looked up once and used for every OnFilp and TweenDeal call.
            parentNode = ARPagesController.Instance.pageTree.GetParentNode(this);
            if(!string.IsNullOrEmpty(word))
            {
                 ARReadController.Instance.LoadSprite(word,true,(Sprite spt)=>{
                    wordSprite = spt;
                });
            }
        }
        protected override void GetImageData(Image img)
        {
            base.GetImageData(img);
            mImage = img;
            // The face sprite is whatever the button image loaded. The back sprite is assigned by
            // the parent.
            faceSprite = mImage.sprite;
            // A card with an effect registers for the deal animation, which starts once every
            // child has registered.
            if(!string.IsNullOrEmpty(effect))
            {
                (parentNode as FlipCardGame).TweenDeal(this);
            }
        }

        protected override void ClickHandler()
        {
            // Passing disabled makes a click do nothing while the card is disabled.
            DoFlip(disabled);
        }

        protected override Status OnUpdate()
        {
            //Play audio Complete
            if(audioDuration > 0 && ElapsedTime > audioDuration)
            {
                // Clearing the duration makes the report fire only once per audio.
                audioDuration = 0;
                (parentNode as FlipCardGame).OnFilp(this,1);
            }
            return Status.Running;
        }

        //Flip Handler
        public void DoFlip(bool isDisabled = false)
        {
            // The parent calls this without an argument, so its flips ignore the disabled flag.
            if(isDisabled) return;
            //第一次比较耗时处理多余的Click
            disabled = true;
            if(isBack)
            {
                (parentNode as FlipCardGame).OnFilp(this,0);
            }
            // A positive scale flips toward -1 (back). Anything else flips toward 1 (face).
            int toScale = displayObject.transform.localScale.x>0 ? -1: 1;
            //scaleX = -1:正面到反面
            displayObject.transform.DOScaleX(toScale,0.3f).OnUpdate(()=>{
                // The sprite swaps as soon as the scale crosses zero, which is the midpoint of the
                // turn.
                isBack = displayObject.transform.localScale.x <= 0;//是否翻转一半
                mImage.sprite = isBack ? backSprite:faceSprite;
            }).OnComplete(()=>{
                OnFlipEnd();
            });
        }

        //Flip complete then play audio
        protected void OnFlipEnd()
        {
            DebugLogManager.DebugInfo("OnFlipEnd");
            if(!isBack)
            {
                // Face-up: the audio length and start time are recorded, so OnUpdate can report
                // completion.
                ARPagesController.Instance.PlayAudio(audio,(AudioClip audioClip)=>{
                     DebugLogManager.DebugInfo("Flip audio play");
                    audioDuration = audioClip.length;
                    audioPlayStartTime = Time.time;
                });
            }
            else
            {
                disabled = false;
            }
        }

        public override void EffectOut()
        {
            // The card pulses to 1.3 and back, shows the word, fades over 0.2 s after a 2 s delay,
            // and then exits.
            mImage.rectTransform.DOScale(1.3f,0.3f).OnComplete(()=>{
                mImage.rectTransform.DOScale(1f,0.3f).OnComplete(()=>{
                    showWordImage();
                    mImage.DOFade(0f,0.2f).SetDelay(2f).OnComplete(()=>{
                        OnExit();
                    });
                });
            });
        }

        private void showWordImage()
        {
            if(wordSprite == null)return;
             // The card dims to 60% alpha under the word image.
             displayObject.GetComponent<Image>().color = new Color(1f,1f,1f,0.6f);
            Image img = ARReadController.Instance.CreateUIImage();
            img.sprite = wordSprite;
            img.transform.SetParent(displayObject.transform);
            RectTransform rect = img.transform as RectTransform;
            rect.SetPivotAndAnchors(new Vector2(0.5f,0.5f));
            // The word image starts at its sprite size at 2× scale, shrinks to 1 over 0.2 s, and
            // fades after 1.8 s.
            rect.SetSize(wordSprite.rect.size);
            rect.anchoredPosition = Vector2.zero;
            rect.localScale = new Vector3(2f,2f,2f);
            rect.DOScale(1f,0.2f);
            img.DOFade(0f,0.2f).SetDelay(1.8f);
        }

        private float ElapsedTime
        {
            get{
               return Time.time - audioPlayStartTime;
            }
        }
    }
}
