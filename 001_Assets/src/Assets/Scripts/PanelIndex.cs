/// <summary>
/// Panel ids as the shop and the spelling game name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public static class PanelIndex {
    /// <summary>
    /// Kept as consts tied to ModuleID, so these follow it when it changes.
    /// </summary>
    public const int ShopView = (int)ModuleID.ShopUI;
    public const int BookStoreView = (int)ModuleID.BookListUI;
    public const int SpellWordView = (int)ModuleID.SpellWordUI;
}
