/*
 * Places another user's avatar on the map at their level, offset from the level's position and
 * shifted by the map height, mirrored for some levels, and loads the head image from its URL into
 * the icon at the icon's original size.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OtherSpineItem : MonoBehaviour {
    CircleImage Icon;
    Text Name;
    RectTransform IconRect;
    RectTransform NameRect;
    RectTransform rect;
    float InitWidth;
    float InitHeigh;
    bool isInit;
    Vector3 Pos;
    string curLevel;
    float OtherSpineX = 136;
    float OtherSpineY = 40;
    void Init() {
        // Icon size is recorded once so later images are fitted to the layout size, not to a
        // previous image.
        if(!isInit) {
            Icon = transform.Find("Icon").GetComponent<CircleImage>();
            Name = transform.Find("Text").GetComponent<Text>();
            IconRect = Icon.GetComponent<RectTransform>();
            NameRect = Name.GetComponent<RectTransform>();
            rect = transform.GetComponent<RectTransform>();
            InitWidth = IconRect.sizeDelta.x;
            InitHeigh = IconRect.sizeDelta.y;
            isInit = true;
        }
    }

    public void SetInfo(JObject jObj) {
        Init();
        curLevel = jObj["userLevel"].Value<string>();
        string name = jObj["user_nickname"].Value<string>();
        string url = jObj["userheadurl"].Value<string>();
        Pos = Singleton<MapModel>.Instance.GetLevelOtherSpinePos(curLevel);
        rect.SetParent(Singleton<MapModel>.Instance.UserParent);
        // Example: level position (200, -500, 0) with map height 2000 gives (336, 1460, 0).
        rect.anchoredPosition3D = new Vector3(Pos.x + OtherSpineX, Pos.y - OtherSpineY + Singleton<MapModel>.Instance.mapView.MapHeight, Pos.z);
        Name.text = name;
        if(Singleton<MapModel>.Instance.IsSpineRotion(curLevel)) {
            // The icon and name are rotated again so their two half turns cancel and they read
            // normally while the item's layout is mirrored.
            rect.localRotation =  Quaternion.Euler(0,180,0);
            IconRect.localRotation =  Quaternion.Euler(0,180,0);
            NameRect.localRotation = Quaternion.Euler(0,180,0);
        } else {
            rect.localRotation =  Quaternion.Euler(0,0,0);
            IconRect.localRotation = Quaternion.Euler(0,0,0);
            NameRect.localRotation = Quaternion.Euler(0,0,0);
        }
        StartCoroutine(WWWManager.Instance.FastWWW(url, WWWCallBack));
    }

    void Update() {
        // A zero position is treated as not ready, so it is fetched again each frame until
        // MapModel returns a non-zero one.
        if(Pos==Vector3.zero) {
            Pos = Singleton<MapModel>.Instance.GetLevelOtherSpinePos(curLevel);
            rect.anchoredPosition3D = new Vector3(Pos.x + OtherSpineX, Pos.y - OtherSpineY + Singleton<MapModel>.Instance.mapView.MapHeight, Pos.z);
        }
    }

    void WWWCallBack(WWW www) {
        Texture2D tex = www.texture;
        Singleton<MapModel>.Instance.SetImageSize(tex, Icon, InitWidth, InitHeigh);
    }
}
