/// <summary>
/// Panel ids as the reader and the family settings name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public static class UIPanelType {
    /// <summary>
    /// The name differs from its ModuleID: the marker view is the page-slider panel, so look it up
    /// as PageSliderUI.
    /// </summary>
    public const int MarkerView = (int)ModuleID.PageSliderUI;
    /// <summary>
    /// This is the same id as SceneName.ARReadEffect14Panel, and PageView2 matches
    /// ARReadEffect79Panel, so both classes open the same two page bars.
    /// </summary>
    public const int PageView = (int)ModuleID.PageNumUI;
    public const int PageView2 = (int)ModuleID.PageNumMoreUI;
    public const int PlayProcessPanel = (int)ModuleID.PlayProcessUI;
    public const int ReadCompleteView = (int)ModuleID.ReadCompleteUI;
    public const int ReadNoCompleteView = (int)ModuleID.ReadNoCompleteUI;
    public const int ReturnStarView = (int)ModuleID.ReturnStarUI;
    public const int SchoolReportView = (int)ModuleID.SchoolReportUI;
    public const int SchoolReportNewView = (int)ModuleID.SchoolReportNewUI;
    public const int UnitScoreView = (int)ModuleID.UnitScoreUI;
    public const int UpgradeView = (int)ModuleID.UpgradeUI;
    /// <summary>
    /// Despite its name, this is the dubbing score panel's id.
    /// </summary>
    public const int ReleaseDubbingView = (int)ModuleID.DubbingScoreUI;
    public const int DubbingHeighScoreView = (int)ModuleID.DubbingHeighScoreUI;
    public const int FamilyDownloadView = (int)ModuleID.FamilyDownloadUI;
    public const int FamilyEyeView = (int)ModuleID.FamilyEyeUI;
    public const int FamilyHelpView = (int)ModuleID.HelpUI;
    public const int FamilyLanugageView = (int)ModuleID.FamilyLanuageUI;
}
