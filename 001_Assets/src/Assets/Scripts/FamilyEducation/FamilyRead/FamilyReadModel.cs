/*
 * Holds the shared state for the reading-record screen: the accumulated record list, the indices
 * of rows whose date label is hidden, the per-day chart data, and a reference that the view sets
 * to itself in Awake.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class FamilyReadModel : Singleton<FamilyReadModel>
{
    public FamilyReadView familyReadView;
    public List<JObject> MsgInfoList = new List<JObject>();
    public List<int> HideTimeIndex = new List<int>();

    public List<JObject> DateData = new List<JObject>();

    /// <summary>
    /// Appends each entry of Info whose "id" string is not already in MsgInfoList. Each added entry
    /// is checked against later ones in the same loop, so duplicates inside a single batch are also
    /// dropped.
    /// </summary>
    public void GetMsgDataList(JArray Info)
    {
        for (int i = 0; i < Info.Count; i++)
        {
            if (MsgInfoList.Count > 0)
            {
                bool alreadyListed = false;
                for (int j = 0; j < MsgInfoList.Count; j++)
                {
                    if (MsgInfoList[j]["id"].Value<string>() == Info[i]["id"].Value<string>())
                    {
                        alreadyListed = true;
                        break;
                    }
                }
                if (!alreadyListed)
                {
                    MsgInfoList.Add(Info[i].Value<JObject>());
                }
            }
            else
            {
                MsgInfoList.Add(Info[i].Value<JObject>());
            }
        }
        Debug.Log("数据数量==="+MsgInfoList.Count);
    }
}
