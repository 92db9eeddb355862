using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// Panel 8 ("UI_Map"): a level map with its levels, the child's avatar and the other children's heads.
/// Opened from the level list (LoadingView: MapModel.IsLevelEntermMap) or in the map scene after a reading (MapInit).
/// The GETMAP_URL reply: info.map_url (the picture, already in MapModel.MapSprite), info.level_info[] (the levels:
/// level_no, level_x, level_y, level_icon, new_status), info.current_level_no and info.game_pass (where the child is,
/// read when entered from the list; after a reading the page-finish reply said it), info.other_user[] (userLevel,
/// user_nickname, userheadurl), info.user_dress[] (body_part, spine_name).
/// </summary>
public class MapView : MonoBehaviour {
    /// <summary>Whether the current level is still to be shown (ShowLevelIconDeal clears it once it shows).</summary>
    public bool IsShowCurLevel;
    /// <summary>The height of the map picture.</summary>
    public float MapHeight;
    /// <summary>The "new" tag put on the level just reached.</summary>
    public RectTransform NewImage;

    private Image MapImage;
    private MapItem Levels;
    private Transform UserParent;
    private RectTransform UserSpine;
    private GameObject OtherSpineObj;
    private GameObject CompleteEffect;
    private Button ReturnBtn;

    void Awake() {
        MapImage = transform.Find("Map").GetComponent<Image>();
        Levels = MapImage.transform.Find("Levels").GetComponent<MapItem>();
        UserParent = MapImage.transform.Find("Users");
        UserSpine = UserParent.Find("UserSpine").GetComponent<RectTransform>();
        OtherSpineObj = transform.Find("OtherSpine").gameObject;
        NewImage = transform.Find("NewImage").GetComponent<RectTransform>();
        CompleteEffect = transform.Find("CompleteEffect").gameObject;
        ReturnBtn = transform.Find("ReturnBtn").GetComponent<Button>();
        ReturnBtn.onClick.AddListener(OnClickReturn);
    }

    /// <summary>
    /// Shows the map of the reply (GETMAP_URL): picture, levels, avatar and the other children.
    /// After a level-up the avatar waits on the last level until the level's stars have shown (ContinueShow).
    /// </summary>
    public void SetInfo(JObject json) {
        MapModel model = Singleton<MapModel>.Instance;
        JObject info = (JObject)json["info"];
        model.mapView = this;
        model.SliderObj = Levels.gameObject;
        model.UserParent = UserParent;
        model.SpineRect = UserSpine;
        model.CurUserSpine = UserSpine.GetComponent<SpineTool>();
        model.OtherSpineObj = OtherSpineObj;
        model.IsMove = false;
        IsShowCurLevel = true;
        CompleteEffect.SetActive(false);
        NewImage.SetParent(transform, false);
        NewImage.gameObject.SetActive(false);

        //the picture
        Sprite map = model.MapSprite;
        MapImage.sprite = map;
        MapImage.rectTransform.sizeDelta = new Vector2(map.rect.width, map.rect.height);
        MapHeight = map.rect.height;

        if (model.IsLevelEntermMap) {
            //entered from the level list: the reply says where the child is
            model.CurLevelId = (string)info["current_level_no"];
            model.LastLevelId = model.CurLevelId;
            model.IsLevelAllComplete = (int)info["game_pass"] == 1;
        }

        //the others' heads go back to their holder; as many are shown as it holds
        model.InitOtherUserParent();
        JArray others = (JArray)info["other_user"] ?? new JArray();
        model.OtherUserInfo = new JArray(others.Take(OtherSpineObj.transform.childCount));
        model.UpdateUserDress((JArray)info["user_dress"] ?? new JArray(), model.CurUserSpine);

        JArray levels = (JArray)info["level_info"];
        Levels.SetInfo(levels);
        model.GetUserPos(levels);
        bool walks = !model.IsLevelEntermMap && model.IsUpgrade && !model.IsLevelAllComplete;
        model.GetSpinePos(walks ? model.LastLevelPos : model.CurLevelPos);
        model.ShowSpineObj();
        if (!model.IsLevelEntermMap && !model.IsUpgrade) {
            //read without a level-up: the current level shows at once
            model.ShowLevelIconDeal();
        }
    }

    /// <summary>
    /// Resumes the avatar's walk (the level-up stars have shown): it walks to the level reached.
    /// </summary>
    public void ContinueShow() {
        Singleton<MapModel>.Instance.GetSpineMove();
    }

    /// <summary>
    /// Plays the all-levels-passed effect.
    /// </summary>
    public void ShowCompleteEffect() {
        CompleteEffect.SetActive(true);
    }

    void OnClickReturn() {
        if (Singleton<MapModel>.Instance.IsLevelEntermMap) {
            Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.MapUI);
        } else {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
        }
    }
}
