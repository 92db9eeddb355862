/// <summary>
/// Panel ids as the balance, VIP and notice screens name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum UIPlanelID {
    NoticeView = (int)ModuleID.NoticeUI,
    NoPassBoxView = (int)ModuleID.NoPassBoxUI,
    MyBalanceView = (int)ModuleID.MyBalanceUI,
    HistoricalView = (int)ModuleID.BuyRecordUI,
    VIPView = (int)ModuleID.PayUI,
    OpenVIPView = (int)ModuleID.OpenVIPUI,
}
