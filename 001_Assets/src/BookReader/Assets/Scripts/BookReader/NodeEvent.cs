/// <summary>
/// Events sent to a node through Node.OnEvent.
/// </summary>
public static class NodeEvent {
    //the video has ended (PlayVideo ends on 1)
    public const int END = 1;
}
