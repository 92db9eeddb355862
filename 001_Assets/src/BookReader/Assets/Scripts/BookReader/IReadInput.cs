/// <summary>
/// Something the child taps to answer (button, option, hot-spot, letter).
/// </summary>
public interface IReadInput {
    void SetDisabled(bool disabled);
}
