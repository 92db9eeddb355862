/*
 * Implements a multiple-choice step and a helper that presents its options. Select ticks its
 * children until OnSelect records the picked node, compares its numeric tag with answer, scores
 * the result and looks up the success or failure event by tag. It then waits for the picked node
 * and, if there is one, the event. Options stay locked while a pick is playing out and unlock when
 * it finishes. SelectObserver, a sibling of the options, finds them and the "topic" node, then
 * waits or plays the options one by one, repeating after delay seconds until a selection exists.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace BookReader
{
    public class Select: Node, IReadSelect, IPlay
    {
		public int answer = -1;
		public int score;
		public string onSuccess;
		public string onFail;

		/// <summary>
		/// Becomes false when a child is an ARButton: the ARButtons above this node are then hidden
		/// instead of using the mask button, and Reset undoes whichever of the two was chosen.
		/// </summary>
		private bool enableMask = true;
		private bool success;
		internal Node lastSelectNode;
		/// <summary>
		/// Event looked up by onSuccess or onFail on each selection; null when the tag yields no
		/// Event, and then the picked node's status decides alone.
		/// </summary>
		private Event eventNode;
		private bool eventStarted;
		private bool selectDisabled;

		private float mScoreStartTime;

		public Select() {}

		protected override void OnStart ()
		{
			base.OnStart();
            foreach(Node child in children)
            {
                if(child is ARButton)
                {
                    enableMask = false;
                    SetUpperARButtonVisible(false);
                    break;
                }
            }
			DebugLogManager.DebugInfo("Select enable mask = " + enableMask);
			ARReadController.Instance.EnableMaskButton(enableMask);
			OnPlayEnter ();
		}

        protected void SetUpperARButtonVisible(bool b)
        {
			DebugLogManager.DebugInfo("SetUpperARButtonVisible b = " + b);
            ARPagesController.Instance.pageTree.UpperNodesAction(this, (Node node) =>
            {
                if(node is ARButton)
                {
                    (node as ARButton).SetVisible(b);
                }
            });
        }

		/// <summary>
		/// Before a correct pick every child is ticked and the result is Running if any child is;
		/// after a correct pick only the picked node is ticked.
		/// </summary>
		protected override Status OnUpdate ()
		{
			Status status = Status.Success;
			if(!success)
			{
				foreach(Node child in children)
				{
					if(child.Tick() == Status.Running)
					{
						status = Status.Running;
					}
				}
				// Locked options unlock once the picked node has succeeded and its event, if any,
				// has succeeded too, which lets the user pick again after a wrong choice.
				if(selectDisabled && (lastSelectNode != null && lastSelectNode.getStatus() == Status.Success))
				{
					if(eventNode == null)
					{
						SetDisabled(false);
					}
					else
					{
						if(eventNode.status == Status.Success)
						{
							SetDisabled(false);
						}
					}
				}
			}
			else
			{
				status = lastSelectNode.Tick();
			}

			// Only after a correct pick does the event's Success end the step.
			if(eventNode != null && eventStarted && success)
			{
				status = eventNode.status;
				if(status == Status.Success)
				{
					OnPlayExit ();
					return status;
				}
			}

			// The event is switched on once per selection, after the picked node finishes;
			// eventStarted is cleared again in OnSelect.
			if(lastSelectNode != null && lastSelectNode.getStatus() == Status.Success && eventNode != null && !eventStarted)
			{
				eventNode.SetActive(true);
				DebugLogManager.DebugInfo("============" + eventNode.tag);
				eventStarted = true;
			}
			// While an event exists the step finishes only through the success branch above.
			return eventNode == null ? status : Status.Running;
		}

		public void OnSelect (Node selectNode)
		{
			lastSelectNode = selectNode;
			// The picked node's tag must be an integer string or Int32.Parse throws; tag "2" with
			// answer 2 sets success and chooses onSuccess.
			int select = Int32.Parse(selectNode.tag);
			success = select == answer;
			DebugLogManager.DebugInfo("OnSelect = " + select + " success = " +success + " answer = " + answer);
			eventNode = ARReadController.Instance.GetReadEventByTag(success ? onSuccess : onFail) as Event;
			eventStarted = false;

			OnPlayScore (success);
			// Options are locked only when answer is positive; with the default -1 every pick
			// leaves them enabled.
			if(answer > 0)
			{
				SetDisabled(true);
			}
		}

		public Node GetSelect ()
		{
			return lastSelectNode;
		}

		public override void Reset ()
		{
			base.Reset();
			foreach(Node child in children) 
			{
				child.Destroy();
			}
			lastSelectNode = null;
			success = false;

			if(!enableMask)
			{
                SetUpperARButtonVisible(true);
			}
			else
			{
				ARReadController.Instance.EnableMaskButton(false);
			}
		}

		public override string ToString() 
		{
			return "<Select> answer=" + answer;
		}

		private void SetDisabled(bool disabled)
		{
			foreach(Node child in children)
			{
				if(child is IReadDisabled)
				{
					(child as IReadDisabled).SetDisabled(disabled);
				}
			}
			selectDisabled = disabled;
			DebugLogManager.DebugInfo("selectDisabled = " + selectDisabled);
		}

		public void OnPlayEnter (){
			mScoreStartTime = Time.time;
		}

		public void OnPlayScore (bool passed){
			float elapsedTime = Time.time - mScoreStartTime;
			// Half the child count, rounded down by integer division: 4 or 5 children both give
			// "2".
			int chance = children.Count / 2;
			ARReadController.Instance.DispatchScoreEvent (NodeName, elapsedTime, passed, "" + chance);
		}

		public void OnPlayExit ()
		{
			ARReadController.Instance.DispatchEvent (ReadEvent.STEP_COMPLETE, flag);
		}
	}

	public class SelectObserver: Node
	{
		/// <summary>
		/// Seconds to wait, after the options finish (mode 1) or the topic ends (mode 0), before
		/// the topic is reset and the cycle starts again.
		/// </summary>
		public float delay = 8.0f;
		public int mode; // 1轮播
		/// <summary>
		/// -1 plays each option's whole child list. Otherwise only the first optionLenth children
		/// play, and the value shrinks to the smallest child count met so far: 3 meeting an option
		/// of 2 children becomes 2 for the rest.
		/// </summary>
		public int optionLenth = -1;

		private Node topicNode;
		private System.Collections.Generic.List<IReadInput> optionNodes;
		private IReadSelect mSelectNode;

		private float startTime;
		/// <summary>
		/// Walks optionNodes in order; it is replaced by a fresh enumerator to restart from the
		/// first option.
		/// </summary>
		private System.Collections.Generic.List<IReadInput>.Enumerator currentOptionChild;
		private Node playDelegateNode;

		public SelectObserver() {}

		protected override void OnStart ()
		{
			base.OnStart();

			optionNodes = new System.Collections.Generic.List<IReadInput>();
			// The parent is expected to be an IReadSelect and to hold a child tagged "topic",
			// since OnUpdate calls both directly.
			Node parent = ARPagesController.Instance.pageTree.GetParentNode(this);
			mSelectNode = parent as IReadSelect;
			foreach(Node child in parent.children) 
			{
				if(child is IReadInput)
				{
					optionNodes.Add((child as IReadInput));
				}
				else
				{
					if(child.tag == "topic")
					{
						topicNode = child;
					}
				}
			}

			currentOptionChild = optionNodes.GetEnumerator();
			if(mode == 1)
			{
				PlayNextOption();
			}

			lastStatus = Status.Running;
		}
			

		protected override Status OnUpdate ()
		{
			if(mSelectNode.GetSelect() != null)
			{
				return Status.Success;
			}
			// Nothing advances until the topic has succeeded; startTime 0 means the delay
			// countdown is not running.
			if(topicNode.getStatus() == Status.Success && startTime == 0.0f)
			{
				if(mode == 0)
				{
					startTime = Time.time;
				}
				else
				{
					if(playDelegateNode != null)
					{
                        // An empty tag marks an option not yet started. It is tagged "run", and
                        // the option's display scales to 1.5 and back (two yoyo loops of 0.2 s)
                        // while its children play.
                        if(string.IsNullOrEmpty(playDelegateNode.tag))
                        {
                            playDelegateNode.tag = "run";
                            RectTransform rect = (currentOptionChild.Current as SuperViewNode).displayObject.GetComponent<RectTransform>();
                            rect.DOScale(1.5f, 0.2f).SetLoops(2, LoopType.Yoyo);
                        }
						playDelegateNode.Tick();
						if(playDelegateNode.getStatus() == Status.Success)
						{
							playDelegateNode.Reset();
							// When no option is left the delay countdown starts, and option
							// playback stops until the cycle restarts.
							if(!PlayNextOption())
							{
								playDelegateNode = null;
								startTime = Time.time;
							}
						}
					}
				}
			}

			// After delay seconds the topic is reset and the enumerator rewound, so the question
			// is presented again; in mode 1 the first option is queued at once.
			if(startTime > 0.0f && ElapsedTime > delay )
			{
				topicNode.Reset();
				currentOptionChild = optionNodes.GetEnumerator();
				if(mode == 1)
				{
					PlayNextOption();
				}
				startTime = 0.0f;
			}
			return lastStatus;
		}

        /// <summary>
        /// 播放下一套选项，true，接着播放，false，播放完毕
        /// </summary>
        /// <returns></returns>
		private bool PlayNextOption()
		{
			if (currentOptionChild.MoveNext())
			{
				SuperViewNode node = currentOptionChild.Current as SuperViewNode;
				DebugLogManager.DebugInfo("PlayNextOption Node = " + node.tag);
				// Option mode 0 runs the option's children together; any other mode runs them in
				// order.
				if(node.mode == 0)
				{
					playDelegateNode = new Parallel();
				}
				else
				{
					playDelegateNode = new Sequence();
				}
				if(optionLenth == -1)
				{
					playDelegateNode.children = node.children;
				}
				else
				{
					optionLenth = Mathf.Min (optionLenth,node.children.Count);
					playDelegateNode.children = node.children.GetRange(0,optionLenth);
				}
				playDelegateNode.Reset();
				return true;
			}
            else
            {
                return false;
            }
		}

		private float ElapsedTime
		{
			get
			{
				return Time.time - startTime;
			}
		}
	}
}
