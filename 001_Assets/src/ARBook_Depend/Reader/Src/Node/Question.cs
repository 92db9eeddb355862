/*
 * Asks a spoken question and waits for the right answer. OnStart opens the question panel with the
 * title and plays the prompt audio. Each clip played is remembered in currPlayAudio, and its start
 * time and length arrive in the playback callback. Once the clip has run out, OnUpdate acts on
 * which clip it was: after the prompt the view starts voice input, after the right-answer clip the
 * score is sent and the step completes, and after the wrong-answer clip readCount grows and the
 * prompt plays again. Clearing IsRun from outside also ends the step.
 */
using System;
using UnityEngine;

namespace BookReader
{
    public class Question:Node,IPlay
    {
		public string title;
        public string answer;
        public string audio;
		public string rightAudio;
		public string wrongAudio;

		private string currPlayAudio;
		/// <summary>
		/// 0 means no clip is being timed; it is set in the audio callback and zeroed once the
		/// clip's end is handled, so each clip triggers one action.
		/// </summary>
		private float startTime;
		private float duration;
		private QuestionView questionView;
		public int readCount;

		private float mScoreStartTime;


		public Question() {}

		public bool IsRun = true;    
        
		protected override void OnStart ()
		{
			Debug.Log ("Question OnStart");

			Singleton<PanelManager>.Instance.OpenPanel(PanelManager.EPanel._EnumPanelQuestionView, true,false,false);
			questionView = ResManager.GetInstance().GetCompentForID<QuestionView>(PanelManager.EPanel._EnumPanelQuestionView);

			// "&nbsp;" entities in the title are turned into plain spaces before display.
			if (title.Contains ("&nbsp;")) 
			{
				title = title.Replace ("&nbsp;"," ");
			}

			questionView.SetInfo (this,title);
			PlayTipsAudio (audio);
			readCount = 0;
			IsRun = true;

		}

		private void PlayTipsAudio(string source)
		{
			currPlayAudio = source;
			ARPagesController.Instance.PlayAudio(source, (audioClip)=> {
				startTime = Time.time;
				duration = audioClip.length;
			});
		}

		protected override Status OnUpdate ()
		{
			if(startTime > 0.0f && ElapsedTime > duration )
			{
				startTime = 0.0f;
				// Clips are matched by string equality in this order, so if audio equals
				// rightAudio the prompt branch wins.
				if(currPlayAudio == audio)
				{
					questionView.StartVoice();
				}
				else if(currPlayAudio == rightAudio)
				{
					OnPlayScore (true);
					OnPlayExit ();
					return Status.Success;
				}
				else if(currPlayAudio == wrongAudio)
				{
					Debug.Log ("wrong");
					readCount ++;
					PlayTipsAudio (audio);
				}
			}

			// Once IsRun is false, OnPlayExit runs and Success is returned on every tick that
			// reaches here, until Reset sets it back.
			if (!IsRun)
			{
				OnPlayExit ();
			}
			return IsRun ? Status.Running : Status.Success;
		}

		private float ElapsedTime
		{
			get
			{
				return Time.time - startTime;
			}
		}

		public void PlayAudio()
		{
			PlayTipsAudio (audio);
		}

		public void PlayRightAudio()
		{
			PlayTipsAudio (rightAudio);
		}

		public void PlayWrongAudio()
		{
			PlayTipsAudio (wrongAudio);
		}

		public override void Reset ()
		{
			Debug.Log("Voice Reset");
			IsRun = true;
			base.Reset();
			Singleton<PanelManager>.Instance.ClosePanel(PanelManager.EPanel._EnumPanelQuestionView);
		}

		public override void Destroy ()
		{
			Debug.Log("Voice Destroy");
			IsRun = true;
			Singleton<PanelManager>.Instance.ClosePanel(PanelManager.EPanel._EnumPanelQuestionView);
			base.Destroy ();
		}

		public void OnPlayEnter ()
		{
			mScoreStartTime = Time.time;
		}

		public void OnPlayScore (bool passed)
		{
			float elapsedTime = Time.time - mScoreStartTime;
			// readCount, the number of wrong-answer clips finished, is sent as the chance string;
			// two wrong tries then a right one send "2".
			string chance = readCount.ToString();
			ARReadController.Instance.DispatchScoreEvent (NodeName, elapsedTime, passed, chance);
		}

		public void OnPlayExit ()
		{
			ARReadController.Instance.DispatchEvent (ReadEvent.STEP_COMPLETE, flag);
		}
	}
}
