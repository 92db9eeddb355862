namespace BookReader {
    /// <summary>
    /// Result of ticking a reader node: still running, done, or failed.
    /// </summary>
    public enum Status {
        Running,
        Success,
        Failure
    }
}
