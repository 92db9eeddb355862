/*
 * Maps a score response: with OptIn, only the four [JsonProperty] members are serialized, and info
 * holds a list of JsonScore items.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;



[JsonObject(MemberSerialization.OptIn)]
public class ScoreResult
{
    [JsonProperty("position")]
    public String position { get; set; }

    [JsonProperty("type")]
    public String type { get; set; }

    [JsonProperty("category_id")]
    public int category_id { get; set; }


    [JsonProperty("info")]
    public List<JsonScore> info { get; set; }
}
