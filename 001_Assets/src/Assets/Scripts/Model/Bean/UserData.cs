/// <summary>
/// Plain data holder for a child user's profile, coins, level, reading stats and VIP state, with no
/// logic of its own.
/// </summary>
public class UserData
{
    public string ChildId
    {
        get;
        set;
    }
    public string Name
    {
        get;
        set;
    }



    /// <summary>
    /// Birthday, like VipExpired, is kept as text; nothing here parses or checks it.
    /// </summary>
    public string Birthday
    {
        get;
        set;
    }
    public string Sex
    {
        get;
        set;
    }
    public string Avatar
    {
        get;
        set;
    }
    public int UserGold
    {
        get;
        set;
    }
    public int UserLevel
    {
        get;
        set;
    }
    public int UserCurProcess
    {
        get;
        set;
    }
    public int UserTotalProcess
    {
        get;
        set;
    }
    public int ReadBookNum
    {
        get;
        set;
    }
    public int ReadDays
    {
        get;
        set;
    }
    //阅读分钟数
    public int ReadMinute
    {
        get;
        set;
    }
    public int TodayReadMinute
    {
        get;
        set;
    }
    public string LeadChildNum
    {
        get;
        set;
    }
    public int EyeModelTime
    {
        get;
        set;
    }
    public string NetworkState
    {
        get;
        set;
    }
    public int MsgState
    {
        get;
        set;
    }
    public string VipExpired
    {
        get;
        set;
    }
    /// <summary>
    /// These two are public fields, not auto-properties, so reflection or serializers that look
    /// only at properties skip them.
    /// </summary>
    public bool IsVip;
    public bool VipIsOverdue;
    public bool IsHaveChannel
    {
        get;
        set;
    }
}
