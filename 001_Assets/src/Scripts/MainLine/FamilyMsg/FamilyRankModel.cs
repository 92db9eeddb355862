/*
 * Holds the ranking records for the book view and whether the self-centred ranking is selected;
 * GetMsgDataList appends a server page while skipping ids already present.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
public class FamilyRankModel : Singleton<FamilyRankModel>
{
    public bool IsFindSelf = true;

    public FamilyRankView familyRankView;

    public List<JObject> MsgInfoList = new List<JObject>();

    /// <summary>
    /// Each incoming id string is compared with every stored record. Stored ids 1 and 2 plus
    /// incoming ids 2 and 3 leave 1, 2, 3. Duplicates within one page are skipped as well once the
    /// first copy is added.
    /// </summary>
    public void GetMsgDataList(JArray Info)
    {
        for (int i = 0; i < Info.Count; i++)
        {
            if (MsgInfoList.Count > 0)
            {
                bool isListed = false;
                for (int j = 0; j < MsgInfoList.Count; j++)
                {
                    if (MsgInfoList[j]["id"].Value<string>() == Info[i]["id"].Value<string>())
                    {
                        isListed = true;
                        break;
                    }
                }
                if (!isListed)
                {
                    MsgInfoList.Add(Info[i].Value<JObject>());
                }
            }
            else
            {
                MsgInfoList.Add(Info[i].Value<JObject>());
            }
        }
        Debug.Log("数据数量===" + MsgInfoList.Count);
    }
}
