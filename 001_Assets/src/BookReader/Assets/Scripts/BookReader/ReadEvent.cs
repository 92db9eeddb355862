/// <summary>
/// Names of the events ARReadController dispatches (OnReadEvent).
/// </summary>
public static class ReadEvent {
    public const string STEP_COMPLETE = "STEP_COMPLETE";
    public const string PAGE_COMPLETE = "PAGE_COMPLETE";
    public const string BOOK_COMPLETE = "BOOK_COMPLETE";
    public const string SECTION_ENTER = "SECTION_ENTER";
    public const string SECTION_COMPLETE = "SECTION_COMPLETE";
    public const string STAGE_CHANGE = "STAGE_CHANGE";
}
