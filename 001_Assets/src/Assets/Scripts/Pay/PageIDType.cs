/// <summary>
/// Panel ids as the pay screens name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum PageIDType {
    Pay = (int)ModuleID.PayUI,
    VIPPrompt = (int)ModuleID.PayPromptUI,
    FamilyCenter = (int)ModuleID.FamilyCenterUI,
    MyBalance = (int)ModuleID.MyBalanceUI,
}
