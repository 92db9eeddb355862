/*
 * Holds shared state for the reading-tree map: flags that map items and queues read, the book
 * currently playing, and the book list split into pages of up to four entries keyed from 1.
 * OpenReadTreeMapUI records the plan id, opens the map panel and passes the entry mode to the
 * view; IsInit tells whether that plan id has been seen before.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class ReadTreeMapModel : Singleton<ReadTreeMapModel>
{
    public bool IsMove;
    public int MoveIndex;
    public bool IsInitShowStar;
    public string CurMapBookId;
    public string CurPlayBookId = "-1";
    public Dictionary<int, List<JObject>> TreeMapDic = new Dictionary<int, List<JObject>>();
    private int DicIndex = 1;
    public List<JObject> GiftBoxList = new List<JObject>();
    public List<string> InitReadTreeId = new List<string>();
    /// <summary>
    /// The first list stored for an index is kept; later calls with the same index are ignored.
    /// </summary>
    private void SetTreeMapData(int index, List<JObject> info)
    {
        if (!TreeMapDic.ContainsKey(index))
        {
            TreeMapDic.Add(index, info);
        }
    }

    /// <summary>
    /// Returns null for an index with no stored page.
    /// </summary>
    public List<JObject> GetTreeMapData(int index)
    {
        if (TreeMapDic.ContainsKey(index))
        {
            return TreeMapDic[index];
        }
        return null;
    }

    /// <summary>
    /// Restarts paging at 1 without clearing TreeMapDic, so pages already stored keep their old
    /// entries.
    /// </summary>
    public void GetDataGroup(JArray info)
    {
        DicIndex = 1;
        DataDeal(info);
    }

    /// <summary>
    /// Collects up to four items, stores them under DicIndex, then recurses from the fifth. For
    /// example, 10 items give pages 1, 2 and 3 with 4, 4 and 2 entries, and an empty array stores
    /// nothing.
    /// </summary>
    private void DataDeal(JArray info, int index = 0)
    {
        List<JObject> infoList = new List<JObject>();
        for (int i = index; i < info.Count; i++)
        {
            if (infoList.Count < 4)
            {
                infoList.Add(info[i].Value<JObject>());
                if (i == info.Count - 1)
                {
                    SetTreeMapData(DicIndex, infoList);
                    break;
                }
            }
            else
            {
                SetTreeMapData(DicIndex, infoList);
                DicIndex++;
                DataDeal(info, i);
                break;
            }
        }
    }


 
   
    public void OpenReadTreeMapUI(int enter, string planId)
    {
        CurMapBookId = planId;
        Singleton<PanelManager>.Instance.OpenPanel(EmPanelType.READTREEMAP, true, false, false);
        ReadTreeMapView view = ResManager.GetInstance().GetCompentForID<ReadTreeMapView>(EmPanelType.READTREEMAP);
        view.SetInfo(enter);

    }
    /// <summary>
    /// 第一次进入星途图载入动画
    /// </summary>
    /// <returns></returns>
    public bool IsInit()
    {
        // The first call for a plan id records it and returns false; every later call for that id
        // returns true.
        if (InitReadTreeId.Contains(CurMapBookId))
        {
            return true;
        }
        InitReadTreeId.Add(CurMapBookId);
        return false;
    }
}
