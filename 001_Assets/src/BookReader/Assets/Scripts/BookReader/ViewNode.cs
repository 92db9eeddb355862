using System;
using System.Collections;
using UnityEngine;

namespace BookReader {
    /// <summary>
    /// A reader node that shows something on the page (displayObject) at x, y (z for 3D).
    /// </summary>
    public class ViewNode : Node {
        public GameObject displayObject;
        public float x;
        public float y;
        public float z;
        public string center;
        public float duration;
        public string startEffect;
        public string endEffect;

        //the view node's own part is over (its duration ran out, or its effect ended); clearing it re-arms a node
        //that has ended (a chosen option tapped again): it goes on ticking without starting again
        protected bool stoped {
            get { return stopedFlag; }
            set { stopedFlag = value; if (!value) Resume(); }
        }
        private bool stopedFlag;

        /// <summary>
        /// With a duration: Running until it has passed, then Success; otherwise lastStatus.
        /// </summary>
        protected override Status OnUpdate() {
            if (!stoped && duration > 0.0f && Time.time - nodeStartTime >= duration) {
                stoped = true;
            }
            if (stoped) {
                return Status.Success;
            }
            return lastStatus;
        }

        public override void Reset() {
            base.Reset();
            stoped = false;
        }

        /// <summary>
        /// Removes the display object from the page.
        /// </summary>
        protected override void OnExit() {
            if (displayObject != null) {
                UnityEngine.Object.Destroy(displayObject);
                displayObject = null;
            }
        }

        /// <summary>
        /// Calls onTimeout once seconds have passed (while the page's controller is there).
        /// </summary>
        public void TimeOut(float seconds, Action onTimeout) {
            ARPagesController.Instance.StartCoroutine(WaitTimeOut(seconds, onTimeout));
        }

        private static IEnumerator WaitTimeOut(float seconds, Action onTimeout) {
            yield return new WaitForSeconds(seconds);
            onTimeout();
        }
    }
}
