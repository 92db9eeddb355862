/*
 * Asks the server for the current game's map info at scene start and stores the JSON in MapModel.
 * It then takes the map sprite from cache or downloads it, and only then lets the loading scene
 * activate. A maintenance or notice code in the reply also opens a notice.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapManager : MonoBehaviour
{
    Loading loading;

    void Start()
    {
        loading = GetComponent<Loading>();
        // The upgrade flag is sent as an int: 1 when upgrading, otherwise 0.
        int isUpgrade = 0;
        if (Singleton<MapModel>.Instance.IsUpgrade)
        {
            isUpgrade = 1;
        }
        DebugLogManager.DebugInfo("地图开始----");
        SingletonMonoBehaviour<NetManager>.Instance.GetMapInfo(Singleton<MapModel>.Instance.CurGameId, GlobalVars.MAPGAMEFROM, GetServerDataCall, isUpgrade);
    }

    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        // Loading may be absent, so every progress call checks for null first.
        if (loading != null)
        {
            loading.ShowProgressInfo(99);
        }
        JObject data = JsonConvert.DeserializeObject<JObject>(text);
        // A nonzero errorcode shows the server's msg and returns. No map is loaded and the scene
        // is never activated.
        if (data["errorcode"].Value<int>() != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(data["msg"].Value<string>());
            return;
        }
        // Must be stored before GetMap, which reads the map URL from MapData under info.map_url.
        Singleton<MapModel>.Instance.MapData = data;
        //进入地图界面
        GetMap();
        //检测维护公告信息
        string maintainCode = data["maintaincode"].Value<string>();
        // A code of "0" means no notice. The three notice fields are read for any other code, but
        // only codes "1" and "2" open a notice.
        if (maintainCode != "0")
        {
            //可能的情况1为维护2为公告
            string noticeContent = data["maintain_notice"].Value<string>();
            string noticePublisher = data["maintain_publisher"].Value<string>();
            string noticePublishTime = data["maintain_publish_time"].Value<string>();
            if (maintainCode == "1" || maintainCode == "2")
            {
                Singleton<NoticeModel>.Instance.OpenNotice(maintainCode, noticeContent, noticePublisher, noticePublishTime, false, null);
            }
        }
    }
    void GetMap()
    {
        //判断缓存中是否已经下载完
        if (Singleton<MapModel>.Instance.GetCacheMapDic() != null)
        {
            DebugLogManager.DebugInfo("关卡地图从缓存中加载");
            Singleton<MapModel>.Instance.MapSprite = Singleton<MapModel>.Instance.GetCacheMapDic();
            if (loading != null)
            {
                loading.ShowProgressInfo(100);
                // Activation is allowed only after MapSprite is set, so the next scene finds the
                // sprite ready.
                loading.async.allowSceneActivation = true;
            }
        }
        else
        {
            string mapUrl = Singleton<MapModel>.Instance.MapData["info"]["map_url"].Value<string>();
            StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(mapUrl, LoadMapCallBack));
        }
    }

    private void LoadMapCallBack(WWW www)
    {
        DebugLogManager.DebugInfo("加载已下载的地图");
        Texture2D texture = www.texture;
        // The sprite covers the whole downloaded texture, with its pivot at the centre.
        Sprite spr = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        Singleton<MapModel>.Instance.MapSprite = spr;
        if (loading != null)
        {
            loading.ShowProgressInfo(100);
            loading.async.allowSceneActivation = true;
        }
    }
}
