/*
 * Image node with optional start, end and loop effects, all run through the shared
 * ImageEffectManager. Create loads the image once, and GetImageData applies alpha, depth material,
 * gray shader, scale and the start effect when it is ready. In mode 0 the node succeeds at once;
 * otherwise it stays Running until the start effect's completion marks it Success. Stop plays
 * endEffect before stopping and exiting, and loopConfig holds two effect specs split by '|' that
 * alternate until StopLoopEffect.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BookReader
{
    public class UIImage: ViewNode, IReadHide, IReadDisabled, IViewSolt
    {
		public string src;
		public string loopConfig;
        public int mode;
		public bool isPk;
		public bool inPackage = true;
		public float alpha = 1.0f;
		public int depth = -1;
		public float scale = 1.0f;
		public float gray;

		private Image image;

		private bool isStopLoopEffect;

        public UIImage() {}

		protected override void OnStart()
		{
			base.OnStart();
            DebugLogManager.DebugInfo("UIImage = " + src);
			Create();
			if(mode != 0)
			{
				lastStatus = Status.Running;
			}
		}

		protected virtual void Create()
		{
			// The start effect is handed to the manager before loading, and GetImageData then
			// applies it to the loaded image.
			if(!string.IsNullOrEmpty(startEffect))
			{
				ImageEffectManager.Instance.GetImageEffect(startEffect);
			}

			if(displayObject == null)
			{
				Image img = ARReadController.Instance.AddUIImage(src, inPackage, GetImageData);;
				displayObject = img.gameObject;
                RectTransform rect = img.GetComponent<RectTransform>();
                ImageEffectManager.Instance.GetCenterData(center, rect, x, y);
				image = img;
				if(!string.IsNullOrEmpty(loopConfig))
				{
					StartLoopEffect();
				}
			}
		}

        protected override Status OnUpdate()
        {
			// A positive duration hands timing to the base update; otherwise mode decides.
			if(duration > 0.0f)
			{
            	return base.OnUpdate();
			}
			return mode == 0 ? Status.Success : lastStatus;
        }

        public override void Stop(Status s)
        {
			if(string.IsNullOrEmpty(endEffect))
			{
				base.Stop(s);
				// With no endEffect, PK images are stopped but not exited.
				if(!isPk)
				{
					OnExit();
				}
			}
			else
			{
                // With an endEffect, stopping waits for the effect's sequence; OnEndCall then
                // stops with Success whatever s was and exits, even for PK images.
                ImageEffectManager.Instance.GetImage(image);
                ImageEffectManager.Instance.EffectDataAnalysis(endEffect);
                if (ImageEffectManager.Instance.sequence != null)
				{
                    ImageEffectManager.Instance.sequence.OnComplete(OnEndCall);
				}
			}
        }
			
		private void OnEndCall()
        {
            base.Stop(Status.Success);
			OnExit();
        }

		protected virtual void GetImageData(Image img)
		{
			if(alpha < 1.0f)
			{
				img.color = new Color(255.0f,255.0f,255.0f,alpha);
			}
            if (depth != -1)
            {
                // renderQueue is 2000 + depth, so depth 5 gives 2005; only positive depths take
                // raycasts, so depth 0 lets clicks pass through.
                img.material = new Material(Resources.Load("UIDepthMaterial") as Material);
                img.material.renderQueue = 2000 + depth;
                img.raycastTarget = depth > 0;
            }
			if(gray > 0.0f)
			{
					// A gray value puts the gray shader material on the image; SetGray later
					// changes the same _GrayFactor on whatever material the image holds.
					Shader shader = Resources.Load<Shader>("UIImage_Static_Gray");  
					Material mat = new Material(shader);  
					mat.SetFloat("_GrayFactor", gray);  
					img.material = mat; 
			}

			if(scale != 1.0f)
			{
				img.rectTransform.localScale = new Vector3(scale, scale, scale);
			}
            
			if(!string.IsNullOrEmpty(startEffect))
			{
				if(ImageEffectManager.Instance.IsContainsScale(startEffect))
				{
					img.rectTransform.localScale = Vector3.zero;
				}
				ImageEffectManager.Instance.GetImageData(img);
				if(ImageEffectManager.Instance.sequence != null)
				{
					ImageEffectManager.Instance.sequence.OnComplete(OnStartEffectComplete);
				}
			}
		}

		protected virtual void OnStartEffectComplete()
		{
			// Only when mode is not 0 does a finished start effect mark the node stopped with
			// Success.
			if(mode != 0)
			{
				stoped = true;
				lastStatus = Status.Success;
			}
		}

		public override void Reset()
		{
			base.Reset();
			// Only mode 0 images exit on reset.
			if(mode == 0)
			{
				OnExit();
			}
		}

		public void Hide()
		{
			if(displayObject != null)
			{
				displayObject.SetActive(false);
			}
		}


		public void SetDisabled(bool b)
		{
			// Disabling re-centres the image, resets its scale, tints it with DisabledColor and
			// kills the manager's current sequence; enabling restores white and restarts the loop
			// effect if one is set.
			if(b)
			{
				if(displayObject != null)
				{
					RectTransform rect = displayObject.GetComponent<RectTransform>();
					ImageEffectManager.Instance.GetCenterData(center, rect, x, y);
					rect.localScale = Vector3.one;
					displayObject.GetComponent<Image>().color = GlobalVars.DisabledColor;
				}
				if(ImageEffectManager.Instance.sequence != null)
				{
					ImageEffectManager.Instance.sequence.Kill(false);
				}
			}
			else
			{
				if(displayObject != null)
				{
					displayObject.GetComponent<Image>().color = Color.white;
				}
				if(!string.IsNullOrEmpty(loopConfig))
				{
					StartLoopEffect();
				}
			}
			
		}
		/// <summary>
		/// 状态为隐藏、关闭或激活
		/// </summary>
		public void ChangeSoltState(int newState)
        {
			// Only state 0 has an effect: the loop stops and the image is hidden.
			if(newState == 0)
			{
				StopLoopEffect();
				Hide();
			}
        }

		public void StartLoopEffect()
		{
			image.rectTransform.localScale = Vector3.one;
			isStopLoopEffect = false;
			LoopEffect();
		}

		public void StopLoopEffect()
		{
			isStopLoopEffect = true;
		}

		/// <summary>
		/// Plays loops[0], then OnLoopEnd plays loops[1], whose completion calls this again, so
		/// "a|b" runs a, b, a, b. It ends at the next turn after StopLoopEffect, resetting scale to
		/// one. loopConfig needs a '|' so that loops[1] exists.
		/// </summary>
		private void LoopEffect()
		{
			if(isStopLoopEffect)
			{
				image.rectTransform.localScale = Vector3.one;
				return;
			}
			string[] loops = loopConfig.Split('|');
			if(image != null)
			{
				image.gameObject.SetActive(true);
				ImageEffectManager.Instance.GetImage(image);
				ImageEffectManager.Instance.EffectDataAnalysis(loops[0]);

				if(ImageEffectManager.Instance.sequence != null)
				{
					ImageEffectManager.Instance.sequence.OnComplete(OnLoopEnd);
				}
			}
		}
		private void OnLoopEnd()
		{
			if(isStopLoopEffect)
			{
				image.rectTransform.localScale = Vector3.one;
				return;
			}
			string[] loops = loopConfig.Split('|');
			if(image != null)
			{
				ImageEffectManager.Instance.GetImage(image);
				ImageEffectManager.Instance.EffectDataAnalysis(loops[1]);

				if(ImageEffectManager.Instance.sequence != null)
				{
					ImageEffectManager.Instance.sequence.OnComplete(LoopEffect);
				}
			}
		}
		public void SetGray(float gray){
           if(image!=null){
               image.material.SetFloat("_GrayFactor", gray);
           }
		}
	}
}
