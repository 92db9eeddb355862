/*
 * Confirms a shop purchase. SetInfo wires the buttons on first use and shows the item. Buy sends
 * the item ID to the server, and GetServerDataCall applies the result. Close and Cancel both just
 * close the panel.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyView : MonoBehaviour
{
    //购买回调
    System.Action BuyCallBack;
    //界限
    Button CloseBtn;
    //购买按钮
    Button BuyBtn;

    Button CancleBtn;

    Image GoodsIcon;

    Text GlodPrice;

    Text GoodsName;

    bool IsInit;

    string GoodsID;

    /// <summary>
    /// Parsed in SetInfo and subtracted from the local gold only after the server reports success.
    /// </summary>
    int CurPrice;

    void Init()
    {
        if (!IsInit)
        {
            CloseBtn = transform.Find("CloseBtn").GetComponent<Button>();
            BuyBtn = transform.Find("BuyBtn").GetComponent<Button>();
            CancleBtn = transform.Find("CancleBtn").GetComponent<Button>();
            GoodsIcon = transform.Find("GoodsIcon").GetComponent<Image>();
            GlodPrice = transform.Find("GoldIcon/Gold").GetComponent<Text>();
            GoodsName = transform.Find("GoldIcon/Name").GetComponent<Text>();
            CloseBtn.onClick.AddListener(OnClickClose);
            BuyBtn.onClick.AddListener(OnClickBuy);
            CancleBtn.onClick.AddListener(OnClickCancle);
            IsInit = true;
        }
    }

    public void SetInfo(string goodsId, string price, string name, System.Action callBack = null)
    {
        Init();
        GoodsID = goodsId;
        BuyCallBack = callBack;
        CurPrice = int.Parse(price);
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
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.ShopBuyUI);
    }

    void OnClickBuy()
    {
        DebugLogManager.DebugInfo("购买物品的ID=" + GoodsID);
        // No gold is checked or deducted here; that waits for the server reply.
        SingletonMonoBehaviour<NetManager>.Instance.ShopBuyInfo(GoodsID, GetServerDataCall);
    }

    void OnClickCancle()
    {
        OnClickClose();
    }

    //获得服务器返回信息
    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jsonData = JsonConvert.DeserializeObject<JObject>(text);
        if ((int)jsonData["errorcode"] == 0)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/Spendmoney", false);
            // With 500 gold and a price of 120 the balance becomes 380, which is then copied to
            // the model and redrawn in the shop view.
            GlobalVars.UserDatas.UserGold -= CurPrice;
            Singleton<EquipmentInfoModel>.Instance.CurGold = GlobalVars.UserDatas.UserGold;
            Singleton<EquipmentInfoModel>.Instance.shopView.UpdateGold();
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jsonData["msg"]);
            OnClickClose();
            // The panel is already closed when the callback runs; ShopGoodsInfoItem passes
            // BuySuccess here, which marks its row as bought.
            if (BuyCallBack != null)
            {
                BuyCallBack.Invoke();
            }
        }
        else
        {
            // Any nonzero errorcode leaves gold untouched and only shows the server message.
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jsonData["msg"]);
        }
    }
}
