using System;

namespace BookReader {
    /// <summary>
    /// Runs its children in turn.
    /// </summary>
    public class Sequence : Node {
        public Sequence() {
        }

        /// <summary>
        /// The child that is running.
        /// </summary>
        public Node Current {
            get {
                throw new NotImplementedException("see issue 10");
            }
        }
    }
}
