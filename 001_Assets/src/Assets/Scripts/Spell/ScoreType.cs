/// <summary>
/// Kinds of scored play reported by name through ARReadController.DispatchScoreEvent.
/// </summary>
public enum ScoreType {
    /// <summary>
    /// Its name is what gets reported, so renaming it changes the event.
    /// </summary>
    SpellWord
}
