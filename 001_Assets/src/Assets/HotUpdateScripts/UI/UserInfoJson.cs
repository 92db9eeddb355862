/*
 * Binds JSON user_name and user_id to Name and Id; OptIn skips unattributed members.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class UserInfoJson
{
    [JsonProperty("user_name")]
    public string Name
    {
        get;
        set;
    }

    [JsonProperty("user_id")]
    public string Id
    {
        get;
        set;
    }
}
