/// <summary>
/// Panel ids as the stage strip names them: each is the ModuleID (PanelManager.cs) of that panel. The two page bars: 14 for books under 80 pages, 79 from 80 pages.
/// </summary>
public static class SceneName {
    public const int ARReadEffect14Panel = (int)ModuleID.PageNumUI;
    public const int ARReadEffect79Panel = (int)ModuleID.PageNumMoreUI;
}
