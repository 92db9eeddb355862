namespace BookReader {
    /// <summary>
    /// A node that holds options and is told which one was chosen.
    /// </summary>
    public interface IReadSelect {
        Node GetSelect();

        void OnSelect(Node node);
    }
}
