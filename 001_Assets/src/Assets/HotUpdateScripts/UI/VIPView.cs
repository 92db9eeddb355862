/*
 * Runs the membership purchase panel. Awake turns each child of PayObj into a PayViewItem and
 * keeps the buy button disabled. Every OnEnable refreshes the coin balance and requests package
 * data, and SetPay fills the items, selects the recommended one and enables buying. OnClickPay
 * either asks to confirm a coin payment through PayController or, when coins fall short, shows a
 * recharge prompt that opens the balance panel. A successful payment refreshes user data from the
 * server and reports whether membership was opened or renewed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class VIPView : MonoBehaviour
{
    private Action ReturnCallBack;

    //返回
    private Button Return;

    //鹿币
    private Button DiamondsBtn;

    //支付按钮
    private Button PayBtn;

    //鹿币不足时进行充值的弹窗提示
    private GameObject PayPrompt;

    //关闭充值提示弹窗
    private Button PayCloseBtn;

    //去充值按钮
    private Button GoPay;

    private GameObject VIPStateObj;
    private Text VIPTitleText;

    private Text VIPDescText;

    private Text VIPPayText;

    private Text DeerPointText;


    private Text PayBtnLabel;
    private bool isVIP;

    private List<PayViewItem> PayVIPItemList;

    private int NeedPayMoney;

    private PayViewItem currSelectItem;

    private Transform PayObj;

    private void Awake()
    {
        Return = transform.Find("Return").GetComponent<Button>();
        DiamondsBtn = transform.Find("Diamonds").GetComponent<Button>();
        PayBtn = transform.Find("PayBtn").GetComponent<Button>();

        PayPrompt = transform.Find("PayPrompt").gameObject;
        PayCloseBtn = PayPrompt.transform.Find("BGBtn").GetComponent<Button>();
        GoPay = PayPrompt.transform.Find("PayBtn").GetComponent<Button>();

        Transform infoTrans = transform.Find("VIPDescInfo");
        VIPStateObj = infoTrans.Find("VIPState").gameObject;
        VIPTitleText = infoTrans.Find("Desc").GetComponent<Text>();
        VIPDescText = infoTrans.Find("VIPDesc").GetComponent<Text>();
        PayBtnLabel = PayBtn.transform.Find("goldNum").GetComponent<Text>();

        Transform payInfoTrans = transform.Find("VIPPayInfo");
        PayObj = payInfoTrans.Find("PayObj");

        PayVIPItemList = new List<PayViewItem>();

        // Items are matched to children in order, and their count fixes how many packages can ever
        // be shown.
        foreach (Transform childTrans in PayObj)
        {
            PayViewItem item = childTrans.gameObject.AddComponent<PayViewItem>();
            item.Init(0, null);
            PayVIPItemList.Add(item);
            item.OnSelect = OnSelect;
        }

        VIPPayText = payInfoTrans.Find("Desc1").GetComponent<Text>();

        DeerPointText = transform.Find("Diamonds").GetComponentInChildren<Text>();
        DeerPointText.text = GlobalVars.UserDatas.UserGold + string.Empty;

        Return.onClick.AddListener(OnClickReturn);
        DiamondsBtn.onClick.AddListener(OnClickDiamonds);
        PayBtn.onClick.AddListener(OnClickPay);
        // Buying stays disabled and the package list hidden until SetPay has filled them from a
        // server response.
        PayBtn.interactable = false;

        PayCloseBtn.onClick.AddListener(OnClickBG);
        GoPay.onClick.AddListener(OnClickGoPay);

        PayObj.gameObject.SetActive(false);
        PayBtnLabel.text = string.Empty;
    }

    private void OnEnable()
    {
        UpdateDeerPoint();
        GetPayData();
    }

    public void SetReturnCallBack(Action returnCallBack)
    {
        ReturnCallBack = returnCallBack;
    }

    public void UpdateDeerPoint()
    {
        DeerPointText.text = GlobalVars.UserDatas.UserGold + string.Empty;
    }

    private void OnClickReturn()
    {
        // OnDisable clears ReturnCallBack, so the callback is read into a local first. If closing
        // the panel disables this object, the field is already null afterwards.
        Action returnCallBack = ReturnCallBack;
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.PayUI);
        if (returnCallBack != null)
        {
            returnCallBack();
        }

        Singleton<BuyBookZIPModel>.Instance.UpdatePayData();
    }

    private void OnDisable()
    {
        ReturnCallBack = null;
    }

    private void OnClickDiamonds()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.MyBalanceUI, false, false, false);
    }

    private void OnClickPay()
    {
        // With nothing selected, the click does nothing. The balance is compared with the selected
        // item's coin price: enough coins opens a confirm dialog, otherwise the recharge prompt
        // appears.
        if (currSelectItem != null)
        {
            //如果当前用户鹿币足够就弹确认支付框，如果不够则弹出充值界面
            if (GlobalVars.UserDatas.UserGold >= currSelectItem.Deer)
            {
                Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.TwoBtnType, "确认购买", "购买[" + currSelectItem.ProductName + "]需要" + currSelectItem.Deer + "个鹿币，是否购买？", "确定", () =>
                {
                    //这里进行支付
                    DebugLogManager.DebugInfo("确认鹿币购买");

                    // The callback is set on PayController before CreateOrder, so it is in place
                    // when the order starts.
                    Singleton<PayController>.Instance.PayCallback = PayCallback;
                    Singleton<PayController>.Instance.CreateOrder("deerpay", currSelectItem, null);
                }, false, "取消", null, false, null);
            }
            else
            {
                PayPrompt.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 关闭充值提示
    /// </summary>
    private void OnClickBG()
    {
        PayPrompt.SetActive(false);
    }

    /// <summary>
    /// 确认要进行充值
    /// </summary>
    private void OnClickGoPay()
    {
        PayPrompt.SetActive(false);
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.MyBalanceUI, false, false, false);
        MyBalanceView myBalanceView = ResManager.GetInstance().GetCompentForID<MyBalanceView>((int)ModuleID.MyBalanceUI);
        // The recharge amount covers only the shortfall, scaled by 0.01 and rounded up. A price of
        // 1500 with 320 coins gives 1180 × 0.01 = 11.8, passed as 12.
        myBalanceView.SetPayVal(Mathf.CeilToInt((currSelectItem.Deer - GlobalVars.UserDatas.UserGold) * 0.01f));
    }

    /// <summary>
    /// 拉取数据
    /// </summary>
    public void GetPayData()
    {
        WWWForm form = new WWWForm();
        form.AddField("null", "null");
        // The form's own headers are copied before the auth token and current language are added
        // under the names GlobalVars gives them.
        Dictionary<string, string> headers = new Dictionary<string, string>(form.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(GlobalVars.BASE_URL + "api/V3/buy/index", headers, form.data, SetPay));
    }

    private void SetPay(string jsonStr)
    {
        DebugLogManager.DebugInfo(jsonStr);
        JObject jInfo = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr, null);
        // A null parse result leaves the panel as it was, with buying still disabled on first
        // load.
        if (jInfo != null)
        {

            JObject jUserVip = jInfo["info"]["user_vip"].Value<JObject>();
            JArray jVip = jInfo["info"]["vip_package"].Value<JArray>();
            JArray jCoin = jInfo["info"]["recharge_package"].Value<JArray>();
            // Membership counts only when is_vip is exactly "1", and the expiry is read only in
            // that case.
            isVIP = jUserVip["is_vip"].Value<string>() == "1";

            string timeStr = string.Empty;
            if (isVIP)
            {
                timeStr = jUserVip["vip_expired"].Value<string>();
            }
            UpdateVIPInfo(isVIP,timeStr);
            
            VIPDescText.text = jUserVip["vip_slogan"].Value<string>();

            // Packages fill items by index, and packages beyond the item count are ignored. Each
            // package marked is_recommend "1" is selected; since OnSelect deselects the previous
            // item, the last recommended package stays selected.
            for (int i = 0; i < jVip.Count; i++)
            {
                if (i < PayVIPItemList.Count)
                {
                    string id = jVip[i]["package_id"].Value<string>();
                    string proName = jVip[i]["package_name"].Value<string>();
                    string rmb = jVip[i]["package_rmb_price"].Value<string>();
                    string deer = jVip[i]["package_deer_price"].Value<string>();
                    string isRecom = jVip[i]["is_recommend"].Value<string>();

                    PayVIPItemList[i].SetVIPData(id, proName, rmb, deer, isRecom);

                    if (isRecom == "1")
                    {
                        OnSelect(PayVIPItemList[i]);
                    }
                }
            }

            // Items with no package are hidden: with 5 items and 3 packages, items 3 and 4 are
            // hidden.
            if (PayVIPItemList.Count > jVip.Count)
            {
                for (int i = jVip.Count; i < PayVIPItemList.Count; i++)
                {
                    PayVIPItemList[i].gameObject.SetActive(false);
                }
            }

            PayObj.gameObject.SetActive(true);
            PayBtn.interactable = true;
        }

    }

    private void UpdateVIPInfo(bool isVIP,string vip_expired)
    {
        Debug.Log("UpdateVIPInfo isVIP=" + isVIP+" vip_expired="+vip_expired);
        VIPStateObj.SetActive(isVIP);
        // Also writes the flag into global user data, which PayCallback reads to tell opening from
        // renewal.
        GlobalVars.UserDatas.IsVip = isVIP;
        // Only the VIP branch sets VIPPayText; the non-VIP branch leaves it unchanged.
        if (isVIP)
        {
            VIPPayText.text = "会员续费";
            VIPTitleText.text = "您的会员将于：" + Singleton<UserDataManage>.Instance.GetDateTime(vip_expired).ToString("yyyy-MM-dd") + " 到期";
        }
        else 
        {
            VIPTitleText.text = "您当前未开通会员";
        }

    }

    private void OnSelect(PayViewItem item)
    {
        // Keeps a single selection: the previous item is deselected before the new one is marked
        // and its coin price shown on the buy button.
        if (currSelectItem != null)
        {
            currSelectItem.SetSelect(false);
        }

        currSelectItem = item;
        currSelectItem.SetSelect(true);

        UpdatePayLabel();

    }

    private void UpdatePayLabel()
    {
        if (currSelectItem != null)
        {
            PayBtnLabel.text = string.Empty + currSelectItem.Deer;
        }
    }

    private void PayCallback(bool success, string msg)
    {
        if (success)
        {
            // Captured before the refresh, because the refreshed data overwrites IsVip. A user who
            // was not VIP beforehand gets the "opened" message rather than "renewed".
            bool isNew = !GlobalVars.UserDatas.IsVip;

            SingletonMonoBehaviour<NetManager>.Instance.GetUserInitInfo((jsonStr) =>
            {
                //-------------这里实际已经做了本地数据缓存
                Singleton<LoginController>.Instance.UserInfoCallBack(jsonStr);
                // Runs after LoginController has handled the new user info, so the VIP state,
                // expiry and coin balance shown come from the refreshed data.
                UpdateVIPInfo(GlobalVars.UserDatas.IsVip, GlobalVars.UserDatas.VipExpired);
                DeerPointText.text = GlobalVars.UserDatas.UserGold + string.Empty;
                DebugLogManager.DebugInfo("Pay 完成用户数据刷新");
                //--------更新用户信息，这里是会员充值，必须刷新用户本地数据
                SingletonMonoBehaviour<MethodManager>.Instance.UpdateUserDataInfo();

                string str = (isNew ? "开通" : "续费") + "会员成功，有效期至" + Singleton<UserDataManage>.Instance.GetDateTime(GlobalVars.UserDatas.VipExpired).ToString("yyyy年MM月dd日");
                Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "购买提示", str, "确定");
            });
            
        }
        else
        {

            Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "购买提示", "交易失败，请重新尝试", "确定");
        }

    }
}
