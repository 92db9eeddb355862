/*
 * LinkCard is a draggable image card in a matching game. Create attaches a DragAndDropBehaviour
 * that reports back to this node, and OnBegin plays the card's audio when a drag starts. OnEnter
 * compares the tag of the card it was dropped on with its own. On a match both cards are linked,
 * this card's image fades in and a yellow line is drawn to the partner. Either way the result goes
 * to the parent LinkCardGame through OnLinkEnd, and a linked card then ignores further drops and
 * disable requests.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace BookReader
{
    public class LinkCard : UIImage, IReadDragDrop
    {
        //音效
        public string audio;
        //图片
        private Image mImage;
        //开始播放音效时间
        private float audioPlayStartTime = 0;
        //音效时长
        private float audioDuration = 0;
        private Node parentNode;
        private UnityEngine.UI.Extensions.UILineRenderer mLine;
        //是否已经连连看了
        private bool isLinked;
        private static Action<AudioClip> mm;



        public LinkCard()
        {
        }

        protected override void Create()
        {
            inPackage = true;
            base.Create();
            // The parent is looked up once here, and OnEnter casts it to LinkCardGame, so a card
            // has to sit directly under a game node.
            parentNode = ARPagesController.Instance.pageTree.GetParentNode(this);
            DragAndDropBehaviour dragAndDrop = displayObject.AddComponent<DragAndDropBehaviour>();
            dragAndDrop.showOriImage = false;
            // ownerNode routes the drag callbacks (OnBegin, OnEnter) back to this card.
            dragAndDrop.ownerNode = this;
            isLinked = false;
        }

        protected override void GetImageData(Image img)
        {
            base.GetImageData(img);
            // OnLinK, SetDisabled and SetLinked all use mImage, so the image data must have
            // arrived before any of them runs.
            mImage = img;
        }

        protected override Status OnUpdate()
        {
            if (audioDuration > 0 && ElapsedTime > audioDuration)
            {
                audioDuration = 0;
            }

            return Status.Running;
        }

        //被拖拽到的节点
        public void OnEnter(Node node)
        {
            // A linked card takes no further part, so a drop onto it is ignored.
            if (isLinked) return;
            DebugLogManager.DebugInfo("Drag OnEnter node = " + node);
            // A match is plain tag equality; for example, two cards both tagged "3" form a pair,
            // while "3" and "4" count as a miss.
            if (node.tag == tag)
            {//直接判断
                OnLinK(node);
                (parentNode as LinkCardGame).OnLinkEnd(true);
            }
            else
            {
                (parentNode as LinkCardGame).OnLinkEnd(false);
            }
        }

        //拖拽开始
        public void OnBegin()
        {
            ARPagesController.Instance.PlayAudio(audio, (audioClip) => {
                DebugLogManager.DebugInfo("Flip audio play");
            });
        }

        public void OnLinK(Node toNode)
        {
            // The image is made fully transparent before it is enabled, so the DOFade to 1 over
            // 0.5s reveals it smoothly instead of popping in.
            Color color = mImage.color;
            color.a = 0;
            mImage.color = color;
            mImage.enabled = true;

            // Both cards of the pair are locked, with raycasts and dragging turned off, so neither
            // can be picked again.
            SetLinked();
            (toNode as LinkCard).SetLinked();

            mImage.DOFade(1, 0.5f);
            // The line object is created once and reused if this card links again.
            if (mLine == null)
            {
                GameObject lineObj = new GameObject("line");
                lineObj.transform.SetParent(displayObject.transform, false);
                mLine = lineObj.AddComponent<UnityEngine.UI.Extensions.UILineRenderer>();
                mLine.LineThickness = 10;
                mLine.material = (Resources.Load("UILineMaterial") as Material);
            }
            Color c = Color.yellow;
            c.a = 0;
            mLine.color = c;

            // The line fades in 0.2s after the image fade starts, from a fully transparent yellow.
            mLine.DOFade(1f, 0.5f).SetDelay(0.2f);
            // The points are relative to this card: the line starts at its own origin and ends at
            // the partner's anchored position minus its own, e.g. (300,0) minus (100,50) gives
            // (200,-50).
            mLine.Points = new Vector2[] { Vector2.zero, ((toNode as LinkCard).displayObject.transform as RectTransform)
                    .anchoredPosition - (displayObject.transform as RectTransform).anchoredPosition };

        }

        public void SetDisabled(bool disabled)
        {
            // Linked cards stay non-interactive, so the game-wide SetCardDisabled(false) cannot
            // make them clickable again.
            if (isLinked) return;
            mImage.raycastTarget = !disabled;
        }

        public void SetLinked()
        {
            DebugLogManager.DebugInfo("SetLinked " + NodeName);
            mImage.raycastTarget = false;
            // This looks the drag component up on the image's own GameObject, so it relies on the
            // image being on the displayObject that received the DragAndDropBehaviour in Create.
            mImage.GetComponent<DragAndDropBehaviour>().dragEnabled = false;
            isLinked = true;
        }

        private float ElapsedTime { get { return Time.time - audioPlayStartTime; } }

    }
}
