namespace BookReader {
    /// <summary>
    /// A node that is told its parent node.
    /// </summary>
    public interface IReadFindNode {
        void SetParentNode(Node node);
    }
}
