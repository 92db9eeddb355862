using UnityEngine;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
/// <summary>
/// Holds the loaded help articles in one shared list. GetHelpDataList only appends, so a fresh load
/// must clear the list first.
/// </summary>
public class FamilyHelpModel : Singleton<FamilyHelpModel> {

    public List<JObject> HelpInfoList = new List<JObject>();

	public void GetHelpDataList(JArray Info)
    {
        for (int i = 0; i < Info.Count; i++)
        {
            HelpInfoList.Add(Info[i].Value<JObject>());
        }
    }
}
