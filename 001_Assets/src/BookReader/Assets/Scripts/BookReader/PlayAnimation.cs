/*
 * PlayAnimation drives an Animation3D model found by reftag, first in the page tree and then in
 * the book tree. OnStart either only shows or hides the model (when clip is empty), or plays the
 * clip mapped through animName and records its length in duration. SetAudio can raise duration to
 * the audio clip's length. OnUpdate hands over to the base node once duration has passed. In read
 * mode 1 with an endClip, Destroy plays the end clip and defers teardown. Whichever comes first,
 * OnUpdate past endDelay or the TimeOut callback, then destroys the base node and sets readMode
 * back to 0.
 */
using UnityEngine;

namespace BookReader
{
    public class PlayAnimation : SuperViewNode
    {
        public string reftag;
        public string clip;
        public int visible = 1;

        public float delay;
        public float endDelay;
        public string audio;
        public string endClip = string.Empty;
        public string defaultAudio { get; private set; }

        private Animation anim;
        private float duration;
        private float startTime;
        private bool IsDestroy = false;

        private Animation3D refObj;

        public PlayAnimation()
        {
        }

        public override void OnInit()
        {
            base.OnInit();
            defaultAudio = audio;
        }

        protected override void OnStart()
        {
            DebugLogManager.DebugInfo("PlayAnimation OnStart clip=" + clip);
            //本页的模型（各页可有同tag的模型），没有时为绘本级的
            refObj = (ARPagesController.Instance.pageTree.GetNodeByTag(reftag) ?? ARReadController.Instance.bookTree.GetNodeByTag(reftag)) as Animation3D;
            duration = 0;

            if (refObj != null)
            {
                if (string.IsNullOrEmpty(clip))
                {
                    // visible 1 shows the model and any other value hides it; the early return
                    // also skips the audio.
                    refObj.displayObject.SetActive(visible == 1);
                    return;
                }
                anim = refObj.anim;
                //3d模型
                refObj.visible = true;
                refObj.displayObject.SetActive(true);
                // duration was just reset to 0, so this is the clip length; the audio callback may
                // raise it, e.g. a 2.0s clip with 3.5s audio gives 3.5s.
                duration = Mathf.Max(anim.GetClip(animName).length, duration);
                startTime = Time.time;
                anim.Play(animName);
            }
            else
            {
                DebugLogManager.DebugInfo("模型没有找到");
            }

            if (!string.IsNullOrEmpty(audio))
            {
                SetAudio(audio);
            }
        }

        public void SetAudio(string src)
        {
            ARPagesController.Instance.PlayAudio(src, (audioClip) =>
            {
                duration = Mathf.Max(audioClip.length, duration);
            });
        }

        protected override Status OnUpdate()
        {
            // After delay seconds the base update also runs while no teardown is pending; its
            // result is not used here.
            if (delay > 0 && ElapsedTime > delay && !IsDestroy)
            {
                base.OnUpdate();
            }

            // Both teardown paths check and clear IsDestroy, so the base Destroy runs only once.
            if (endDelay > 0 && ElapsedTime > endDelay && IsDestroy)
            {
                base.Destroy();
                IsDestroy = false;
                GlobalVars.currReadBook.readMode = 0;
                return Status.Success;
            }

            if (anim != null)
            {
                // For example, with startTime 10 and duration 3.5, the base result is returned
                // from t=13.5 on.
                if (ElapsedTime > duration)
                {
                    return base.OnUpdate();
                }
            }

            return Status.Running;
        }

        public override void Destroy()
        {
            DebugLogManager.DebugInfo("readMode=" + GlobalVars.currReadBook.readMode);
            if (GlobalVars.currReadBook.readMode == 1)
            {
                if (!string.IsNullOrEmpty(endClip))
                {
                    //离开页面时本页的模型随页移除：模型还在才播结束动画；离开的页面不再Tick，endDelay后按时结束
                    if (refObj != null && refObj.displayObject != null)
                    {
                        // startTime is restarted, so endDelay in OnUpdate is counted from the
                        // start of the end clip.
                        duration = refObj.anim.GetClip(endClip).length;
                        startTime = Time.time;
                        refObj.anim.Play(endClip);
                    }
                    IsDestroy = true;
                    TimeOut(endDelay, EndClipOver);
                }
                else
                {
                    base.Destroy();
                }
            }
            else
            {
                base.Destroy();
            }
        }


        private void EndClipOver()
        {
            if (IsDestroy)
            {
                base.Destroy();
                IsDestroy = false;
                GlobalVars.currReadBook.readMode = 0;
            }
        }

        //注意:大雁鹭动画名称不能随便改动,根据clip查找对应的动画名称
        //开心 -》 success
        //伤心 -》 fail
        //举手 -》 raisehands
        //手自然下垂 -》 putdown
        public string animName
        {
            get
            {
                // These clip names are mapped to fixed animation names; any other clip is used as
                // the animation name directly.
                if (clip == "success")
                {
                    return GlobalVars.DAYANLU_SUCCESS;
                }
                else if (clip == "fail")
                {
                    return GlobalVars.DAYANLU_NO;
                }
                else if (clip == "raisehands")
                {
                    return GlobalVars.DAYANLU_RAISEHAND;
                }
                else if (clip == "putdown")
                {
                    return GlobalVars.DAYANLU_PUTDOWN;
                }

                return clip;
            }
        }

        public override void Reset()
        {
            base.Reset();
            // A node with visible 0 hides the model again on reset.
            if (visible == 0 && refObj != null)
            {
                refObj.visible = false;
                refObj.displayObject.SetActive(false);
            }
        }

        private float ElapsedTime { get { return Time.time - startTime; } }
    }

}
