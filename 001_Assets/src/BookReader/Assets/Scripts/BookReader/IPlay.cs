/// <summary>
/// A reader node that is a scored play step (game, question, video ...).
/// </summary>
public interface IPlay {
    void OnPlayEnter();
    void OnPlayScore(bool passed);
    void OnPlayExit();
}
