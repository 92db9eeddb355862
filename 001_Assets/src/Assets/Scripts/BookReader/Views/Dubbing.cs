/*
 * Drives a read-aloud exercise: it plays prompts and the book's audio, starts speech recognition,
 * and plays a feedback clip for the score. Audio is sequenced through currPlayAudio, startTime and
 * duration: PlayTipsAudio names the clip, the load callback starts the timer, and OnUpdate picks
 * the next step from whichever clip just ended. The chain is the start prompt (only the first time
 * DubbingModel is used), then the book audio, the recording prompt, and recording through the
 * view. The recognizer's result goes to the view, which returns a score through EndCallBack.
 * OnUpdate always returns Running, so the node never finishes on its own.
 */
using UnityEngine;
using DG.Tweening;

namespace BookReader
{
    public class Dubbing : Node
    {
        public string answer;
        public string audio;

        public int type = 1;
        public float rate = 1;


		private float duration = 0;
        private string currPlayAudio = null;
        /// <summary>
        /// Stays 0 while no clip is timed and is set only once the clip is loaded, so OnUpdate
        /// never acts on a clip that is still loading.
        /// </summary>
        private float startTime = 0;
        private DubbingView dubbingView;

        private bool isRun = true;
        private bool IsStartDubbing;
        public bool IsNodeSuccess = false;

        public string startPromptAudio= "dubbingstart.mp3";
        public string dubbingPromptAudio = "dubbingprompt.mp3";

        public string excellentAudio = "excellent.mp3";
        public string goodAudio = "good.mp3";
        public string nogoodAudio = "nogood.mp3";

        public float timeOut = 5.0f;

        public Dubbing()
        {
        }

        public override void OnInit()
        {
            base.OnInit();
            // Clears any handler left by an earlier node; OnStart installs this node's own
            // handler.
            RecognizeVoice.Instance.callback = null;
        }

        protected override void OnStart()
        {
            // Turns non-breaking space entities into plain spaces before the text is shown and
            // passed to recognition.
            answer=answer.Replace("&nbsp;", " ");
            DebugLogManager.DebugInfo("Dubbing answer=" + answer);
            RecognizeVoice.Instance.callback = OnCallback;
            IsStartDubbing = false;
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.DubbingUI, false, false, true);
            dubbingView = ResManager.GetInstance().GetCompentForID<DubbingView>((int)ModuleID.DubbingUI);
            dubbingView.SetInfo(answer, this);
            // The start prompt plays only once per DubbingModel lifetime; later nodes go straight
            // to the book audio.
            if (!Singleton<DubbingModel>.Instance.IsInit)
            {
                Singleton<DubbingModel>.Instance.IsInit = true;
                Debug.Log("播放开始提示音频");
                PlayTipsAudio(startPromptAudio);
            }
            else
            {
                Debug.Log("提示音播放完成==播放原内容音频");
                dubbingView.PlayBookContent();
                PlayTipsAudio(audio);
            }

        }

        void PlayTipsAudio(string source)
        {
            currPlayAudio = source;
            ARPagesController.Instance.PlayAudio(source, delegate (AudioClip audioClip)
            {
                startTime = Time.time;
                duration = audioClip.length;
            });
        }


        void StarRecord()
        {
            Debug.Log("启动语音识别");
            IsStartDubbing = true;
            RecognizeVoice.Instance.StarRecord(type, answer, rate);
            dubbingView.nodeCallback = delegate(int re) {
                isRun =false;
            };
        }

        /// <param name="status">0匹配成功</param>
        public void OnCallback(int status, string str)
        {
            Debug.Log("录音结果回调：" + str);
            // Only a status 0 result that arrives while recording is accepted; clearing
            // IsStartDubbing drops any further results for the same take.
            if (status == 0 && IsStartDubbing)
            {
                RecognizeVoice.Instance.GetAudioPermission();
                IsStartDubbing = false;
                dubbingView.DubbingEnd(str);
            }
        }

		public void EndCallBack(int score)
        {
            // Scores 60–89 play the good clip and 90–100 the excellent clip; anything else,
            // including values above 100, plays the nogood clip. For example, 75 gives good and 59
            // gives nogood.
            if (score >= 60 && score <= 89)
            {
                PlayTipsAudio(goodAudio);
            }
            else if (score >= 90 && score <= 100)
            {
                PlayTipsAudio(excellentAudio);
            }
            else
            {
                PlayTipsAudio(nogoodAudio);
            }
        }

        protected override Status OnUpdate()
        {
            if (startTime > 0f && ElapsedTime > duration)
            {
                // Cleared before branching so that each finished clip is handled only once.
                startTime = 0f;
                if (currPlayAudio== startPromptAudio)
                {
                    Debug.Log("提示音播放完成==播放原内容音频");
                    dubbingView.PlayBookContent();
                    PlayTipsAudio(audio);
                }
                else if (currPlayAudio==audio)
                {
                    Debug.Log("内容音频播放完成== 播放录音提示音频");
 					PlayTipsAudio(dubbingPromptAudio);
                }
                else if (currPlayAudio== dubbingPromptAudio)
                {
                    Debug.Log("录音提示音频播放完成");
                    dubbingView.DubbingPromptEnd(StarRecord);
                }
                else if (currPlayAudio == goodAudio|| currPlayAudio == excellentAudio || currPlayAudio == nogoodAudio)
                {
                    dubbingView.ScoreEnd();
                }

            }
            return Status.Running;
        }

        private float ElapsedTime
        {
            get
            {
                return Time.time - startTime;
            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void Destroy()
        {
            // Cleared first so that a recognizer result arriving during teardown is ignored.
            IsStartDubbing = false;
            Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingUI);
            RecognizeVoice.Instance.StopRrecord();
            RecognizeVoice.Instance.StopPlay();
            base.Destroy();
        }

        public void StopAudio()
        {
            ARPagesController.Instance.StopAudio();
            // Zeroing startTime keeps the end of the stopped clip from being handled before the
            // recording prompt starts.
            startTime = 0f;
            PlayTipsAudio(dubbingPromptAudio);
        }

        public void ReDubbing()
        {
            PlayTipsAudio(dubbingPromptAudio);
        }

        /// <summary>
        /// Resets the view and the recognizer and clears IsStartDubbing so that a late result is
        /// ignored, then replays the book audio, which leads back into the recording prompt.
        /// </summary>
        public void PlayBookAudio()
        {
            dubbingView.InitState();
            RecognizeVoice.Instance.StopRrecord();
            startTime = 0f;
            IsStartDubbing = false;
            dubbingView.PlayBookContent();
            PlayTipsAudio(audio);
        }

    }

}
