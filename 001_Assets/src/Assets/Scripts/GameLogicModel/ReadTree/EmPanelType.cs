/// <summary>
/// Panel ids as the read-tree map names them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public static class EmPanelType {
    /// <summary>
    /// Aliases only; a changed ModuleID value changes these too.
    /// </summary>
    public const int READTREEMAP = (int)ModuleID.ReadTreeMapUI;
    public const int AWARD = (int)ModuleID.AwardUI;
}
