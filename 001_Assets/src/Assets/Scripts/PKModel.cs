/*
 * Shared state: an init flag and the selected PK index.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PKModel : Singleton<PKModel> {
    public bool IsInit;
    public int PKSelectIndex;
}
