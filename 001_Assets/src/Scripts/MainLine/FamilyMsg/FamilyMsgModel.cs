/*
 * Shared state for the family message list: fetched records, records marked for deletion, row
 * indexes whose date header is hidden, the edit-mode flag and the last bound row.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
public class FamilyMsgModel : Singleton<FamilyMsgModel>
{
    public bool IsShowDelete;
    public FamilyMsgItem LastMsgItem;
    public List<JObject> MsgInfoList = new List<JObject>();
    public List<JObject> MsgDeleteDataList = new List<JObject>();
    public List<int> HideTimeIndex = new List<int>();
    public void GetMsgDataList(JArray Info)
    {
        for (int i = 0; i < Info.Count; i++)
        {
            MsgInfoList.Add(Info[i].Value<JObject>());
        }
    }
}
