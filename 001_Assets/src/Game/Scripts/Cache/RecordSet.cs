/// <summary>
/// The record CacheManager keeps of a page recording.
/// </summary>
public class RecordSet {
    public string BookId;
    public int PageNo;
    /// <summary>The recording's file.</summary>
    public string File;
    /// <summary>The recording's length in seconds.</summary>
    public float Length;
    public string CreateTime;
}
