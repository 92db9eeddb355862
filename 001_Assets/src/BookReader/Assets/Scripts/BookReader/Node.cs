using System.Collections.Generic;
using UnityEngine;

namespace BookReader {
    /// <summary>
    /// Behaviour-tree node of the reader: built from a line of the book script (public fields from its attributes),
    /// ticked every frame while its page runs. The first Tick runs OnStart, then each Tick runs OnUpdate until it
    /// returns other than Running (or Stop ends the node), then OnStop once; later Ticks give that end status
    /// until Reset makes the node new again (or Resume lets it go on).
    /// </summary>
    public class Node {
        public string NodeName;
        public string tag;
        //STEP_COMPLETE mark of the node (section id * 1000 + n)
        public int flag;
        public int weight;
        public List<Node> children = new List<Node>();

        //the status a node's OnUpdate reports by default (subclasses set it as they go)
        protected Status lastStatus;
        //when set, a node running its children together ends as this child ends, stopping the others
        protected Node mainNode;
        protected bool mainNodeStoped;
        //Time.time of the node's start
        protected float nodeStartTime;

        private bool started;
        private Status status = Status.Running;

        public Node() {
            NodeName = GetType().Name;
        }

        /// <summary>
        /// Called once the node's fields and children are set; nothing to do in the base.
        /// </summary>
        public virtual void OnInit() {
        }

        public Status Tick() {
            if (status != Status.Running) {
                return status;
            }
            if (!started) {
                started = true;
                nodeStartTime = Time.time;
                OnStart();
                if (status != Status.Running) {
                    return status;
                }
            }
            Status s = OnUpdate();
            if (s != Status.Running && status == Status.Running) {
                status = s;
                OnStop();
            }
            return status;
        }

        /// <summary>
        /// Running until the node has ended, then how it ended.
        /// </summary>
        public Status getStatus() {
            return status;
        }

        /// <summary>
        /// Ends a running node with the given status (OnStop runs); Stop(Running) runs OnStop and lets it go on.
        /// </summary>
        public virtual void Stop(Status status) {
            if (this.status != Status.Running) {
                return;
            }
            this.status = status;
            if (started) {
                OnStop();
            }
        }

        /// <summary>
        /// Lets an ended node go on: later Ticks run OnUpdate again (OnStart does not run again).
        /// </summary>
        protected void Resume() {
            status = Status.Running;
        }

        /// <summary>
        /// Makes the node and its children new: the next Tick starts them again.
        /// </summary>
        public virtual void Reset() {
            started = false;
            status = Status.Running;
            lastStatus = Status.Running;
            mainNodeStoped = false;
            foreach (Node child in children) {
                child.Reset();
            }
        }

        /// <summary>
        /// Takes the node and its children off the page (OnExit of each).
        /// </summary>
        public virtual void Destroy() {
            foreach (Node child in children) {
                child.Destroy();
            }
            OnExit();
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

        /// <summary>
        /// One step of a started node; the base reports lastStatus.
        /// </summary>
        protected virtual Status OnUpdate() {
            return lastStatus;
        }

        /// <summary>
        /// Hook run when the node stops; nothing to do in the base.
        /// </summary>
        protected virtual void OnStop() {
        }

        /// <summary>
        /// Hook that removes what the node shows; nothing to do in the base.
        /// </summary>
        protected virtual void OnExit() {
        }

        /// <summary>
        /// Ticks every child once: with a mainNode, ends as it ends and stops the children still running;
        /// otherwise Failure once a child fails, Success once all succeeded, else Running.
        /// </summary>
        protected Status TickChildren() {
            if (mainNode != null && mainNodeStoped) {
                return mainNode.getStatus();
            }
            bool running = false;
            bool failed = false;
            foreach (Node child in children) {
                Status s = child.Tick();
                if (s == Status.Running) {
                    running = true;
                } else if (s == Status.Failure) {
                    failed = true;
                }
            }
            if (mainNode != null) {
                Status mainStatus = mainNode.getStatus();
                if (mainStatus == Status.Running) {
                    return Status.Running;
                }
                foreach (Node child in children) {
                    if (child != mainNode) {
                        child.Stop(mainStatus);
                    }
                }
                mainNodeStoped = true;
                return mainStatus;
            }
            if (failed) {
                return Status.Failure;
            }
            return running ? Status.Running : Status.Success;
        }
    }
}
