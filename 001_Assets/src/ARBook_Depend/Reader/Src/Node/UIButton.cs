/*
 * Button node whose clicks drive reading actions. OnStart creates the button once through
 * ARReadController, and GetImageData runs when its image is ready to apply alpha, interactability
 * and the start effect. A click runs clickAction if set. Otherwise onClick is looked up as a
 * public method of this node and invoked by reflection, falling back to
 * ARReadController.OnClickEvent. Configured audio plays either way. The node stays Running until
 * Exit sets Success or the base update succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Reflection;
using DG.Tweening;

namespace BookReader
{
    public class UIButton: ViewNode, IReadInput, IReadDisabled
    {
		public string src;
		public string onClick;
		public string audio;
		public string solt;
		public bool inPackage = false;

        public int mode;
		public float scale = 1.0f;
		public float alpha = 1.0f;
        public System.Action<Node> clickAction;

        private static Action<Node> my;

        private Image image;
        /// <summary>
        /// A button whose src equals this path is hidden once its image has loaded.
        /// </summary>
        private string ReturnName = "images/Return.png";

        /// <summary>
        /// Reaches the Button only in GetImageData and only when mode is not 0; SetDisabled just
        /// stores it.
        /// </summary>
        protected bool disabled = false;
		public UIButton() {}

		protected override void OnStart()
		{
			base.OnStart();
            DebugLogManager.DebugInfo(NodeName + "src = " + src);
			Create();
			lastStatus = Status.Running;
		}

		protected virtual void Create()
		{
			if(displayObject == null)
			{
				Button button = ARReadController.Instance.AddUIButton(src, inPackage, GetImageData);
				displayObject = button.gameObject;
				RectTransform rect = button.GetComponent<RectTransform>();
                ImageEffectManager.Instance.GetCenterData(center, rect, x, y);
				button.onClick.AddListener(() =>
				{
					ClickHandler();
				});
			}
		}

		protected virtual void ClickHandler()
		{
            if(clickAction != null)
            {
                clickAction(this);
            }
            else if(!string.IsNullOrEmpty(onClick))
			{
				// GetMethod matches a public method by exact name, so onClick "Exit" ends this
				// node and "EffectOut" runs the end effect; a method needing parameters makes
				// Invoke with null arguments throw.
				MethodInfo method = GetType().GetMethod(onClick);	
				if(method != null)
				{
					method.Invoke(this, null);
				}
				else
				{
					ARReadController.Instance.OnClickEvent(this,onClick);
				}
			}

			if(!string.IsNullOrEmpty(audio))
			{
				ARReadController.Instance.PlayAudio(audio, null);
			}
		}

        protected override void OnStop()
        {
            OnExit();
        }

		protected override Status OnUpdate ()
		{
			// Success from the base update passes through; any other result is replaced by
			// lastStatus, which OnStart sets to Running and Exit to Success.
			Status status = base.OnUpdate ();
            if(status != Status.Success)
            {
                status = lastStatus;
            }
            return status;
		}

		public void Exit()
		{
			lastStatus = Status.Success;
		}

		/// <summary>
		/// Plays endEffect on the loaded image, so it needs GetImageData to have run. On completion
		/// OnEndCall stops this node and re-enables an IReadInput parent, while siblings are
		/// stopped with Success right away.
		/// </summary>
		public virtual void EffectOut()
		{
			if(!string.IsNullOrEmpty(endEffect))
			{
				if(ImageEffectManager.Instance.IsContainsScale(endEffect))
				{
					image.rectTransform.localScale = Vector3.one;
				}
				ImageEffectManager.Instance.GetImageEffect(endEffect);
				ImageEffectManager.Instance.GetImageData(image);
				if(ImageEffectManager.Instance.sequence != null)
				{
					ImageEffectManager.Instance.sequence.OnComplete(OnEndCall);
				}
			}
            ARPagesController.Instance.pageTree.SiblingsAction(this, (node) =>
            {
                node.Stop(Status.Success);
            });
		}

		protected virtual void GetImageData(Image img)
		{
			if(alpha < 1.0f)
			{
				img.color = new Color(1.0f,1.0f,1.0f,alpha);
			}

            if(mode != 0)
            {
                displayObject.GetComponent<Button>().interactable = !disabled;
            }

			image = img;
			// A start effect that animates scale starts from zero so the button grows into view.
			if(ImageEffectManager.Instance.IsContainsScale(startEffect))
			{
                image.rectTransform.localScale = Vector3.zero;
			}
            ImageEffectManager.Instance.GetImageEffect(startEffect);
            ImageEffectManager.Instance.GetImageData(img);
            if (src == ReturnName)
            {
                img.gameObject.SetActive(false);
            }
        }

		private void OnEndCall()
		{
            Stop(Status.Running);
            Node parent = ARPagesController.Instance.pageTree.GetParentNode(this);
            if(parent is IReadInput)
            {
                (parent as IReadInput).SetDisabled(false);
            }
		}

		public void OnClick()
		{
			ClickHandler();
        }

        public virtual void SetDisabled(bool b)
        {
            disabled = b;
        }
    }
}
