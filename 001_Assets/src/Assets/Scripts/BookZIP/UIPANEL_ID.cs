/// <summary>
/// Panel ids as the book editions screen names them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public static class UIPANEL_ID {
    public const int DownloadView = (int)ModuleID.DownLoadUI;
    public const int PublicUIDetail = (int)ModuleID.BookZIPDetailUI;
}
