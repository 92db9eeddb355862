namespace BookReader {
    /// <summary>
    /// A node that can be dragged and dropped on another.
    /// </summary>
    public interface IReadDragDrop {
    }
}
