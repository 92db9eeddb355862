namespace BookReader {
    /// <summary>
    /// An input that plays an effect when tapped.
    /// </summary>
    public interface IInputEffect {
        void ClickEffect();
    }
}
