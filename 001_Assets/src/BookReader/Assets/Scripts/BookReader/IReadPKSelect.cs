namespace BookReader {
    /// <summary>
    /// A choice node of the PK game.
    /// </summary>
    public interface IReadPKSelect {
    }
}
