using System;
using System.Collections.Generic;

namespace BookReader {
    /// <summary>
    /// Behaviour-tree node of the reader: built from a line of the book script (public fields from its attributes),
    /// ticked every frame while its page runs.
    /// </summary>
    public class Node {
        public string NodeName;
        public string tag;
        //STEP_COMPLETE mark of the node (section id * 1000 + n)
        public int flag;
        public int weight;
        public List<Node> children = new List<Node>();

        protected Status lastStatus;
        protected Node mainNode;
        protected bool mainNodeStoped;

        /// <summary>
        /// Called once the node's fields and children are set; nothing to do in the base.
        /// </summary>
        public virtual void OnInit() {
        }

        public Status Tick() {
            throw new NotImplementedException("see issue 8");
        }

        public Status getStatus() {
            throw new NotImplementedException("see issue 8");
        }

        public virtual void Stop(Status status) {
            throw new NotImplementedException("see issue 8");
        }

        public virtual void Reset() {
            throw new NotImplementedException("see issue 8");
        }

        public virtual void Destroy() {
            throw new NotImplementedException("see issue 8");
        }

        /// <summary>
        /// An event sent to the node (e.g. NodeEvent.END by the video view); the base ignores it.
        /// </summary>
        public virtual void OnEvent(object evt) {
        }

        /// <summary>
        /// Hook run when the node starts; nothing to do in the base.
        /// </summary>
        protected virtual void OnStart() {
        }

        protected virtual Status OnUpdate() {
            throw new NotImplementedException("see issue 8");
        }

        /// <summary>
        /// Hook run when the node stops; nothing to do in the base.
        /// </summary>
        protected virtual void OnStop() {
        }

        protected virtual void OnExit() {
            throw new NotImplementedException("see issue 8");
        }
    }
}
