using System;

// Date helpers: server dates and times, a child's age.
public class UserDataManage : Singleton<UserDataManage> {

    public DateTime GetDateTime(string time) {
        throw new NotImplementedException("see issue 3");
    }

    public DateTime GetDateTime(long time) {
        throw new NotImplementedException("see issue 3");
    }

    // The age from birth to now, as shown to the parents.
    public string GetAge(DateTime birth, DateTime now) {
        throw new NotImplementedException("see issue 3");
    }
}
