namespace BookReader {
    /// <summary>
    /// A view node with children that run once it is chosen (mode 0 together, 1 in turn).
    /// </summary>
    public class SuperViewNode : ViewNode {
        public int mode;
    }
}
