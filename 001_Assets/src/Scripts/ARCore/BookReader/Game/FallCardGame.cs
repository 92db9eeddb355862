/*
 * Runs a catch game: cards cloned from the FallCard children drop from the top of the canvas, and
 * the player drags an animated character sideways to catch them. OnInit sorts the children by tag
 * into an intro node, an outro node, falling-card templates and header images, and starts loading
 * the result sprites. OnUpdate then runs three phases in order: the intro until it succeeds, play
 * until currCount reaches the header count, and then the outro. Each catch is judged against
 * `answer`, and a correct catch lights a header and moves `answer` on to the next header's tag.
 * While the win or lose feedback plays, `moveNodeBusy` and disabled dragging keep the character on
 * that animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Utility;
using DG.Tweening.Plugins.Options;
using MRCore.Toolkits;
using AR.DataDriven;
using MRCore;

namespace BookReader
{
    /// <summary>
    /// 3 Fall Card Game
    /// </summary>
    public class FallCardGame : Node,IPlay
    {
        //Sucess Data
        public string success;
        //Fault Data
        public string fault;
        //Answer UI Resource
        public string answer;
        public string answerImage;
        //Fall interval
        public float interval = 5;
        //Fall time random in (x,y)
        public string fallTime = "5,7";
        //Fall card pos Y
        public int posY = 260;
        //Game BG Audio
        public string bgAudio = string.Empty;

        //Success Count
        private int succeedCount;
        /// <summary>
        /// Number of correct catches so far. The play phase ends when it equals succeedCount.
        /// </summary>
        private int currCount;

        //headerGroup
        private List<Node> headList = new List<Node>();
        //bodyGroup randomly fall
        private List<Node> bodyList = new List<Node>();
        //Current Group
        private List<FallCard> fallList = new List<FallCard>();
        //Node Group
        private Node startNode;
        private Node endNode;
        /// <summary>
        /// The draggable character, found by the "gameMove" tag in DragInit. Its action switches
        /// between move, stand, win and lose.
        /// </summary>
        private FramesAnimator moveNode;
        //move node busy flag,start fall flag
        private bool moveNodeBusy = false;
        //Drag Move
        private RectTransform moveTrans;
        //Drag flag
        private bool dragMoving = false;
        //AB Res
        private Sprite successSprite;
        private Sprite faultSprite;
        private Sprite answerSprite;
        private string successAudioSrc;
        private string faultAudioSrc;
        private int maxWeight;
        /// <summary>
        /// Seconds after the last spawn before the next card drops, drawn fresh in NextCard.
        /// </summary>
        private float nextCardTime;
        private DragMoveBehaviour dragMove;
        /// <summary>
        /// Time.time of the last spawn. DragEnable(false) sets it to 0, and OnUpdate only spawns
        /// while it is above 0, so spawning pauses during result feedback.
        /// </summary>
        private float startTime = -1;
        /// <summary>
        /// Minimum and maximum fall duration in whole seconds. OnInit overwrites it from fallTime.
        /// </summary>
        private int[] fallTimes = new int[]{5,7};
        private Image bg;
        /// <summary>
        /// Set once, when the intro sequence reaches its "ready" step, so the walk-in tween starts
        /// only one time.
        /// </summary>
        private bool moveReady = false;

        public override void OnInit()
        {
            base.OnInit();
            SingletonMonoBehaviour<CanvasSizeManager>.Instance.Init();
            foreach (var c in children)
            {
                // The checks run in order, so a "gameStart" or "gameEnd" child is taken as that
                // node even if it is a FallCard. "gameMove" children are skipped here and picked
                // up by DragInit, and every other child becomes a header.
                if(c.tag == "gameStart")
                    startNode = c;
                else if(c.tag == "gameEnd")
                    endNode = c;
                else if(c is FallCard)
                {
                    c.OnInit();
                    bodyList.Add(c);
                    maxWeight += c.weight;
                }
                else if(c.tag != "gameMove")
                    headList.Add(c);
            }
            // The goal is one correct catch per header image.
            succeedCount = headList.Count;
            // success and fault are read as "audio|sprite": index 0 is the audio source and index
            // 1 the sprite name. Sprites arrive through callbacks, so they stay null until loaded.
            string[] sucessParts = success.Split('|');
            ARReadController.Instance.LoadSprite(sucessParts[1],true,(Sprite sprite)=> {
                successSprite = sprite;
            });
            successAudioSrc = sucessParts[0];

            string[] faultParts = fault.Split('|');
            ARReadController.Instance.LoadSprite(faultParts[1],true,(Sprite sprite)=> {
                faultSprite = sprite;
            });
            faultAudioSrc = faultParts[0];

            ARReadController.Instance.LoadSprite(answerImage,true,(Sprite sprite)=> {
                answerSprite = sprite;
            });

            // "5,7" gives fallTimes {5, 7}.
            string[] fallTimeParts = fallTime.Split(',');
            for(int i=0;i<fallTimeParts.Length;i++)
            {
                fallTimes[i] = int.Parse(fallTimeParts[i]);
            }
            
		}

        //Init Drag 
        private void DragInit()
        {
            foreach (var c in children)
            {
                if(c.tag == "gameMove")
                {
                    // Only the first "gameMove" child is used, because of the break below.
                    moveNode = c as FramesAnimator;
                    // The tick comes before displayObject is read, and FramesAnimator.OnStart is
                    // where a missing display object gets created.
                    c.Tick();
                    dragMove = (c as ViewNode).displayObject.AddComponent<DragMoveBehaviour>();
                    dragMove.moveAxis = DragMoveBehaviour.Axis.Horizontal;
                    dragMove.OnDragCallback = OnDragCallback;
                    moveTrans = (c as ViewNode).displayObject.transform as RectTransform;
                    // The character stays hidden until the intro reaches its "ready" step (see
                    // OnUpdate).
                    moveTrans.GetComponent<Image>().enabled = false;
                    break;
                }
            }
        }

        //Drag Callback
        private void OnDragCallback(bool dragging)
        {
            // The drag state is recorded even while busy, so PlayCardAudio can restore "move" or
            // "stand" after the feedback ends.
            dragMoving = dragging;
            if(!moveNodeBusy)
            {
                moveNode.SetAction(dragging?"move":"stand");
            }
        }

        //Enable Drag
        private void DragEnable(bool enable)
        {
            // Disabling sets startTime to 0, which halts spawning. Enabling backdates startTime by
            // interval, so ElapsedTime resumes at interval. For example, with interval 5 and
            // nextCardTime 5.3, the next card drops 0.3 s after dragging is re-enabled.
            dragMove.enabled = enable;
            if(!enable)
            {
                dragMoving = false;
                startTime = 0;
            }
            else
            {
                startTime = Time.time-interval;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // A background image is stretched over the whole canvas through anchors 0..1 and is
            // destroyed when the outro succeeds.
            bg = ARReadController.Instance.CreateUIImage();
            bg.rectTransform.SetPivotAndAnchors(new Vector2(0.5f,0.5f));
            bg.rectTransform.SetPositionOfPivot(Vector2.zero);
            bg.sprite = Resources.Load("UIImage/Cock/BG",typeof(Sprite)) as Sprite;
            bg.rectTransform.anchorMax = Vector2.one;
            bg.rectTransform.anchorMin = Vector2.zero;
            bg.rectTransform.localScale = Vector3.one;
            currCount = 0;
            // The character is set up here, so the intro phase can use moveTrans and moveNode.
            DragInit();
            lastStatus = Status.Running;
		}

        protected override Status OnUpdate()
        {
            if(startNode != null)
            {
                startNode.Tick();
                if((startNode as Sequence)!= null)
                {
                    // When the intro sequence's current step is tagged "ready", the character
                    // walks to world x = 0 over 5 s at a linear pace and then switches to
                    // standing.
                    if(!moveReady && (startNode as Sequence).Current.tag == "ready")
                    {
                        moveReady = true;
                        moveTrans.DOMoveX(0,5).SetEase(Ease.Linear).OnComplete(()=>{
                            moveNode.SetAction("stand");
                        });
                        moveNode.SetAction("move");    
                        moveTrans.GetComponent<Image>().enabled = true;
                    }
                    // The character is only ticked during the intro when startNode is a Sequence.
                    moveNode.Tick();
                }
                // When the intro succeeds, the first card spawns, background music starts and the
                // score timer begins.
                if(startNode.getStatus() == Status.Success)
                {
                    startNode = null;
                    NextCard();
                    PlayBgAudio();
                    OnPlayEnter();
                }
            }
            else if(currCount < succeedCount)
            {
                foreach (var c in headList)
                {
                    c.Tick();
                }
                moveNode.Tick();
                // The loop runs backwards because FallEnd removes cards from fallList during
                // iteration.
                for(int i=fallList.Count-1;i>=0;--i)
                {
                    var card = fallList[i];
                    // Collision uses screen-space boxes that are recomputed every frame for each
                    // card.
                    Rect moveRect = RectTransformToScreenSpace(moveTrans);
                    Rect cardRect = RectTransformToScreenSpace(card.image.transform as RectTransform);
                    DrawRect(moveRect);
                    DrawRect(cardRect);
                    
                    // A card that overlaps the character is caught. A card whose fall tween has
                    // ended, below the canvas, without overlapping is counted as missed.
                    if(Intersects(moveRect,cardRect))
                    {
                        FallEnd(card,true); 
                    }
                    else if(!DOTween.IsTweening(card.image.transform))
                    {
                        FallEnd(card,false);
                    }
                }
                
                // startTime > 0 keeps spawning paused while dragging is disabled for feedback.
                if(startTime > 0 && ElapsedTime > nextCardTime)
                {
                    NextCard();
                }
            }
            else if(endNode != null)
            {
                // In the outro, leftover cards fade out. When endNode succeeds, the background and
                // character are destroyed and the step is reported complete. Later frames fall
                // through and return Success.
                endNode.Tick();
                Clear();
                if(endNode.getStatus() == Status.Success)
                {
                    endNode = null;
                    lastStatus = Status.Success;
                    GameObject.Destroy(bg.gameObject);
                    moveNode.Destroy();
                    OnPlayExit();
                }
            }
            return lastStatus;
        }

        //Create Next Fall card
        private void NextCard()
        {
            FallCard card = GetRandomFallCard();
            // Create clones the template, so the same template can drop many times.
            FallCard newCard = card.Create();
            fallList.Add(newCard);
            RectTransform trans = newCard.image.GetComponent<RectTransform>();
            // With a screen width of 1080, the card's left edge lands between 80 and 940.
            float startPosX = UnityEngine.Random.Range(80,Screen.width-140);
            trans.SetPivotAndAnchors(Vector2.zero);
            trans.localScale = new Vector3(0.5f,0.5f,0.5f);
            // The pivot is bottom-left and the start y is the canvas height minus posY. For
            // example, a height of 1920 and posY 260 gives y = 1660.
            trans.anchoredPosition = new Vector2(startPosX,SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight()-posY);
            // The integer Range excludes its upper bound, so the +1 makes the maximum reachable.
            // "5,7" gives 5, 6 or 7 seconds.
            int fallTime = UnityEngine.Random.Range(fallTimes[0],fallTimes[1] + 1);
            // The card falls to minus its own height, so it ends fully below the bottom edge. The
            // end of this tween is what OnUpdate treats as a miss.
            trans.DOAnchorPosY(-trans.sizeDelta.y,fallTime).SetEase(Ease.Linear);
            startTime = Time.time;
            // With interval 5, the next delay lies between 4.5 and 5.5 seconds.
            nextCardTime = UnityEngine.Random.Range(interval-0.5f,interval+0.5f);
            DebugLogManager.DebugInfo("nextCardTime = " + nextCardTime);
        }

        private FallCard GetRandomFallCard()
        {
            // About 40% of draws (value > 0.6) return the first template tagged with the current
            // answer. The rest, or any draw with no matching template, pick uniformly, and that
            // pick can also be the answer.
            float random = UnityEngine.Random.Range(0f,1f);
            if(random > 0.6)
            {
                foreach (var c in bodyList)
                {
                    var fallCard = c as FallCard;
                    if(fallCard.tag == answer)
                    {
                        return fallCard;
                    }
                }
            }
            int toIndex = UnityEngine.Random.Range(0,bodyList.Count);
            return bodyList[toIndex] as FallCard;
        }

        //Just For Debug
        private void DrawRect(Rect rect)
        {
            // Draws the box's diagonal in the Scene view.
            Debug.DrawLine(new Vector3(rect.xMin,rect.yMin,0),new Vector3(rect.xMax,rect.yMax,0));
        }

        //Rect AABB Collider
        private Rect RectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size = transform.rect.size;
            // Width is capped at 100 before scaling, narrowing the hit box around the pivot. For
            // example, a 200-wide card at scale 0.5 gives min(200,100) × 0.5 = 50.
            size.x = Mathf.Min(size.x,100f);
            Vector2 sizeDelta = Vector2.Scale(size, transform.lossyScale);
            return new Rect(transform.position.x - (transform.pivot.x * sizeDelta.x), transform.position.y - (transform.pivot.y * sizeDelta.y), sizeDelta.x, sizeDelta.y);
        }

        private bool Intersects(Rect rect,Rect otherRect)
        {
            // Edges that only touch count as overlapping.
            return!(rect.xMin > otherRect.xMax ||
            rect.xMax < otherRect.xMin ||
            rect.yMin > otherRect.yMax ||
            rect.yMax < otherRect.yMin);
        }

        private void FallEnd(FallCard targetCard,bool caught)
        {
            // The card is removed first, so it is never judged again on the next frame.
            fallList.Remove(targetCard);
            if(caught)
            {
                // Killing the fall tween freezes the card where it was caught.
                DOTween.Kill(targetCard.image.transform);
                // The catch is compared with the current answer before LightUp moves answer on.
                bool success = answer == targetCard.tag;
                if(success)
                {
                    LightUp();
                    currCount++;
                    // The final correct catch stops the background music.
                    if(currCount == succeedCount)
                    {
                        RemoveBgAudio();
                    }
                }
                // The card fades out, swaps to the success or fault sprite, fades in, and fades
                // out again after 0.5 s before it is destroyed.
                targetCard.image.DOFade(0,0.5f).OnComplete(()=>{
                    targetCard.image.sprite = success?successSprite:faultSprite;
                    targetCard.image.DOFade(1,0.3f);
                    targetCard.image.DOFade(0,0.3f).SetDelay(0.5f).OnComplete(()=>{
                        GameObject.Destroy(targetCard.image.gameObject);
                    });
                });
                // Busy stops OnDragCallback from replacing the win or lose animation. Disabling
                // drag also pauses spawning.
                moveNodeBusy = true;
                moveNode.SetAction(success?"win":"lose");
                DragEnable(false);
                Debug.Log("----------moveNodeBusy  true");
                // After the result audio's length has passed, the caught card's own audio plays.
                ARPagesController.Instance.PlayAudio(success?successAudioSrc:faultAudioSrc,(AudioClip clip)=>{
                    moveNode.TimeOut(clip.length,()=>{
                        PlayCardAudio(targetCard);
                    });
                });
            }
            else
            {
                GameObject.Destroy(targetCard.image.gameObject);
            }
            // A score event is sent for every catch or miss. passed means caught, not correct.
            OnPlayScore(caught);
        }

        private void PlayCardAudio(FallCard targetCard)
        {
            // With no card audio, the character and drag are restored at once. Otherwise that
            // happens after the card audio's length has passed.
            if(string.IsNullOrEmpty(targetCard.audio))
            {
                moveNode.SetAction(dragMoving?"move":"stand");
                moveNodeBusy = false;
                DragEnable(true);
            }
            else
            {
                ARPagesController.Instance.PlayAudio(targetCard.audio,(AudioClip clip)=>{
                    moveNode.TimeOut(clip.length,()=>{
                        moveNode.SetAction(dragMoving?"move":"stand");
                        moveNodeBusy = false;
                        DragEnable(true);
                        Debug.Log("----------moveNodeBusy  false");
                    });
                });
            }
        }

        //Game over
        private void Clear()
        {
            // Cards leave the list immediately and are destroyed after a 0.3 s fade. OnUpdate
            // calls this every outro frame, but only the first call finds cards.
            while(fallList.Count>0)
            {
                var item = fallList[0];
                fallList.Remove(item);
                item.image.DOFade(0,0.3f).OnComplete(()=>
                {
                    GameObject.Destroy(item.image.gameObject);
                });
            }
        }

        //Light UP
        private void LightUp()
        {
            // The search starts at currCount (before it is incremented) and un-grays the first
            // header tagged with the answer. Then answer becomes the tag of the next header, so
            // headers are asked in list order. With headers A, B, C and answer A, catching A
            // lights A and sets answer to B.
            for(int i=currCount;i<headList.Count;i++)
            {
                if(headList[i].tag == answer)
                {
                    (headList[i] as UIImage).SetGray(0);
                    break;
                }
            }
            // After the last header there is no next answer to set.
            if(currCount < succeedCount-1)
            {
                answer = headList[currCount+1].tag;
                Debug.Log("next answer = " + answer);
            }
        }

        //Elapsed time
        private float ElapsedTime
        {
            get{
               return Time.time - startTime;
            }
        }

        float mScoreStartTime;
        //mScoreStartTime
        public void OnPlayEnter()
        {
            // Called when the intro ends, so scores measure time from the start of play.
            mScoreStartTime = Time.time;
        }
        //mScoreStartTime
        public void OnPlayScore(bool passed) {
            float elapsedTime = Time.time - mScoreStartTime;
            // step is half the child count, sent as a string.
            int step = children.Count/2;
            ARReadController.Instance.DispatchScoreEvent(NodeName,elapsedTime,passed,step + "");
        }

        public void OnPlayExit()
        {
            ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE,flag);
        }

        private void PlayBgAudio()
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/BGMusic",true);
        }
        public void RemoveBgAudio()
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        }
    }
}
