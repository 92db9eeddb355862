/*
 * Shows the item's icon, price and name when the player cannot afford it, and both buttons only
 * close the panel. Init runs once per instance on the first SetInfo, so later calls reuse the
 * found components and add no further listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyPromptView : MonoBehaviour
{
    //购买回调
    System.Action BuyCallBack;
    //界限
    Button CloseBtn;
    //购买按钮
    Button BuyBtn;

    //图片
    Image GoodsIcon;

    //价格文本
    Text GlodPrice;
    //物品名称
    Text GoodsName;

    //是否初始化
    bool IsInit;

    //物品的ID
    string GoodsID;
    //当前物品的价格
    int CurPrice;

    void Init()
    {
        if (!IsInit)
        {
            CloseBtn = transform.Find("CloseBtn").GetComponent<Button>();
            BuyBtn = transform.Find("BuyBtn").GetComponent<Button>();
            GoodsIcon = transform.Find("GoodsIcon").GetComponent<Image>();
            GlodPrice = transform.Find("GoldIcon/Gold").GetComponent<Text>();
            GoodsName = transform.Find("GoldIcon/Name").GetComponent<Text>();
            CloseBtn.onClick.AddListener(OnClickClose);
            BuyBtn.onClick.AddListener(OnClickClose);
            IsInit = true;
        }
    }

    public void SetInfo(string goodsId, string price, string name, System.Action callBack = null)
    {
        Init();
        GoodsID = goodsId;
        BuyCallBack = callBack;
        // int.Parse throws on a price that is not a whole number, before any display is updated.
        CurPrice = int.Parse(price);
        // When no icon is cached for the ID, none of the three display fields change and they keep
        // what the previous call set.
        if (Singleton<EquipmentInfoModel>.Instance.GetDicKey(goodsId) != null)
        {
            GoodsIcon.sprite = Singleton<EquipmentInfoModel>.Instance.GetDicKey(goodsId);
            GlodPrice.text = price;
            GoodsName.text = name;
        }
        else
        {
            DebugLogManager.DebugInfo("字典中没有此物品！");
        }
    }

    void OnClickClose()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.ShopBuyPromptUI);
    }
}
