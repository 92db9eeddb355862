using System;
using System.Globalization;

// Date helpers: server dates and times, a child's age.
public class UserDataManage : Singleton<UserDataManage> {

    // A server date: unix seconds ("1514736000") or a date text ("2018-01-01", "2018-01-01 12:00:00").
    public DateTime GetDateTime(string time) {
        long seconds;
        if (long.TryParse(time, NumberStyles.None, CultureInfo.InvariantCulture, out seconds)) {
            return GetDateTime(seconds);
        }
        return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
    }

    // Unix seconds as the device's local time.
    public DateTime GetDateTime(long time) {
        return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
    }

    // The age from birth to now, as shown to the parents: "3岁2个月", under a year "5个月".
    public string GetAge(DateTime birth, DateTime now) {
        int months = (now.Year - birth.Year) * 12 + now.Month - birth.Month;
        if (now.Day < birth.Day) {
            months--;
        }
        if (months < 0) {
            months = 0;
        }
        int years = months / 12;
        months %= 12;
        if (years == 0) {
            return months + "个月";
        }
        return months == 0 ? years + "岁" : years + "岁" + months + "个月";
    }
}
