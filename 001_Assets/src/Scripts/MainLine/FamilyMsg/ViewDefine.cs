/// <summary>
/// Panel ids as the family messages and rank screens (fetching views) name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum ViewDefine {
    /// <summary>
    /// Must stay equal to ModuleID's values; GetCompentForID receives them cast to int.
    /// </summary>
    FamilySetView = (int)ModuleID.FamilySetUI,
    RankView = (int)ModuleID.FamilyRankUI,
}
