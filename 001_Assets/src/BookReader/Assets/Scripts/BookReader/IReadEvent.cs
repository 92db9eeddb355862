namespace BookReader {
    /// <summary>
    /// A read event (Event, Timer) that can be switched on by its tag.
    /// </summary>
    public interface IReadEvent {
    }
}
