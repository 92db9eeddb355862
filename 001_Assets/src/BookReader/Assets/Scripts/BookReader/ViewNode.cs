using System;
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

        protected bool stoped;

        /// <summary>
        /// Calls onTimeout once seconds have passed.
        /// </summary>
        public void TimeOut(float seconds, Action onTimeout) {
            throw new NotImplementedException("see issue 10");
        }
    }
}
