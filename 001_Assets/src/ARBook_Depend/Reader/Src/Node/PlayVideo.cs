/*
 * Runs a video as one step of the page's node tree. OnStart opens the player panel and starts
 * playback with a flag chosen from the quality setting and the clicked event's state. For normal
 * books it also attaches a controller panel to the same player. Progress arrives through OnEvent
 * as a numeric string, and OnUpdate turns the stored code into the node status, reporting step
 * completion on code 1. The isExit flag makes the teardown in OnExit (stop video, notify the AR
 * helper, close both panels) run once per start, whether reached from OnEvent or Reset.
 */
using DG.Tweening;
using UnityEngine;

namespace BookReader {
	public class PlayVideo : ViewNode, IPlay {
		public string src;
		public int skiptime;

		private PlayVideoView videoView;
		private PlayProcessView mControllerView;
		private VideoPlayerController mPlayerController;
		/// <summary>
		/// Cleared in OnStart and set by the first OnExit, so the later OnExit calls that OnEvent
		/// and Reset can both make return at once.
		/// </summary>
		private bool isExit;

		/// <summary>
		/// -1 while playing, 0 becomes Failure and 1 becomes Success in OnUpdate; only OnEvent
		/// writes it, and Reset puts it back to -1.
		/// </summary>
		int playStatus = -1;

		public PlayVideo() {
			NodeName = GetType().Name;
		}

		protected override void OnStart () {
			DebugLogManager.DebugInfo("PlayVideo OnStart URL = "+src);
			isExit = false;
			Singleton<PanelManager>.Instance.OpenPanel(PanelManager.EPanel._EnumPanelPlayerView, true,false,false);
			videoView = ResManager.GetInstance().GetCompentForID<PlayVideoView>(PanelManager.EPanel._EnumPanelPlayerView);

			// The shared panel's GameObject becomes this node's displayObject, and the view is
			// given this node.
			displayObject = videoView.gameObject;
			videoView.SetNode(this);
			videoView.PlayVideoEffect(startEffect, endEffect);

			// The third PlayVideo argument is chosen only under the new quality type: false when a
			// clicked event tag is set and its option state on the current page checks false, true
			// otherwise, including when the tag is "-1".
			if (!GlobalVars.GetNewQualityType ())
			{
				videoView.PlayVideo (src, skiptime);
			}
			else
			{
				if (ARReadController.Instance.CurClickEventTag != "-1")
				{
					if (!ARReadController.Instance.CheckEventOpentionState (ARPagesController.Instance.currPageIndex, ARReadController.Instance.CurClickEventTag))
					{
						videoView.PlayVideo (src, skiptime, false);
					} 
					else
					{
						videoView.PlayVideo (src, skiptime, true);
					}
				}
				else
				{
					videoView.PlayVideo (src, skiptime, true);
				}
			}

			// Only normal books get the controller panel; its controller wraps the same player the
			// view plays on, so seek and pause act on the running video.
			if(ARReadController.Instance.isNormalBook)
			{
				mPlayerController = new VideoPlayerController (videoView.videoPlayer);
				Singleton<PanelManager>.Instance.OpenPanel (PanelManager.EPanel._EnumPanelPlayerControllerView, true, false, false);
				mControllerView = ResManager.GetInstance ().GetCompentForID<PlayProcessView> (PanelManager.EPanel._EnumPanelPlayerControllerView);
                mControllerView.SetMediaPlayerController (mPlayerController);
			}
			FastEnd ();

		}

         
        protected override Status OnUpdate()
		{
			if (playStatus == 0)
			{
				return Status.Failure;
			}
			else if (playStatus == 1) 
			{
				OnPlayExit ();
				GlobalVars.IsNormalEnd = true;
				return Status.Success;
			} 
			else 
			{
				return Status.Running;
			}
		}

		public override void Destroy()
		{
			DebugLogManager.DebugInfo("PlayVideo Destroy");
			base.Destroy();
		}

		public override void OnEvent(object evtData)
		{
			// evtData must print as an integer, or int.Parse throws. A 1 tears the view down here,
			// and the next OnUpdate then reports Success and dispatches step completion.
			playStatus = int.Parse(evtData.ToString());
			if (playStatus == 1)
			{
				OnExit();
			}
		}

		public override void Reset()
		{
			DebugLogManager.DebugInfo("PlayVideo Reset");
			base.Reset();
			// Clearing playStatus makes the next tick report Running; OnExit still does nothing if
			// this start has already torn down.
			playStatus = -1;
			OnExit();
		}

		protected override void OnExit ()
		{
			if (isExit)
				return;
			isExit = true;
			if(videoView != null)
			{	
				videoView.StopVideo();
			}
			DebugLogManager.DebugInfo("PlayVideo OnExit->VideoPlayerExit");
			VoidAR.GetInstance().helper.VideoPlayerExit();
			Singleton<PanelManager>.Instance.ClosePanel(PanelManager.EPanel._EnumPanelPlayerView);
			Singleton<PanelManager>.Instance.ClosePanel (PanelManager.EPanel._EnumPanelPlayerControllerView);
		}

		public void OnPlayEnter() {}

		public void OnPlayScore(bool pass){}

		public void OnPlayExit() {
			 ARReadController.Instance.DispatchEvent (ReadEvent.STEP_COMPLETE, flag);
		}

		/// <summary>
		/// When the video read type is set, the page is marked read as soon as playback starts,
		/// with IsNormalEnd false, rather than when the video ends.
		/// </summary>
		private void FastEnd()
		{
			if(GlobalVars.GetVideoReadType())
			{
				GlobalVars.IsNormalEnd = false;
				ARPagesController.Instance.OnPageReadComplete (false);
			}
		}

        /// <summary>
        /// Adapts the player to the controller panel's interface. The player reports duration and
        /// position in milliseconds, which the getters scale to seconds (90000 becomes 90.0), while
        /// the Seek setter hands its value to SeekTo unchanged. Play and Pause forward the call and
        /// always return false.
        /// </summary>
        public class VideoPlayerController : IMediaPlayerController
        {
            float mDuration;
            VoidVideoPlayer vPlayer;

            public VideoPlayerController (VoidVideoPlayer player)
            {
                vPlayer = player;
            }

            public float Duration
            {
                get
                {
                    return vPlayer.duration * 0.001f;
                }
            }

            public bool Play ()
            {
                vPlayer.Play ();
                return false;
            }

            public bool Pause ()
            {
                vPlayer.Pause ();
                return false;
            }

            public float Seek
            {
                get
                {
                    return vPlayer.seek * 0.001f;
                }

                set
                {
                    vPlayer.SeekTo (value);
                }
            }

            public bool isPlaying
            {
                get
                {
                    return vPlayer.isPlaying;
                }
            }

        }

	}
}
