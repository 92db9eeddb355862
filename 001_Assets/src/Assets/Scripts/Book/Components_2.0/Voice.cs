/*
 * Runs a read-aloud exercise as a behaviour-tree node. It chains prompt clips, records the child,
 * scores the speech and picks a feedback clip. PlayTipsAudio remembers which clip is playing and,
 * once the clip loads, stamps its start time and length. OnUpdate waits for that length to pass,
 * then picks the next step from the clip that just ended. Recognition results reach OnCallback,
 * the score panel answers through EndCallBack, and the panel's node callback decides whether to
 * finish or retry.
 */
using UnityEngine;

namespace BookReader
{
    public class Voice : Node, IPlay
    {
        private const int VoicePanelId = (int)ModuleID.VoiceUI;

        public int type = 1;

        public string answer;
        public float rate = 1.0f;
        private int score = 0;

        public string followAudio = "follow.mp3";
        public string againAudio = "again.mp3";
        public string audio;
        public string startAudio = "start.mp3";

        public string excellentAudio = "excellent.mp3";
        public string goodAudio = "good.mp3";
        public string nogoodAudio = "nogood.mp3";

        //人机PK，有此输入-1跳过，否则不跳过
        public string PKRightAudio = "-1";
        public string PKWrongAudio = "-1";

        private float duration;
        private int readCount = 0;
        private string currPlayAudio;
        private bool isRun = true;
        private float startTime = 0;
        private int audioIndex;
        private int audioLenght;
        private string[] audioStr;
        private VoiceView voiceView;

        public Voice()
        {

        }

        public override void OnInit()
        {
            base.OnInit();

            // Clears any handler left on the shared recognizer, so results go nowhere until
            // OnStart installs this node's OnCallback.
            RecognizeVoice.Instance.callback = null;
        }

        protected override void OnStart()
        {
            readCount = 0;

            answer = answer.Replace("&nbsp;", " ");
            DebugLogManager.DebugInfo("Voice answer=" + answer);
            RecognizeVoice.Instance.callback = OnCallback;
            PlayTipsAudio(followAudio);
        }

        private void PlayTipsAudio(string source)
        {
            currPlayAudio = source;
            ARPagesController.Instance.PlayAudio(source, delegate (AudioClip audioClip)
            {
                // startTime stays at zero until the clip has loaded, so OnUpdate does not advance
                // the sequence while a clip is still being fetched.
                startTime = Time.time;
                duration = audioClip.length;
            });
        }

        private void StarRecord()
        {
            DebugLogManager.DebugInfo("VoiceNode StarRecord");
            // Each attempt resets the score and counts the read. Nothing sets startTime here, so
            // OnUpdate stays idle during recording until a callback plays another clip.
            score = 0;
            readCount++;

            Singleton<PanelManager>.Instance.OpenPanel(VoicePanelId, true, false, false);
            voiceView = ResManager.GetInstance().GetCompentForID<VoiceView>(VoicePanelId);
            voiceView.StartRecord();

            // A passing score or a second attempt finishes the node; otherwise againAudio restarts
            // the prompt chain.
            voiceView.nodeCallback = delegate (int re)
            {
                if (score>= 60 || readCount>=2)
                {
                    isRun = false;
                    OnPlayExit();
                }
                else
                {
                    startTime = Time.time;
                    DebugLogManager.DebugInfo("status=2 again");
                    PlayTipsAudio(againAudio);
                }
            };

            RecognizeVoice.Instance.StarRecord(type, answer,rate);
            OnPlayEnter();
        }

        private void OnCallback(int status, string str)
        {
            DebugLogManager.DebugInfo("voice oncallback");
            if (status == 0)
            {
                // Status 0 carries the score as decimal text, and int.Parse throws if it is not a
                // whole number.
                score = int.Parse(str);
                if (voiceView != null)
                {
                    voiceView.PlayRecord(null);
                }
            }

            if (status == 1)
            {
                // A second attempt below 60 is replaced by a random pass. Random.Range with int
                // bounds excludes the maximum, so a second-attempt 40 becomes something from 60 to
                // 69 and is reported as passed.
                if (score < 60 && readCount >= 2)
                {
                    score = Random.Range(60, 70);
                    OnPlayScore(score >= 60);
                }
                else//第一次，或第二次已及格
                {
                    OnPlayScore(score >= 60);
                }

                voiceView.ShowScore(score, EndCallBack);      
            }
        }
         
        private void EndCallBack(int score)
        {
            // Bands: 60–89 plays good, 90–100 plays excellent, and anything else (below 60 or
            // above 100) plays nogood and marks the view for another try. A PK clip other than
            // "-1" replaces the normal clip in its band.
            if (score>= 60 && score <= 89)
            {
                if (PKRightAudio!= "-1")
                {
                    PlayTipsAudio(PKRightAudio);
                }
                else
                {
                    PlayTipsAudio(goodAudio);
                }
            }
            else if (score>= 90 && score <= 100)
            {
                if (PKRightAudio != "-1")
                {
                    PlayTipsAudio(PKRightAudio);
                }
                else
                {
                    PlayTipsAudio(excellentAudio);
                }
            }
            else
            {
                voiceView.isAgain = true;
                if (PKWrongAudio!= "-1")
                {
                    PlayTipsAudio(PKWrongAudio);
                }
                else
                {
                    PlayTipsAudio(nogoodAudio);                  
                }
            }

           
           
        }

        protected override Status OnUpdate()
        {
            // Fires once per clip. startTime is zeroed before branching, so the next step waits
            // until the new clip loads and stamps it again.
            if (startTime > 0 && ElapsedTime > duration)
            {
                startTime = 0;
                
                // Chain order: follow, then the reading audio, then start, then recording; after a
                // fail, again leads back to follow. The start clip matches none of the named
                // branches and falls to the last one, which begins recording.
                if (currPlayAudio == followAudio) {                   
                    PlayTipsAudio(audio);
                }
               else if (currPlayAudio == againAudio)
                {
                    PlayTipsAudio(followAudio);
                }
                else if (currPlayAudio == audio)
                {
                    PlayTipsAudio(startAudio);
                }
                else if (currPlayAudio == goodAudio|| currPlayAudio == excellentAudio || currPlayAudio == PKRightAudio)
                {
                    // The node itself ends only in the node callback set in StarRecord, the single
                    // place that clears isRun.
                    voiceView.End();                    
                }
                else if (currPlayAudio == nogoodAudio|| currPlayAudio == PKWrongAudio)
                {
                    Singleton<PanelManager>.Instance.ClosePanel(VoicePanelId);
                    PlayTipsAudio(againAudio);                  
                }
                else
                {
                    StarRecord();
                }
            }
            return isRun?Status.Running:Status.Success;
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
            UnityEngine.Debug.Log("Voice Reset");
            // Re-arms isRun so a rerun reports Running again, then closes the voice panel.
            isRun = true;
            base.Reset();
            Singleton<PanelManager>.Instance.ClosePanel(VoicePanelId);
        }

        public override void Destroy()
        {
            UnityEngine.Debug.Log("Voice Destroy");
            isRun = true;
            Singleton<PanelManager>.Instance.ClosePanel(VoicePanelId);
            // Destroy also stops any recording and playback on the shared recognizer.
            RecognizeVoice.Instance.StopRrecord();
            RecognizeVoice.Instance.StopPlay();
            base.Destroy();
        }
        #region IPlay
        public void OnPlayEnter()
        {
            mScoreStartTime = Time.time;
        }

        public void OnPlayExit()
        {
            ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE, flag);
        }
        #endregion
        #region IScore
        private float mScoreStartTime = default(float);

        public void OnPlayScore(bool passed)
        {
            float time = Time.time - mScoreStartTime;
            // otherInfo is "attempts,score", for example "2,63" after a raised second attempt.
            string otherInfo = readCount + "," + score;
            ARReadController.Instance.DispatchScoreEvent(NodeName, time, passed, otherInfo + string.Empty);
        }

        #endregion
    }
}
