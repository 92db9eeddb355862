/// <summary>
/// Panel ids as the map, PK and read-tree screens name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public static class PanelType {
    public const int Map = (int)ModuleID.MapUI;
    public const int MapPass = (int)ModuleID.PassUI;
    public const int MapNoPassBox = (int)ModuleID.NoPassBoxUI;
    public const int MapNoPassCommon = (int)ModuleID.RecommendUI;
    public const int RecommendPanel = (int)ModuleID.RecommendUI;
    public const int PK = (int)ModuleID.PKUI;
    public const int PKScore = (int)ModuleID.PKScoreUI;
    public const int PlayVideo = (int)ModuleID.PlayVideoUI;
    public const int ReadTreeUI = (int)ModuleID.ReadTreeUI;
}
