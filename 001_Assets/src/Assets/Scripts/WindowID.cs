/// <summary>
/// Panel ids as the iOS AI chat scene names them: each is the ModuleID (PanelManager.cs) of that panel.
/// </summary>
public enum WindowID {
    VOICE_VIEW = (int)ModuleID.VoiceUI,
}
