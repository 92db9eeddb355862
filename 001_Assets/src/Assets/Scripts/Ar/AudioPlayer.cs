/*
 * Plays one audio clip, then keeps follow-up buttons alive until a timeout ends the node. OnStart
 * wraps src in an internal PlayAudio, routes every UIButton child to OnClickHandler, and remembers
 * the last button with a slot. In the first phase, OnUpdate ticks the audio until it succeeds,
 * reports the page as read, and may start a countdown. In the second phase, it ticks the chosen
 * delegate action and all children. Page turning is blocked while a delegate plays. When the
 * countdown exceeds timeOut, the node destroys itself and succeeds.
 */
using UnityEngine;

namespace BookReader
{
	public class AudioPlayer:Node,IPlay
	{
		public string src;
		public float timeOut = 5;
		private float startTime = -1;
		public bool isLast;

		private PlayAudio playNode;
		private bool playEnd;
		private Node delegateActionNode;
	    private bool mReadEventActive=true;

		private bool checkTimeOut;
	    private UIButton slotButton;//多形态的按钮组件

		public AudioPlayer ()
		{
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			playNode = new PlayAudio ();
			playNode.src = src;
	

			foreach (Node node in children) {
				UIButton button = node as UIButton;
				if (button != null) {
					button.clickAction = OnClickHandler;
					if (!string.IsNullOrEmpty(button.solt))
					{
					slotButton = button;
					}
				}
			}
	        // When GetNewQualityType() is true, page completion and STEP_COMPLETE are sent right
	        // at start, and IsNormalEnd is cleared until playback ends.
	        FastEnd();
		}
      void   ButtonSlot(UIButton btnNode)
	  {
		  if (!string.IsNullOrEmpty(btnNode.solt))
		  {
			  btnNode.Tick ();
	    foreach (Node node in children)
		{
			// Slot views whose tag matches the button's solt are ticked and re-parented under the
			// button's display object.
			if (node is IViewSolt &&node.tag==btnNode.solt)
			{
			node.Tick();
			(node as ViewNode).displayObject.transform.SetParent(btnNode.displayObject.transform);
			}
		}
		  }
	  }
		void OnClickHandler (Node targetNode)
		{
			if (delegateActionNode != null) {
				delegateActionNode.Reset ();
			}
			// The "replay" button reruns the main audio. Any other button runs its first child, so
			// such a button must have at least one child.
			if (targetNode.tag == REPLAY) {
				delegateActionNode = playNode;
			} else {
				delegateActionNode = targetNode.children [0];
			}
			delegateActionNode.Reset ();
		    UIButton choiceButton = targetNode as UIButton;
			if (!string.IsNullOrEmpty(choiceButton.solt)){
		    foreach (Node node in children)
		    {
				if (node is IViewSolt && node.tag == choiceButton.solt)
			    {
				(node as IViewSolt).ChangeSoltState(0);
			    }
		    }
			}
			// Page turning stays off until OnUpdate sees the delegate succeed.
			ARReadController.Instance.ReadEventActive (GlobalVars.EVENT_PAGETURN, false);
			mReadEventActive = false;
			// A click during the countdown sets startTime to -1, which pauses it. OnUpdate
			// restarts it once the new delegate succeeds.
			if (checkTimeOut) {
				startTime = -1;
			}
		}

	
		public override void Reset ()
		{
			base.Reset ();
			delegateActionNode = null;
			playEnd = false;
			checkTimeOut = false;
		}
		protected override Status OnUpdate ()
		{
			if (!playEnd) {
				playNode.Tick ();
				Status playStatus = playNode.getStatus ();
				playEnd = (playStatus == Status.Success);
				if (playEnd) {
				   //快速播放模式下直接在这里把节点结束掉
				  if (GlobalVars.GetNewQualityType())
				    {
					 GlobalVars.IsNormalEnd = true;       
				    }
				    // The countdown is armed only when OnPageReadComplete returns true.
				    if (ARPagesController.Instance.OnPageReadComplete (false)) {
					    checkTimeOut = true;
					    startTime = Time.time;
				     }
				    if (slotButton != null)
				    {
					ButtonSlot (slotButton);
				    }
					OnPlayExit ();
				}
			} else {
				if (delegateActionNode != null) {
					delegateActionNode.Tick ();
					if(!mReadEventActive && delegateActionNode.getStatus() == Status.Success) {
						mReadEventActive=true;
						ARReadController.Instance.ReadEventActive (GlobalVars.EVENT_PAGETURN, true);
					}
					if (checkTimeOut && startTime == -1 && delegateActionNode.getStatus() == Status.Success) {
						startTime = Time.time;
						Debug.LogError ("===============");
					}
				}
				// With timeOut 5 and startTime 12.0, at Time.time 17.1 the elapsed time is 5.1, so
				// the node ends. A startTime of -1 means no countdown is running.
				if (startTime > 0 && ElapsedTime > timeOut) {
					startTime = -1;
					this.Destroy ();
					return Status.Success;
				}
				foreach (Node node in this.children) {
					node.Tick ();
				}
			}
			return Status.Running;
		}

		public override void Destroy ()
		{
			// The page is marked complete only if the main audio had finished.
			if (playEnd) {
				ARPagesController.Instance.CurrSection.pagesNode.CurrPageComplete ();
			}
			base.Destroy ();
		}

		public void OnPlayEnter ()
		{
			
		}

		public void OnPlayScore (bool pass)
		{
			
		}

		public void OnPlayExit ()
		{
		
			// When GetNewQualityType() is false, STEP_COMPLETE is dispatched with flag. Otherwise
			// the next stage starts only if IsNormalEnd was set when playback ended.
			if (!GlobalVars.GetNewQualityType()) {
				ARReadController.Instance.DispatchEvent (ReadEvent.STEP_COMPLETE, this.flag);
			} else {
				if (GlobalVars.IsNormalEnd)
				{
					StageProcessView.Instance.NewTypeGoNextStage();
				
				}
			}
		}

		// 快速播放过程 防止出现步骤错乱 直接把如下几步做下
		void FastEnd ()
		{
			if (GlobalVars.GetNewQualityType()) {
				GlobalVars.IsNormalEnd = false;
				ARPagesController.Instance.OnPageReadComplete (false);
				ARReadController.Instance.DispatchEvent (ReadEvent.STEP_COMPLETE, this.flag);
				if (isLast) {
					StageProcessView.Instance.HandImgState (true);
				}
			}
		}

		float ElapsedTime {
			get {
				return Time.time - startTime;
			}
		}

		private static readonly string REPLAY = "replay";
	}
}
