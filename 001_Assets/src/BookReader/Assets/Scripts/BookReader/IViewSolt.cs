namespace BookReader {
    /// <summary>
    /// A view that changes state with its slot (0: hidden).
    /// </summary>
    public interface IViewSolt {
        void ChangeSoltState(int state);
    }
}
