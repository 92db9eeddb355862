/// <summary>
/// Panel ids as the family messages and rank screens (opening and closing) name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum PanelDefine {
    /// <summary>
    /// Must stay equal to ModuleID's values, since PanelManager receives them cast to int.
    /// </summary>
    FamilyMsgView = (int)ModuleID.FamilyMsgUI,
    RankView = (int)ModuleID.FamilyRankUI,
}
