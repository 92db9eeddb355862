/// <summary>
/// The commands the recording panel (RecordingView) sends to the page's AudioRecord.
/// </summary>
public enum ReaderCommandEnum {
    Record,
    Stop,
    Delete,
    Share,
}
