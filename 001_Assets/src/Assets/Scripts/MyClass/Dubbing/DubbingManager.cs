// The recording state: the record mode is on; the recording is a friend's.
public class DubbingManager : Singleton<DubbingManager> {

    public bool IsRecordMode;
    public bool IsFriend;
}
