namespace BookReader {
    /// <summary>
    /// A view node with children that run once it is chosen (mode 0 together, 1 in turn): its OnUpdate runs
    /// them and gives Success once they are done.
    /// </summary>
    public class SuperViewNode : ViewNode {
        public int mode;

        //the child running now (mode 1)
        private int currentIndex;

        protected override Status OnUpdate() {
            if (stoped) {
                return Status.Success;
            }
            Status status = mode == 0 ? TickChildren() : TickInTurn();
            if (status == Status.Success) {
                stoped = true;
            }
            return status;
        }

        public override void Reset() {
            base.Reset();
            currentIndex = 0;
        }

        private Status TickInTurn() {
            while (currentIndex < children.Count) {
                Status status = children[currentIndex].Tick();
                if (status != Status.Success) {
                    return status;
                }
                currentIndex++;
            }
            return Status.Success;
        }
    }
}
