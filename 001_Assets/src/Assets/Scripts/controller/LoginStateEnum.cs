/// <summary>
/// Where LoginController's login stands.
/// </summary>
public enum LoginStateEnum {
    /// <summary>
    /// Values follow declaration order, from NONE as 0 to UNKNOWNERROR as 9, so reordering changes
    /// any stored int.
    /// </summary>
    NONE,
    WAITING,
    SUCCESS,
    RELOGIN,
    NOCHILD,
    ERROR1000,
    USERERROR,
    CHILDERROR,
    WWWERROR,
    UNKNOWNERROR,
}
