namespace BookReader {
    /// <summary>
    /// Runs its children in turn: each starts once the one before has succeeded. Success once the last has,
    /// Failure as soon as one fails.
    /// </summary>
    public class Sequence : Node {
        //index of the child running now (children.Count once all have run)
        private int currentIndex;

        public Sequence() {
        }

        /// <summary>
        /// The child that is running (once all have run, the last; null without children).
        /// </summary>
        public Node Current {
            get {
                if (children.Count == 0) {
                    return null;
                }
                return children[currentIndex < children.Count ? currentIndex : children.Count - 1];
            }
        }

        protected override Status OnUpdate() {
            while (currentIndex < children.Count) {
                Status status = children[currentIndex].Tick();
                if (status != Status.Success) {
                    return status;
                }
                currentIndex++;
            }
            return Status.Success;
        }

        public override void Reset() {
            base.Reset();
            currentIndex = 0;
        }
    }
}
