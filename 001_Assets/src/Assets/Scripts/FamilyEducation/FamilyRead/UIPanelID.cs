/// <summary>
/// Panel ids as the family reading record names them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum UIPanelID {
    FamilySetView = (int)ModuleID.FamilySetUI,
    FamilyChannelView = (int)ModuleID.FamilyChannelUI,
    FamilyReadView = (int)ModuleID.FamilyReadUI,
    FamilyRankList = (int)ModuleID.FamilyTotalRankUI,
    FamilyRankView = (int)ModuleID.FamilyRankUI,
}
