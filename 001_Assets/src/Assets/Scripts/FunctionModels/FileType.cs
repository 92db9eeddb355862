/// <summary>
/// The kinds of intro file a reading plan plays.
/// </summary>
public enum FileType {
    MP3,
    MP4,
}
