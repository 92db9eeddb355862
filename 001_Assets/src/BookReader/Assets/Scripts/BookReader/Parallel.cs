namespace BookReader {
    /// <summary>
    /// Runs its children together: Success once all succeeded, Failure once one failed. A child tagged "main"
    /// is its main node: the Parallel then ends as that child ends, stopping the others.
    /// </summary>
    public class Parallel : Node {
        public const string MAIN_TAG = "main";

        public Parallel() {
        }

        public override void OnInit() {
            base.OnInit();
            mainNode = children.Find(c => c.tag == MAIN_TAG);
        }

        protected override Status OnUpdate() {
            return TickChildren();
        }
    }
}
