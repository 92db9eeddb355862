/// <summary>
/// Something a choice node can lock while an answer plays.
/// </summary>
public interface IReadDisabled {
    void SetDisabled(bool disabled);
}
