/*
 * PlayAudio plays one narration clip through the page's shared AudioSource and succeeds when the
 * clip ends. OnStart picks src or cnsrc from the language settings and forces mode 1 for normal
 * books. In mode 1 it opens PlayProcessUI with an AudioPlayerController so the user can pause and
 * seek. The end is judged by AudioSource.time in mode 1 and by elapsed time otherwise. When it
 * ends, a node tagged "pk" tells the enclosing PKSelect that its time is up. OnStop, Destroy and
 * Reset stop the shared source only if it still holds this node's clip.
 */
using UnityEngine;

namespace BookReader
{

    public class PlayAudio : Node
    {

        //播放器二级界面
        public class AudioPlayerController : IMediaPlayerController
        {
            private float mDuration;
            private AudioClip mAudioClip;
            private AudioSource mAudioSource;

            public AudioPlayerController()
            {
                mAudioSource = ARPagesController.Instance.GetAudioSource();
                mAudioSource.time = 0.0f;
            }

            /// <summary>
            /// SetAudioClip must have been called before Duration is read.
            /// </summary>
            public float Duration { get { return mAudioClip.length; } }

            public void SetAudioClip(AudioClip audioClip)
            {
                mAudioClip = audioClip;
            }


            public bool Play()
            {
                // Play only resumes this clip when it is loaded and not already playing.
                if (mAudioSource.clip == mAudioClip && !mAudioSource.isPlaying)
                {
                    mAudioSource.Play();
                    return true;
                }
                return false;
            }

            public bool Pause()
            {
                if (mAudioSource.clip == mAudioClip && mAudioSource.isPlaying)
                {
                    mAudioSource.Pause();
                    return true;
                }
                return false;
            }

            public float Seek
            {
                // When another clip is loaded, reading Seek returns 0 and setting it does nothing.
                get { return mAudioSource.clip == mAudioClip ? mAudioSource.time : 0; }
                set { if (mAudioSource.clip == mAudioClip) mAudioSource.time = value; }
            }

            public bool isPlaying
            {
                get { return mAudioSource.isPlaying; }
            }
        }

        public string src;
        //0普通点读 1显示在二级页面
        public int mode = 0;
        //在播放备份音频的情况下 双语对应中文单语
        public string cnsrc = "-1";

        //local
        private string tempSrc;
        private bool isPlaying;
        private float duration;
        private AudioClip clip;

        private float startTime;

        private AudioPlayerController mAudioPlayerController;
        public AudioPlayerController playerController
        {
            get { return mAudioPlayerController; }
            private set { mAudioPlayerController = value; }
        }

        private PlayProcessView mView;
        private AudioSource mAudioSource;

        public PlayAudio()
        {

        }

        protected override void OnStart()
        {
            if (!GlobalVars.IsEnglishRead)
            {
                // Chinese reading of a bilingual book uses cnsrc (default "-1"); monolingual books
                // and English reading use src.
                if (GlobalVars.currReadBook.isBilingual)
                {//双语
                    tempSrc = cnsrc;
                }
                else
                {//单语
                    tempSrc = src;
                }
            }
            else
            {
                tempSrc = src;
            }

            DebugLogManager.DebugInfo("###PlayAudio start src=" + tempSrc);
            mAudioSource = ARPagesController.Instance.GetAudioSource();

            if (ARReadController.Instance.isNormalBook)
            {
                // Normal books always use the playback panel, whatever mode was configured.
                mode = 1;
            }

            ARPagesController.Instance.PlayAudio(tempSrc, (audioClip) =>
            {
                // All playback state is set in this callback; until it runs isPlaying is false and
                // OnUpdate keeps returning Running.
                duration = audioClip.length;
                isPlaying = true;
                startTime = Time.time;

                clip = audioClip;

                if (mode == 1)
                {
                    mAudioPlayerController = new AudioPlayerController();
                    mAudioPlayerController.SetAudioClip(audioClip);
                    Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.PlayProcessUI, true, false, false);
                    mView = ResManager.GetInstance().GetCompentForID<PlayProcessView>((int)ModuleID.PlayProcessUI);
                    mView.SetMediaPlayerController(mAudioPlayerController);
                }

                DebugLogManager.DebugInfo("audio play duration=" + duration + " startTime = " + startTime + "src = " + tempSrc);
            });

            // FastEnd runs right after playback is requested, not when it ends.
            FastEnd();
        }

        protected override Status OnUpdate()
        {
            if (mode == 1)
            {
                // This follows the source's own position, so pause and seek are respected; a 50s
                // clip counts as finished once the position passes 48s.
                if (isPlaying && mAudioSource.time / duration > 0.96f)
                {//需要精确一点
                    TellPKSelectTimeUp();
                    isPlaying = false;
                    GlobalVars.IsNormalEnd = true;
                    return Status.Success;
                }
            }
            else
            {
                // Here the end is measured from the callback's start time, so it does not account
                // for pauses.
                if (isPlaying && ElapsedTime > duration)
                {//只会生成一次
                    TellPKSelectTimeUp();
                    isPlaying = false;
                    GlobalVars.IsNormalEnd = true;
                    return Status.Success;
                } 
            }

            return Status.Running;
        }

        protected override void OnStop()
        {
            AudioSource source = ARPagesController.Instance.GetAudioSource();
            // The source is stopped only if this node started playback and the source still holds
            // its clip.
            if (isPlaying && source != null && source.clip == clip)
            {
                source.Stop();
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            OnStop();
        }

        public override void Reset()
        {
            base.Reset();
            OnStop();
            isPlaying = false;
        }


        private float ElapsedTime { get { return Time.time - startTime; } }


        //pk音频播放结束时通知所属的PK选择题
        private void TellPKSelectTimeUp()
        {
            // Only nodes tagged "pk" notify a PKSelect; the parent is checked first, then the
            // grandparent.
            if (tag == "pk")
            {
                Node parentNode = ARPagesController.Instance.pageTree.GetParentNode(this);
                if (parentNode is IReadPKSelect)
                {
                    (parentNode as PKSelect).OnTime();
                }
                else
                {
                    Node grandParentNode = ARPagesController.Instance.pageTree.GetParentNode(parentNode);
                    if (grandParentNode is IReadPKSelect)
                    {
                        (grandParentNode as PKSelect).OnTime();
                    }
                }
            }
        }

        private void FastEnd()
        {
            if (GlobalVars.GetAudioReadType())
            {//开发调试用
                // In that mode the page completes at once and IsNormalEnd is left false.
                GlobalVars.IsNormalEnd = false;
                ARPagesController.Instance.OnPageReadComplete(false);
            }
        }

    }
}
