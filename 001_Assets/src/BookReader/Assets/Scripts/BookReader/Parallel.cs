namespace BookReader {
    /// <summary>
    /// Runs its children together.
    /// </summary>
    public class Parallel : Node {
        public Parallel() {
        }
    }
}
