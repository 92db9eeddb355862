/*
 * Fills one recycled grid cell with one owned prop, taken from either the equipment list or the
 * pet list of the user info in EquipmentInfoModel, depending on CurIsEquip. Icons are taken from
 * the model's sprite cache by goods id, or else downloaded and added to that cache. Props that are
 * already worn are registered in the model's change dictionary under their body slot. Clicking a
 * prop that is not worn yet dresses it onto the spine model and refreshes the equipment view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class EquipmentInfoItem : UILoopGridItem {

    Image Icon;
    Button button;
    public GameObject State;
    /// <summary>
    /// The icon's starting size is captured once and passed to ImageEffectManager each time a
    /// sprite is applied.
    /// </summary>
    float InitWidth;
    float InitHeight;
    public string GoodsId;
    string IconURL;
    string EquState;
    JArray EquipList;
    /// <summary>
    /// Makes sure the component lookups and the click listener are set up only once, even though
    /// UpdateItem runs on every recycle.
    /// </summary>
    bool IsInit;
    int Index;
    public string slot;
    string propName;
    private void Init()
    {
        if (!IsInit)
        {
            Icon = transform.Find("Icon").GetComponent<Image>();
            button = transform.GetComponent<Button>();
            State = transform.Find("state").gameObject;

            button.onClick.AddListener(OnClick);
            InitWidth = Icon.rectTransform.sizeDelta.x;
            InitHeight = Icon.rectTransform.sizeDelta.y;

            State.SetActive(false);
            IsInit = true;
        }
    }
    public override void UpdateItem(int _index, GameObject _item)
    {
        Init();
        Index = _index;
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        JObject UserInfo = Singleton<EquipmentInfoModel>.Instance.UserInfo;
        if (Singleton<EquipmentInfoModel>.Instance.CurIsEquip)
        {
            EquipList = UserInfo["info"]["props_equip"].Value<JArray>();
            // The shared prompt text is rewritten on every cell update and shown only when the
            // chosen list is empty.
            Singleton<EquipmentInfoModel>.Instance.PromptText.GetComponent<Text>().text = "可至商店购买或阅读绘本获得";
        }
        else
        {
            EquipList = UserInfo["info"]["props_pet"].Value<JArray>();
            Singleton<EquipmentInfoModel>.Instance.PromptText.GetComponent<Text>().text = "暂未上线,敬请期待!";
        }
        if (EquipList.Count > 0)
        {
            Singleton<EquipmentInfoModel>.Instance.PromptText.SetActive(false);
        }
        else
        {
            Singleton<EquipmentInfoModel>.Instance.PromptText.SetActive(true);
        }
        // Cells beyond the list return early and keep their earlier contents.
        if (Index >= EquipList.Count)
            return;
        GoodsId = EquipList[Index]["props_no"].Value<string>();
        IconURL = EquipList[Index]["props_icon"].Value<string>();
        slot = EquipList[Index]["body_part"].Value<string>();
        propName = EquipList[Index]["spine_name"].Value<string>();
        EquState = EquipList[Index]["dress_status"].Value<string>();

        // A cache hit sets the sprite at once; otherwise the icon is downloaded.
        if(Singleton<EquipmentInfoModel>.Instance.GetDicKey(GoodsId)!=null)
        {
            Icon.sprite = Singleton<EquipmentInfoModel>.Instance.GetDicKey(GoodsId);
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, InitWidth, InitHeight);
        }
        else
        {
            // The id is copied so the callback can compare it with the GoodsId the cell holds when
            // the download finishes.
            string goodsId = GoodsId;
            StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(IconURL, www => WWWCallBack(www, goodsId)));
        }
        if (EquState == "1")
        {
            State.SetActive(true);
            // A worn prop registers "GoodsId@spineName" under its slot, for example "105@hat_a"
            // under "head".
            Singleton<EquipmentInfoModel>.Instance.AddDdataToChangeDic(slot, GoodsId + "@" + propName);
        }
        else
        {
            State.SetActive(false);
        }
    }
    //goodsId的图片：物品仍显示它时才替换
    void WWWCallBack(WWW www, string goodsId)
    {
        Texture2D texture = www.texture;
        Sprite spr = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (goodsId == GoodsId)
        {
            Icon.sprite = spr;
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, InitWidth, InitHeight);
            Icon.gameObject.SetActive(true);
        }
        // The sprite is cached under its own goods id even when the cell has moved on to another
        // prop.
        www.Dispose();
        Singleton<EquipmentInfoModel>.Instance.AddDataToDic(goodsId,spr);
    }
    void OnClick()
    {
        DebugLogManager.DebugInfo(slot + "@" + propName);
        // A prop whose id already appears in the change data is ignored, so clicking a worn item
        // does nothing.
        if (!Singleton<EquipmentInfoModel>.Instance.GetChangePropData().Contains(GoodsId))
        {
            //更新本地模型的数据
            Singleton<EquipmentInfoModel>.Instance.AddDdataToChangeDic(slot, GoodsId + "@" + propName);
            Singleton<EquipmentInfoModel>.Instance.spineTool.DressUp(slot, propName, false);
            Singleton<EquipmentInfoModel>.Instance.UpdateEquState();
            Singleton<EquipmentInfoModel>.Instance.EquView.OnClickChange();
        }
        

    }
    
	
}
