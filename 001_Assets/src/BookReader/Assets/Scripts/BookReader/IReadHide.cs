namespace BookReader {
    /// <summary>
    /// A node that can be hidden.
    /// </summary>
    public interface IReadHide {
        void Hide();
    }
}
