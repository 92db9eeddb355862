/*
 * Fills one recycled shop grid row from EquipmentInfoModel.ShopInfo. UpdateItem records the row
 * index and reads the equipment or pet list. The icon comes from the model's sprite cache, or is
 * downloaded and then added to that cache. Clicking buy opens ShopBuyUI when the model's gold
 * covers the price, or ShopBuyPromptUI otherwise. Both receive BuySuccess, so a completed purchase
 * marks the row as bought.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopGoodsInfoItem : UILoopGridItem
{
    //物品图片
    Image Icon;
    //购买按钮
    Button BuyBtn;
    //金币
    Text BuyGold;
    //购买状态中的背景对象
    GameObject BuyedBGState;
    //购买状态中的购买按钮对象
    GameObject BuyedState;

    //图片初始化的宽和高
    float InitWidth;
    /// <summary>
    /// Captured once in Init before any sprite is assigned, so every icon is sized against the
    /// prefab's original box.
    /// </summary>
    float InitHeight;

    string GoodsId;
    string IconURL;
    int money;

    JArray EquipList;

    //是否初始化
    bool IsInit;
    //当前服务器返回数组下标位置
    int Index;
    //是否购买
    bool IsBuyed;
    //物品名称
    string GoodsName;

    //当前Item
    GameObject Item;
    //购买状态
    string BuyStateStr;


    /// <summary>
    /// Runs once per row; BuyState(false) starts the row in the not-bought look.
    /// </summary>
    void Init()
    {
        if (!IsInit)
        {
            Icon = transform.Find("Icon").GetComponent<Image>();
            BuyBtn = transform.Find("BuyIcon").GetComponent<Button>();
            BuyGold = BuyBtn.transform.Find("Text").GetComponent<Text>();
            BuyedBGState = transform.Find("BGState").gameObject;
            BuyedState = BuyBtn.transform.Find("BuyedState").gameObject;
            BuyBtn.onClick.AddListener(OnClickBuy);
            InitWidth = Icon.rectTransform.sizeDelta.x;
            InitHeight = Icon.rectTransform.sizeDelta.y;
            BuyState(false);
            IsInit = true;
        }
    }

    public override void UpdateItem(int _index, GameObject _item)
    {
        Init();
        Index = _index;
        Item = _item;
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        JObject shopInfo = Singleton<EquipmentInfoModel>.Instance.ShopInfo;

        // CurIsEquip chooses props_equip over props_pet, and the whole list is read again on every
        // update.
        if (Singleton<EquipmentInfoModel>.Instance.CurIsEquip)
        {
            EquipList = (JArray)shopInfo["info"]["props_equip"];
        }
        else
        {
            EquipList = (JArray)shopInfo["info"]["props_pet"];
        }

        // Every row that updates toggles the same empty-list prompt to the same value.
        if (EquipList.Count >0)
        {
            Singleton<EquipmentInfoModel>.Instance.ShopPromptObj.SetActive(false);
        }
        else
        {
            Singleton<EquipmentInfoModel>.Instance.ShopPromptObj.SetActive(true);
        }

        // With 3 entries, a row at index 5 returns here and keeps its earlier icon and texts.
        if (Index >= EquipList.Count)
        {
            return;
        }
        GoodsId = (string)EquipList[Index]["props_no"];
        IconURL = (string)EquipList[Index]["props_icon"];
        BuyGold.text = (string)EquipList[Index]["props_price"];
        money = (int)EquipList[Index]["props_price"];
        GoodsName = (string)EquipList[Index]["props_name"];
        BuyStateStr = (string)EquipList[Index]["buy_status"];

        if (Singleton<EquipmentInfoModel>.Instance.GetDicKey(GoodsId) != null)
        {
            Icon.sprite = Singleton<EquipmentInfoModel>.Instance.GetDicKey(GoodsId);
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, InitWidth, InitHeight);
        }
        else
        {
            // Copied to a local so the download callback compares against the ID this request was
            // for, not the ID the recycled row holds later.
            string goodsId = GoodsId;
            StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(IconURL, www => WWWCallBack(www, goodsId)));
        }

        if (BuyStateStr == "1")
        {
            BuyState(true);
        }
        else
        {
            BuyState(false);
        }
    }

    void OnClickBuy()
    {
        // With 300 gold and a price of 300 the buy panel opens; at 299 gold the prompt opens
        // instead.
        if (Singleton<EquipmentInfoModel>.Instance.CurGold >= money)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.ShopBuyUI, false, false, false);
            ShopBuyView BuyView = ResManager.GetInstance().GetCompentForID<ShopBuyView>((int)ModuleID.ShopBuyUI);
            BuyView.SetInfo(GoodsId, money.ToString(), GoodsName, BuySuccess);
        }
        else
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.ShopBuyPromptUI, false, false, false);
            ShopBuyPromptView BuyView = ResManager.GetInstance().GetCompentForID<ShopBuyPromptView>((int)ModuleID.ShopBuyPromptUI);
            BuyView.SetInfo(GoodsId, money.ToString(), GoodsName, BuySuccess);
        }
    }

    //goodsId的图片：物品仍显示它时才替换
    void WWWCallBack(WWW www, string goodsId)
    {
        Texture2D tex = www.texture;
        Sprite _sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        // If the row has since been reused for another item, the sprite is only cached and not
        // shown.
        if (goodsId == GoodsId)
        {
            Icon.sprite = _sprite;
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, InitWidth, InitHeight);
            Icon.gameObject.SetActive(true);
        }
        www.Dispose();
        Singleton<EquipmentInfoModel>.Instance.AddDataToDic(goodsId, _sprite);
    }

    //购买状态
    void BuyState(bool state)
    {
        BuyedBGState.SetActive(state);
        BuyedState.SetActive(state);
    }

    //购买成功回调
    void BuySuccess()
    {
        BuyState(true);
        // Keeps BuyStateStr in step with the shown state until the next UpdateInfo reads
        // buy_status again.
        BuyStateStr = "1";
    }
}
