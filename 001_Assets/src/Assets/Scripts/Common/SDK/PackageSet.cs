/*
 * Maps a package record to JSON. With OptIn, only the tagged properties are read or written, under
 * the keys shown, whose case differs (id but Name).
 */
using Newtonsoft.Json;
using System;

[JsonObject(MemberSerialization.OptIn)]
public class PackageSet
{
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("Name")]
    public string Name { get; set; }
    [JsonProperty("Version")]
    public string Version { get; set; }
    [JsonProperty("fileSize")]
    public long FileSize { get; set; }
    [JsonProperty("cover")]
    public string Cover { get; set; }
    [JsonProperty("feature")]
    public string Feature { get; set; }
}
