/*
 * Holds the English achievement entries received from the server; GetMsgDataList appends to the
 * list, so a fresh load has to clear MsgInfoList first.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class EnglishAchievementModel : Singleton<EnglishAchievementModel>  {
    public List<JObject> MsgInfoList = new List<JObject>();

    public void GetMsgDataList(JArray Info)
    {
        for (int i = 0; i < Info.Count; i++)
        {
            MsgInfoList.Add(Info[i].Value<JObject>());
        }
    }
}
