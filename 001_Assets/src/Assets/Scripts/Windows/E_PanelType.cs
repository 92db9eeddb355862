/// <summary>
/// Panel ids as the recording list, register prompt and star panels name them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum E_PanelType {
    RecordingListView = (int)ModuleID.RecordingListUI,
    ReturnStarView = (int)ModuleID.ReturnStarUI,
    RegisterPromptView = (int)ModuleID.RegisterPromptUI,
}
