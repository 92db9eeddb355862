/*
 * OptionButton is a clickable answer option that runs its child nodes once it has been chosen.
 * When frameSrc is empty, OnStart creates the button hidden and OnUpdate shows it after delay
 * seconds at the given scale. When frameSrc is set, CreateSynthesisImage places the button inside
 * a frame image right away. A click marks the button selected, tells a parent IReadSelect,
 * disables the button and resets sibling OptionButtons. From then on OnUpdate ticks the base node
 * and, when there is no selector parent, reports to a parent Group on success. In read mode 1,
 * Destroy can play an end effect on the frame before tearing down.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BookReader
{
    public class OptionButton : SuperViewNode, IReadInput, IInputEffect, IReadHide, IReadDisabled
    {
        //是否pk死的按钮
        public bool isPK = false;
        //按钮图片
        public string src;
        //相框图片
        public Image frameImage;
        private float startTime;
        //延迟生成
        public float delay = 2;
        //是否创建
        private bool isCreate;
        //是否已选择按钮
        private bool isSelected;
        private RectTransform trans;
        private Node parentNode;
        //缩放
        public float scale = 1;
        //组合具体的File,不组合则为空
        public string frameSrc = string.Empty;
        private bool disabled = false;

        public OptionButton()
        {
        }

        protected override void OnStart()
        {
            DebugLogManager.DebugInfo("OptionButton OnStart");
            base.OnStart();
            if (string.IsNullOrEmpty(frameSrc))
            {
                // The button is created only when displayObject is missing, so a restarted node
                // keeps its existing button.
                if (displayObject == null)
                {
                    Button button = ARReadController.Instance.AddUIButton(src, true);
                    displayObject = button.gameObject;
                    trans = button.GetComponent<RectTransform>();
                    SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData(center, trans, x, y);
                    button.onClick.AddListener(() =>
                    {
                        ClickHandler();
                    });
                    // The button stays hidden until OnUpdate sees that delay seconds have passed
                    // since startTime.
                    displayObject.SetActive(false);
                    startTime = Time.time;
                }
            }
            else if (displayObject == null)
            {
                // CreateSynthesisImage builds nothing unless frameSrc contains a comma.
                CreateSynthesisImage();
            }

            parentNode = ARPagesController.Instance.pageTree.GetParentNode(this);
        }

        protected override Status OnUpdate()
        {
            // Only the plain path waits here; with delay 2 the button appears on the first frame
            // more than 2s after OnStart. isCreate stops this from repeating until Reset clears
            // it.
            if (string.IsNullOrEmpty(frameSrc) && !isCreate && ElapsedTime > delay)
            {
                isCreate = true;
                displayObject.SetActive(true);
                displayObject.transform.localScale = new Vector3(scale, scale, scale);
                DebugLogManager.DebugInfo("OptionButton active");
            }

            if (isSelected)
            {//选择

                // Child nodes run only after a click has selected this option.
                Status status = base.OnUpdate();

                // Under an IReadSelect parent the selector controls enabling; otherwise the button
                // re-enables itself and passes its tag to a Group parent.
                if (status == Status.Success && !(parentNode is IReadSelect))
                {//不是从选择框调用的本选项框
                    SetDisabled(false);
                    if (parentNode is Group) (parentNode as Group).OnComplete(tag);
                }
                return status;


            }
            return Status.Running;
        }

        private float ElapsedTime { get { return Time.time - startTime; } }

        public override void Destroy()
        {
            // In read mode 1 with an endEffect, the effect plays on frameImage and teardown waits
            // for the manager's sequence to complete; if there is no sequence, teardown happens at
            // once.
            if (GlobalVars.currReadBook.readMode == 1)
            {
                if (!string.IsNullOrEmpty(endEffect))
                {
                    SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageEffect(frameImage, endEffect);
                    if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
                    {
                        SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(OnEffectEnd);
                    }
                    else
                    {
                        base.Destroy();
                        DestoryFrame();
                    }
                }
                else
                {
                    base.Destroy();
                    DestoryFrame();
                }
            }
            else
            {
                base.Destroy();
                DestoryFrame();
            }
        }

        private void OnEffectEnd()
        {
            base.Destroy();
            DestoryFrame();
            // Only the deferred path also stops the node with Success.
            Stop(Status.Success);
        }

        private void DestoryFrame()
        {
            if (frameImage != null)
            {
                GameObject.Destroy(frameImage);
            }
            SetDisabled(false);
        }


        protected void ClickHandler()
        {
            if (disabled) return;

            // Clicking an option that is already selected restarts its children from the
            // beginning.
            if (isSelected)
            {
                foreach (Node child in children)
                {
                    child.Reset();
                }
            }
            isSelected = true;
            stoped = false;

            // The selector is told first, and then this button is disabled and its siblings are
            // reset, so only one option is selected at a time.
            if (parentNode is IReadSelect) (parentNode as IReadSelect).OnSelect(this);
            SetDisabled(true);
            OtherReset();
        }

        public void ClickEffect()
        {
            // The click effect is a pulse: scale to 1.5 over 0.5s, then back to 1.0 over 0.5s. It
            // needs trans, so the button must already exist.
            trans.DOScale(1.5f, 0.5f).OnComplete(() =>
            {
                trans.DOScale(1.0f, 0.5f);
            });
        }

        public void CreateSynthesisImage()
        {
            // frameSrc is split on commas: part 0 is the frame image, and parts 1 and 2 are parsed
            // as floats for the button's image data, e.g. "frame.png,200,120".
            if (frameSrc.Contains(","))
            {//生成一个框

                string[] frameParams = frameSrc.Split(',');

                frameImage = ARReadController.Instance.AddUIImage(frameParams[0], true, GetFrameImageData);
                RectTransform frameRect = frameImage.GetComponent<RectTransform>();
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData(center, frameRect, x, y);
                Button button = ARReadController.Instance.AddUIButton(src, true, GetImageData);
                displayObject = button.gameObject;
                trans = button.GetComponent<RectTransform>();
                trans.transform.SetParent(frameImage.transform);
                
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData(center, trans, x, y);
                // The button is parented to the frame and then has its offset zeroed, so it ends
                // up at the frame's anchor point whatever the centring call set.
                trans.anchoredPosition3D = Vector3.zero;

                button.onClick.AddListener(() =>
                {
                    ClickHandler();
                });
            }
        }

        private void GetImageData(Image img)
        {
            if (frameSrc.Contains(","))
            {//生成一个框

                string[] frameParams = frameSrc.Split(',');
                // float.Parse throws if part 1 or 2 is missing or not a number.
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(img, float.Parse(frameParams[1]), float.Parse(frameParams[2]));
                img.rectTransform.localScale = Vector3.one;
                // The frame's start effect begins when the button image's data arrives.
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageEffect(frameImage, startEffect);
            }
        }

        private void GetFrameImageData(Image img)
        {
            if (SingletonMonoBehaviour<ImageEffectManager>.Instance.IsContainsScale(startEffect))
            {
                // When the start effect includes a scale, the frame starts at zero size so the
                // effect can grow it.
                img.rectTransform.localScale = Vector3.zero;
            }
        }

        public void OnClick()
        {
            ClickHandler();
        }

        //重置自己和子节点 
        public override void Reset()
        {
            DebugLogManager.DebugInfo("OptionButton Reset src=" + src);
            base.Reset();
            isCreate = false;
            isSelected = false;
            stoped = false;
            // Under a selector the disabled state is left to the selector, so resetting does not
            // re-enable the button.
            if (!(parentNode is IReadSelect))
                SetDisabled(false);
        }

        private void OtherReset()
        {
            ARPagesController.Instance.pageTree.SiblingsAction(this, (node) =>
            {
                // Only other OptionButtons among the siblings are reset, never this one.
                if ((node is OptionButton) && node != this)
                {
                    node.Reset();
                }
            });
        }

        public void SetDisabled(bool isDisabled)
        {
            // The flag is stored even before the button exists, so ClickHandler still ignores
            // clicks while disabled.
            disabled = isDisabled;
            if (displayObject != null)
                displayObject.GetComponent<Button>().interactable = !isDisabled;
            DebugLogManager.DebugInfo("OptionButton SetDisabled=" + isDisabled + "  src=" + src);
        }

        public void Hide()
        {
            // Hiding before the button is created does nothing, not even to the children.
            if (displayObject != null)
            {
                displayObject.SetActive(false);
                foreach (Node child in children)
                {
                    if (child is IReadHide) (child as IReadHide).Hide();
                }
            }
        }
    }
}
