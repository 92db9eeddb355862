namespace BookReader {
    /// <summary>
    /// A section of the book script (#Section), holding its pages.
    /// </summary>
    public class Section : Node {
        public Pages pagesNode;
    }
}
