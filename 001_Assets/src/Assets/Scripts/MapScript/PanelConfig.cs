/// <summary>
/// Panel ids as the passed-level panel names them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public static class PanelConfig {
    public const int _PassBook = (int)ModuleID.PassUI;
}
