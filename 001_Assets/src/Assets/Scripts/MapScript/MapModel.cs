/*
 * Keeps the map screen's shared state as a singleton. That state covers sprite caches keyed by the
 * current game id, the player's Spine figure, level positions and JSON arrays of book and
 * other-user data. GetUserPos turns level coordinates from JSON into anchored positions for the
 * current and previous level. GetSpineMove then places the figure at the previous level and tweens
 * it to the current one, and MoveEnd may reveal the current level icon. The figure's facing comes
 * from IsSpineRotion, which compares a level item's x with the next item's x. CurGameId, the level
 * ids, SpineRect, UserParent, SliderObj and mapView must be set before these methods run.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using System.Collections.Generic;
public class MapModel : Singleton<MapModel>
{
    /// <summary>
    /// Keyed by CurGameId alone, so each game holds one cached map sprite and AddMapDic replaces
    /// it.
    /// </summary>
    public Dictionary<string, Sprite> MapDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by CurGameId and the level id joined as strings, e.g. game "3" and level "12" give the
    /// key "312".
    /// </summary>
    public Dictionary<string, Sprite> MapLevelDic = new Dictionary<string, Sprite>();
    public MapView mapView;
    public JObject MapData;
    public RectTransform SpineRect;
    public SpineTool CurUserSpine;
    //获取服装的数据
    public JArray FallDownInfo;
    //书籍信息
    public JArray PassInfo;
    public JArray NoPassInfo;
    public bool IsEntryGame;
    public bool IsUpgrade;
    public string CurGameId;
    public string LastLevelId;
    public string CurLevelId;
    /// <summary>
    /// Holds the raw level_y from JSON, before the sign flip and offsets applied to CurLevelPos.
    /// </summary>
    public float CurLevelPosY;
    public Sprite BattleMap;
    public Sprite MapSprite;
    public string CurLevelIcon;
    public GameObject BattleMonster;
    public int CurUserInMapIndex;
    public Vector3 LastLevelPos;
    public Vector3 CurLevelPos;
    /// <summary>
    /// When false, MoveEnd also reveals the current level icon once the figure stops.
    /// </summary>
    public bool IsLevelEntermMap = true;
    public GameObject OtherSpineObj;
    public GameObject SliderObj;
    public string LevelPrompt;
    public bool IsClickEnterRecommon;
    public bool IsLevelAllComplete;
    /// <summary>
    /// Offsets subtracted from every level coordinate in GetUserPos so the figure stands relative
    /// to the level point rather than on it.
    /// </summary>
    private float UserSpineX = 47;
    private float UserSpineY = 94;
    public JArray OtherUserInfo;
    public Transform UserParent;
    public bool IsEnterMap = true;
    public bool IsMove;
    /// <summary>
    /// Returns null when nothing is cached for CurGameId.
    /// </summary>
    public Sprite GetCacheMapDic()
    {
        if (MapDic.ContainsKey(CurGameId))
        {
            return MapDic[CurGameId];
        }

        return null;
    }
    public void AddMapDic(Sprite sprite)
    {
        if (!MapDic.ContainsKey(CurGameId))
        {
            MapDic.Add(CurGameId, sprite);
        }
        else
        {
            MapDic[CurGameId] = sprite;
        }
    }

    /// <summary>
    /// Returns null when no sprite is cached for this game and level.
    /// </summary>
    public Sprite GetLevelDicKey(string levelId)
    {
        if (MapLevelDic.ContainsKey(CurGameId + levelId))
        {
            return MapLevelDic[CurGameId + levelId];
        }

        return null;
    }

    public void AddDataToLevelDic(string levelId, Sprite sprite)
    {
        if (!MapLevelDic.ContainsKey(CurGameId + levelId))
        {
            MapLevelDic.Add(CurGameId + levelId, sprite);
        }
        else
        {
            MapLevelDic[CurGameId + levelId] = sprite;
        }
    }

    /// <summary>
    /// Reparents first so the anchored position is read in UserParent's space, then sets the facing
    /// for the new spot.
    /// </summary>
    public void GetSpinePos(Vector3 v)
    {
        SpineRect.SetParent(UserParent);
        SpineRect.anchoredPosition3D = v;
        SetSpineRotionInfo(SpineRect);
    }

    /// <summary>
    /// Facing follows LastLevelId while upgrading, as the figure starts from the previous level,
    /// and CurLevelId otherwise. A 180° turn about Y mirrors the figure, and it is applied to
    /// SpineRect and to every RectTransform below it.
    /// </summary>
    void SetSpineRotionInfo(RectTransform rect)
    {
        RectTransform[] rectArray = SpineRect.GetComponentsInChildren<RectTransform>();
        if (IsUpgrade)
        {
            if (IsSpineRotion(LastLevelId))
            {
                SpineRect.localRotation = Quaternion.Euler(0, 180, 0);
                for (int i = 0; i < rectArray.Length; i++)
                {
                    rectArray[i].localRotation = Quaternion.Euler(0, 180, 0);
                }
            }
            else
            {
                SpineRect.localRotation = Quaternion.Euler(0, 0, 0);
                for (int i = 0; i < rectArray.Length; i++)
                {
                    rectArray[i].localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
        }
        else
        {
            if (IsSpineRotion(CurLevelId))
            {
                SpineRect.localRotation = Quaternion.Euler(0, 180, 0);
                for (int i = 0; i <rectArray.Length; i++)
                {
                    rectArray[i].localRotation = Quaternion.Euler(0, 180, 0);
                }
            }
            else
            {
                SpineRect.localRotation = Quaternion.Euler(0, 0, 0);
                for (int i = 0; i < rectArray.Length; i++)
                {
                    rectArray[i].localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
        }
    }

    public void GetSpineMove()
    {
        // When all levels are complete the figure snaps to CurLevelPos without walking. Otherwise
        // IsMove blocks a second walk while one is set.
        if (!IsLevelAllComplete)
        {
            if (!IsMove)
            {
                IsMove = true;
                GetSpinePos(LastLevelPos);
                CurUserSpine.PlayAnimation("walk");
                // Tweens localPosition from LastLevelPos to CurLevelPos over 2 seconds, then calls
                // MoveEnd.
                SpineRect.DOLocalMove(CurLevelPos, 2f).OnComplete(MoveEnd);
            }

        }
        else
        {
            GetSpinePos(CurLevelPos);
            MoveEnd();
        }
    }

    void MoveEnd()
    {
        CurUserSpine.PlayAnimation("default");
        if (!IsLevelEntermMap)
        {
            ShowLevelIconDeal();
        }
    }

    /// <summary>
    /// 关卡出现处理
    /// </summary>
    public void ShowLevelIconDeal()
    {
        // Finds only active MapLevelItem components under the slider. CurLevelId must parse as an
        // integer, or int.Parse throws.
        MapLevelItem[] levelItems = SliderObj.transform.GetComponentsInChildren<MapLevelItem>();
        if (levelItems.Length > 0)
        {
            mapView.IsShowCurLevel = false;
        }
        for (int i = 0; i < levelItems.Length; i++)
        {

            if (levelItems[i].level == int.Parse(CurLevelId))
            {
                levelItems[i].ShowCurLevelIcon();
            }
        }
    }

    /// <summary>
    /// 获取当前位置信息
    /// </summary>
    /// <param name="jaInfo"></param>
    public void GetUserPos(JArray jaInfo)
    {
        // Scans every entry. A level_no equal to CurLevelId sets CurLevelPos, and one equal to
        // LastLevelId sets LastLevelPos. If both ids are equal, only CurLevelPos is set, and
        // positions with no match keep their old values.
        for (int i = 0; i < jaInfo.Count; i++)
        {
            JObject json = (JObject)jaInfo[i];
            string levelStr = json["level_no"].Value<string>();
            if (levelStr == CurLevelId)
            {
                float posX = json["level_x"].Value<float>();
                float posY = json["level_y"].Value<float>();
                CurLevelPosY = posY;
                // JSON y grows downward, so it is negated and MapHeight is added back. For
                // example, level_x 300, level_y 500 and MapHeight 2000 give (300-47, -500-94+2000,
                // 0) = (253, 1406, 0).
                Vector3 v = new Vector3(posX , posY * (-1f), 0);
                CurLevelPos = new Vector3(v.x - UserSpineX, v.y - UserSpineY + mapView.MapHeight, v.z);
            }
            else if(LastLevelId == levelStr)
            {
                float posX = json["level_x"].Value<float>();
                float posY = json["level_y"].Value<float>();
                Vector3 v = new Vector3(posX , posY * (-1f), 0);
                LastLevelPos = new Vector3(v.x - UserSpineX, v.y - UserSpineY + mapView.MapHeight, v.z);
            }
        }
    }

    /// <summary>
    /// 初始化Spine对象
    /// </summary>
    public void InitSpineObj()
    {
        // Hides every child of OtherSpineObj so that only those filled by ShowSpineObj stay
        // visible.
        int count = OtherSpineObj.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            OtherSpineObj.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 展示人偶
    /// </summary>
    public void ShowSpineObj()
    {
        InitSpineObj();
        if (OtherUserInfo != null && OtherUserInfo.Count > 0)
        {
            DebugLogManager.DebugInfo("其他人的数据数量="+OtherUserInfo.Count);
            for (int i = 0; i < OtherUserInfo.Count; i++)
            {
                // Child i serves user i, so OtherSpineObj needs at least as many children as
                // OtherUserInfo has entries, or GetChild throws. A missing OtherSpineItem is added
                // on the fly.
                Transform tranOther = OtherSpineObj.transform.GetChild(i);
                tranOther.gameObject.SetActive(true);
                OtherSpineItem spineOtherItem = tranOther.GetComponent<OtherSpineItem>();
                if (spineOtherItem == null)
                {
                    spineOtherItem = tranOther.gameObject.AddComponent<OtherSpineItem>();
                }
                spineOtherItem.SetInfo(OtherUserInfo[i].Value<JObject>());
            }
        }
    }

    /// <summary>
    /// 设置其他玩家的根节点为隐藏节点。
    /// </summary>
    public void InitOtherUserParent()
    {
        // Moves each other-user figure found under UserParent back under OtherSpineObj, hidden,
        // where ShowSpineObj picks figures by index.
        OtherSpineItem[] otherItemArray = UserParent.GetComponentsInChildren<OtherSpineItem>();
        if (otherItemArray.Length > 0)
        {
            for (int i = 0; i < otherItemArray.Length; i++)
            {
                Transform otherRootTran = otherItemArray[i].transform;
                otherRootTran.SetParent(OtherSpineObj.transform);
                otherRootTran.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 更新当前用户服装信息
    /// </summary>
    /// <param name="info"></param>
    /// <param name="spine"></param>
    public void UpdateUserDress(JArray info, SpineTool spine)
    {
        // Each entry supplies the body_part slot and spine_name for one DressUp call. An empty
        // array changes nothing.
        if (info.Count > 0)
        {
            for (int i = 0; i < info.Count; i++)
            {
                string strSlot = info[i]["body_part"].Value<string>();
                string strSpineName = info[i]["spine_name"].Value<string>();
                spine.DressUp(strSlot, strSpineName, false);
            }
        }
    }

    public Vector3 GetLevelOtherSpinePos(string levelId)
    {
        // Stays Vector3.zero when no level item matches. Otherwise the first match's position is
        // returned.
        Vector3 v = Vector3.zero;
        MapLevelItem[] levelItems = SliderObj.transform.GetComponentsInChildren<MapLevelItem>();
        for (int i = 0; i < levelItems.Length; i++)
        {
            if (levelItems[i].level.ToString() == levelId)
            {
                v = levelItems[i].ReturnPosInfo();
                break;
            }
        }
        return v;
    }

    /// <summary>
    /// 判断两个关卡的坐标来区分是否要设置成180
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public bool IsSpineRotion(string levelId)
    {
        // Items are taken in hierarchy order. For example, if the item for levelId is at index 2
        // and item 3 has a ReturnPosX no greater than item 2's, the path heads left and the result
        // is true. The last item, or an id with no item, gives false.
        bool rotate = false;
        MapLevelItem[] levelItems = SliderObj.transform.GetComponentsInChildren<MapLevelItem>();
        for (int i = 0; i < levelItems.Length; i++)
        {
            if (levelItems[i].level.ToString() == levelId)
            {
                if (i + 1 < levelItems.Length)
                {
                    if (levelItems[i + 1].ReturnPosX() <= levelItems[i].ReturnPosX())
                    {
                        rotate = true;
                    }
                    else
                    {
                        rotate = false;
                    }
                }
                else
                {
                    rotate = false;
                }
                break;
            }
        }
        return rotate;
    }

    public void SetImageSize(Texture2D tex, CircleImage Icon, float InitWidth, float InitHeigh)
    {
        // The size is first reset to the box, and each branch then fixes one side and scales the
        // other by the texture's aspect. Every branch ends with the icon inside InitWidth ×
        // InitHeigh, and smaller textures are scaled up. For example, a 200×100 box with a 400×400
        // texture lands in the first branch: the width fit would give a height of 200, which is
        // over 100, so the height is kept and the size becomes 100×100.
        Icon.rectTransform.sizeDelta = new Vector2(InitWidth, InitHeigh);
        float NewWidth = InitWidth;
        float NewHeigh = InitHeigh;
		float widthRatio;
		float heightRatio;

        if (tex.width > NewWidth && tex.height > NewHeigh)
        {
            float SetHeigh = NewWidth / tex.width * tex.height;
            if (SetHeigh > NewHeigh)
            {
                widthRatio = (float)tex.width / tex.height;


                Icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(Icon.rectTransform.pivot.x, Icon.rectTransform.pivot.y));
                Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.y * widthRatio, Icon.rectTransform.sizeDelta.y);
            }
            else
            {
                heightRatio = (float)tex.height / tex.width;
                Icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(Icon.rectTransform.pivot.x, Icon.rectTransform.pivot.y));
                Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.x, Icon.rectTransform.sizeDelta.x * heightRatio);
            }
        }
        else if (tex.width > NewWidth)
        {
            heightRatio = (float)tex.height / tex.width;
            Icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(Icon.rectTransform.pivot.x, Icon.rectTransform.pivot.y));
            Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.x, Icon.rectTransform.sizeDelta.x * heightRatio);
        }
        else if (tex.height > NewHeigh)
        {

            widthRatio = (float)tex.width / tex.height;
            Icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(Icon.rectTransform.pivot.x, Icon.rectTransform.pivot.y));
            Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.y * widthRatio, Icon.rectTransform.sizeDelta.y);
        }
        else if (((float)tex.height / tex.width) * NewWidth > NewHeigh)
        {
            widthRatio = (float)tex.width / tex.height;
            Icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(Icon.rectTransform.pivot.x, Icon.rectTransform.pivot.y));
            Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.y * widthRatio, Icon.rectTransform.sizeDelta.y);
        }
        else
        {
            heightRatio = (float)tex.height / tex.width;
            Icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(Icon.rectTransform.pivot.x, Icon.rectTransform.pivot.y));
            Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.x, Icon.rectTransform.sizeDelta.x * heightRatio);
        }
    }
}
