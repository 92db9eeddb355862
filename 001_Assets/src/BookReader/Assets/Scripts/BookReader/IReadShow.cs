namespace BookReader {
    /// <summary>
    /// A node that can be shown again.
    /// </summary>
    public interface IReadShow {
        void Show();
    }
}
