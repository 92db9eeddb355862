/*
 * The loading panel shown before the map UI. Each time it is enabled, it resets the bar and
 * requests map data for MapModel.CurGameId. Until the data arrives, the bar creeps toward 90%. The
 * response is stored in MapModel.MapData, and GetMap then takes one of two paths. With a cached
 * sprite, it speeds the bar up until Update reaches 100. Otherwise it downloads the map image and
 * jumps straight to 100. At 100, ShowProgressInfo closes this panel, opens MapUI and hands it
 * MapData.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using DG.Tweening;
public class LoadingView : MonoBehaviour
{
    private Slider progress; 
    private Text progressInfo;
    private bool IsLoadMap;
    private int Progress;
    private RectTransform BGProRect;

    //进度条动画
    private bool isUpdate = true;
    /// <summary>
    /// The speed also serves as a phase marker. At 0.3, data is still pending and the bar stops at
    /// 0.9. At any other value, such as the 0.7 set by GetMap, the bar runs to 1 and completes.
    /// </summary>
    private float speed = 0.3f;
    private float InitPosY = -1300f;
    private float EndPosY = -300f;

    void Awake()
    {
        progress = this.gameObject.transform.Find("Slider").GetComponent<Slider>();
        progressInfo = this.gameObject.transform.Find("LoadText").GetComponent<Text>();
        BGProRect = this.gameObject.transform.Find("BGPro").GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        BGProRect.localPosition = new Vector3(BGProRect.localPosition.x, InitPosY, BGProRect.localPosition.z);
        isUpdate = true;
        progressInfo.text = "0";
        progress.value = 0;
        Progress = 0;
        // Reset on every show, because a previous cached load leaves the speed at 0.7.
        speed = 0.3f;
        MapLevelDeal();
    }

    void OnDisable()
    {
        BGProRect.localPosition = new Vector3(BGProRect.localPosition.x, InitPosY, BGProRect.localPosition.z);
    }

    void Update()
    {
        if (isUpdate)
        {
            if (speed == 0.3f)
            {
                if (progress.value < 0.9f)
                {
                    // At 0.3 per second, the bar takes about 3 seconds to go from 0 to 0.9.
                    progress.value += Time.deltaTime * speed;
                }
                else
                {
                    // The bar waits at 90% until GetMap restarts it or LoadMapCallBack finishes
                    // the load.
                    isUpdate = false;
                }
            }
            else
            {
                if (progress.value < 1)
                {
                    progress.value += Time.deltaTime * speed;
                }
                else
                {
                    isUpdate = false;
                    // Reaching the end hands over to the map panel through ShowProgressInfo(100).
                    ShowProgressInfo(100);
                }
            }

            // Background moves from -1300 at 0 to -300 at 1, as in Loading.
            BGProRect.localPosition = new Vector3(BGProRect.localPosition.x, InitPosY + progress.value * 1000, BGProRect.localPosition.z);
            // For example, 0.456 is shown as "46%".
            progressInfo.text = "资源正在为您加载，请稍后..." + System.Math.Round((progress.value*100))+"%";
        }
    }

    void ShowProgressInfo(uint percent)
    {
        progress.value = percent/100f;
        progressInfo.text = "资源正在为您加载，请稍后..." + percent+"%";
        // Only 100 switches panels. MapView gets the MapData stored in GetServerDataCall, so that
        // response must have arrived first.
        if (percent == 100)
        {
            Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.LoadingUI);
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.MapUI);
            MapView mapView = ResManager.GetInstance().GetCompentForID<MapView>((int)ModuleID.MapUI);
            mapView.SetInfo(Singleton<MapModel>.Instance.MapData);
        }
    }

    //获取地图数据
    void MapLevelDeal()
    {
        SingletonMonoBehaviour<NetManager>.Instance.GetMapInfo(Singleton<MapModel>.Instance.CurGameId, GlobalVars.MAPLEVELFROM, GetServerDataCall, 0);
    }

    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jObj = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(text);
        if ((int)jObj["errorcode"] != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jObj["msg"]);
            return;
        }

        //维护信息
        string maintainCode = (string)jObj["maintaincode"];
        if (maintainCode != "0")
        {
            string maintainNotice = (string)jObj["maintain_notice"];
            string maintainPublisher = (string)jObj["maintain_publisher"];
            string maintainPublishTime = (string)jObj["maintain_publish_time"];
            if (maintainCode == "1" || maintainCode == "2")
            {
                Singleton<NoticeModel>.Instance.OpenNotice(maintainCode, maintainNotice, maintainPublisher, maintainPublishTime);
            }
        }

        // Stored before GetMap, which reads map_url from it; ShowProgressInfo later passes it to
        // MapView.
        Singleton<MapModel>.Instance.MapData = jObj;

        GetMap();
    }

    void GetMap()
    {
        if (Singleton<MapModel>.Instance.GetCacheMapDic() != null)
        {
            DebugLogManager.DebugInfo("关卡地图从缓存中加载");
            Singleton<MapModel>.Instance.MapSprite = Singleton<MapModel>.Instance.GetCacheMapDic();
            // On the cached path, the faster Update animation finishes the load; on the download
            // path, LoadMapCallBack calls ShowProgressInfo(100) directly.
            speed = 0.7f;
            isUpdate = true;
        }
        else
        {
            string url = (string)Singleton<MapModel>.Instance.MapData["info"]["map_url"];
            StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(url, LoadMapCallBack));
        }
    }

    void LoadMapCallBack(WWW www)
    {
        DebugLogManager.DebugInfo("加载已下载的地图");
        Texture2D texture2D = www.texture;
        // Wraps the whole downloaded texture in a sprite with a centred pivot.
        Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(.5f, .5f));
        Singleton<MapModel>.Instance.MapSprite = sprite;
        ShowProgressInfo(100);
    }
}
