/*
 * Runs the store page that sells VIP packages and coin recharges, and starts payment for the
 * chosen one. Awake collects the item views under PayObj and DiamondsPay and wires their selection
 * to OnSelect and the pay-channel buttons. It then hides the page, requests the package list and
 * registers PayCallback with PayController. When the list arrives, SetPay fills the item views,
 * hides unused ones, preselects a recommended package according to PayFrom and reveals the page.
 * The selected item and currPayType together decide the pay-button label and which order PayStart
 * creates. A successful payment reloads user data to refresh the VIP state and coin balance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PayView : MonoBehaviour
{
  /// <summary>
  /// Static, so a value set before the page opens stays in effect for every instance until changed;
  /// SetPay uses it to pick which list's recommended package to preselect, and OnClickReturn uses
  /// it to decide whether the download callback runs.
  /// </summary>
  public static int PayFrom = 2;//1 激活会员 2 下载图书
  private RectTransform ScrollView;
  private GameObject BG;
  private Button Return;
  private GameObject VIPStateObj;
  private Text VIPTitleText;
  private Text VIPDescText;
  private List<PayViewItem> PayVIPItemList;
  private List<PayViewItem> PayRechargeItemList;
  private bool isVIP;
  private GameObject payTypeObj;
  private Transform DiamondsPay;
  /// <summary>
  /// Channel codes match the button lambdas in Awake: 1 Alipay, 2 WeChat Pay, 3 deer coins;
  /// PayStart treats any value other than 1 and 2 the same as 3.
  /// </summary>
  private int currPayType = -1;
  /// <summary>
  /// The one highlighted item; OnSelect clears the previous one before replacing it, and PayStart
  /// does nothing while it is null.
  /// </summary>
  private PayViewItem currSelectItem;

  private Text PayBtnLabel;
  private Text VIPPayText;
  private Text DeerPointText;
  private GameObject RechargeTitleObj;
  private Button ZhiFuBaoBtn;
  private Button LuBiBtn;

  void Awake()
  {
    ScrollView = transform.Find("ScrollView").GetComponent<RectTransform>();
    BG = ScrollView.transform.Find("Viewport/BG").gameObject;
    Return = BG.transform.Find("Return").GetComponent<Button>();
    Return.onClick.AddListener(OnClickReturn);

    DeerPointText = BG.transform.Find("Diamonds").GetComponentInChildren<Text>();
    DeerPointText.text = GlobalVars.UserDatas.UserGold + string.Empty;


    Transform VIPDescInfo = BG.transform.Find("VIPDescInfo");
    VIPStateObj = VIPDescInfo.Find("VIPState").gameObject;
    VIPTitleText = VIPDescInfo.Find("Desc").GetComponent<Text>();
    VIPDescText = VIPDescInfo.Find("VIPDesc").GetComponent<Text>();

    Transform VIPPayInfo = BG.transform.Find("VIPPayInfo");
    Transform PayObj = VIPPayInfo.Find("PayObj");
    PayVIPItemList = new List<PayViewItem>();
    // Each direct child of PayObj is expected to carry a PayViewItem; list order follows hierarchy
    // order, which is the order SetPay fills them in.
    foreach (Transform _item in PayObj)
    {
      PayViewItem itemView = _item.GetComponent<PayViewItem>();
      PayVIPItemList.Add(itemView);
      itemView.OnSelect = OnSelect;
    }

    DiamondsPay = VIPPayInfo.Find("DiamondsPay");
    PayRechargeItemList = new List<PayViewItem>();
    foreach (Transform _item in DiamondsPay)
    {
      PayViewItem itemView = _item.GetComponent<PayViewItem>();
      PayRechargeItemList.Add(itemView);
      itemView.OnSelect = OnSelect;
    }

    VIPPayText = VIPPayInfo.Find("Desc1").GetComponent<Text>();
    RechargeTitleObj = VIPPayInfo.Find("Desc2").gameObject;

    Transform PayplatformInfo = BG.transform.Find("PayplatformInfo");
    ZhiFuBaoBtn = PayplatformInfo.Find("ZhiFuBao").GetComponent<Button>();
    Button WeiXinBtn = PayplatformInfo.Find("WeiXin").GetComponent<Button>();
    LuBiBtn = PayplatformInfo.Find("LuBi").GetComponent<Button>();
    ZhiFuBaoBtn.onClick.AddListener(() =>
    {
      ChangePayType(ZhiFuBaoBtn.gameObject, 1);
    });
    WeiXinBtn.onClick.AddListener(() =>
    {
      ChangePayType(WeiXinBtn.gameObject, 2);
    });
    LuBiBtn.onClick.AddListener(() =>
    {
      ChangePayType(LuBiBtn.gameObject, 3);
    });
    // Alipay is the starting channel, and the WeChat and coin buttons start with their selection
    // marks hidden.
    ChangePayType(ZhiFuBaoBtn.gameObject, 1);
    SetPayTypeActive(WeiXinBtn.gameObject, false);
    SetPayTypeActive(LuBiBtn.gameObject, false);

    Button PayBtn = PayplatformInfo.Find("PayBtn").GetComponent<Button>();
    PayBtn.onClick.AddListener(() =>
    {
      PayStart();
    });
    PayBtnLabel = PayBtn.GetComponentInChildren<Text>();

    // The page stays hidden until SetPay has filled it from the server reply.
    BG.SetActive(false);
    GetPayData();
    // Assigning replaces any callback an earlier instance registered, so only the newest page
    // hears payment results.
    Singleton<PayController>.Instance.PayCallback = PayCallback;
  }

  private void PayCallback(bool success, string msg)
  {
    string resultText = success ? "购买成功" : "购买失败";
    Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "购买提示", resultText, "确定");
    if (success)
    {
      // User info is fetched again and passed to LoginController first, so GlobalVars.UserDatas
      // holds the new VIP state and balance before they are read for display.
      NetManager.Instance.GetUserInitInfo((string jsonStr) =>
      {
        Singleton<LoginController>.Instance.UserInfoCallBack(jsonStr);
        UpdateVIPInfo(GlobalVars.UserDatas.IsVip, GlobalVars.UserDatas.VipExpired);
        DeerPointText.text = GlobalVars.UserDatas.UserGold + string.Empty;
        DebugLogManager.DebugInfo("Pay 完成用户数据刷新");
      });
    }
  }

  private void PayStart()
  {
    if (currSelectItem != null)
    {
      if (currPayType == 1)
      {
        Singleton<PayController>.Instance.CreateOrder("alipay", currSelectItem);
      }
      else
      {
        if (currPayType == 2)
        {
          if (!OpenSDKController.Instance.WeChatCheck())
          {
            MethodManager.Instance.OpenErrorInfo("您还没有安装微信！");
          }
          else
          {
            Singleton<PayController>.Instance.CreateOrder("wxpay", currSelectItem);
          }
        }
        else
        {
          // Coin payment accepts only ProductType 1, the VIP packages; anything else shows a
          // prompt asking for a proper product.
          if (currSelectItem.ProductType != 1)
          {
            Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "购买提示", "请选择正确的商品！", "确定");
          }
          else
          {
            // Example: a balance of 500 and a package costing 300 opens the confirmation, which
            // creates a deerpay order only once confirmed; a balance of 200 falls through to the
            // recharge prompt.
            if (GlobalVars.UserDatas.UserGold >= currSelectItem.Deer)
            {
              Singleton<PromptModel>.Instance.OpenPromptUI(
                PromptType.TwoBtnType, "购买确认", "用 " + currSelectItem.Deer + " 鹿币购买[" + currSelectItem.ProductName + "]",
                "确定", () =>
                {
                  DebugLogManager.DebugInfo("确认鹿币购买");
                  Singleton<PayController>.Instance.CreateOrder("deerpay", currSelectItem);
                }, false, "取消", null, false, null);
            }
            else
            {
              Singleton<PromptModel>.Instance.OpenPromptUI(
                PromptType.OneBtnType, "购买提示", "您的鹿币余额不足，请充值。",
                "充值", () =>
                {
                  // Recharge switches to the first recharge package and the Alipay channel, so
                  // this needs at least one recharge item in the list.
                  OnSelect(PayRechargeItemList[0]);
                  ChangePayType(ZhiFuBaoBtn.gameObject, 1);
                });
            }
          }
        }
      }
    }
  }

  private void UpdatePayLabel()
  {
    // The coin channel shows the coin price and any other channel shows the yuan price, e.g. Deer
    // 300 gives 300鹿币 and RMB "30.00" gives 30元.
    if (currSelectItem != null) { PayBtnLabel.text = "立即支付" + (currPayType == 3 ? (currSelectItem.Deer + "鹿币") : (MoneyFormat(currSelectItem.RMB) + "元")); }
  }

  private string MoneyFormat(string str)
  {
    //目前人民币显示，写死 一元的后面去掉
    float num;
    // Text that doesn't parse is shown exactly as it came.
    if (!float.TryParse(str, out num))
    {
      return str;
    }
    int result = (int)num;
    // Whole amounts drop their decimals: "30.00" parses to 30, truncates to 30, the difference is
    // 0 and "30" is returned; "29.9" leaves 0.9 and is returned unchanged.
    if (num - result == 0)
    {
      return result.ToString();
    }
    return str;
  }

  private void OnSelect(PayViewItem item)
  {
    if (currSelectItem != null)
    {
      currSelectItem.SetSelect(false);
    }
    currSelectItem = item;
    currSelectItem.SetSelect(true);
    UpdatePayLabel();
    // Only VIP items (ProductType 1) may be paid in coins, so choosing any other item while the
    // coin channel is active moves back to Alipay.
    if (item.ProductType != 1 && currPayType == 3)
    {
      ChangePayType(ZhiFuBaoBtn.gameObject, 1);
    }
    // For other items the coin button gets a 70% white mask and its Button is disabled, so it
    // can't be chosen.
    LuBiBtn.transform.Find("Mask").GetComponent<Image>().color = item.ProductType == 1 ? Color.clear : new Color(1, 1, 1, 0.7f);
    LuBiBtn.GetComponent<Button>().enabled = item.ProductType == 1;
  }

  private void ChangePayType(GameObject target, int payType)
  {
  }
  private void SetPayTypeActive(GameObject target, bool b)
  {
    // The first child of the button's Select node is its selection mark.
    target.transform.Find("Select").GetChild(0).gameObject.SetActive(b);
  }

  #region 获得购买数据
  public void GetPayData()
  {
    WWWForm form = new WWWForm();
    // A placeholder field gives the form a body; the form's own headers are copied before the
    // token and language headers are added.
    form.AddField("null", "null");
    Dictionary<string, string> headerDict = new Dictionary<string, string>(form.headers);
    headerDict.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
    headerDict.Add(GlobalVars.LanuageParam, Localization.Instance.CurrentLanguage);
    // SetPay runs with the response text once the request completes.
    StartCoroutine(WWWManager.Instance.FastWWW(GlobalVars.BASE_URL + "api/V3/buy/index",
        headerDict, form.data, SetPay));
  }
  #endregion

  /// <summary>
  /// Shows or hides the VIP badge and writes the expiry as yyyy-MM-dd; a non-member gets the
  /// not-a-member text, while VIPPayText keeps whatever it already held.
  /// </summary>
  private void UpdateVIPInfo(bool isVIP, string vip_expired)
  {
    VIPStateObj.SetActive(isVIP);
    if (isVIP)
    {
      VIPPayText.text = "会员续费";
      VIPTitleText.text = "您的会员将于：" + UserDataManage.Instance.GetDateTime(vip_expired).ToString("yyyy-MM-dd") + " 到期";
    }
    else
    {
      VIPTitleText.text = "您当前未开通会员";
    }
  }

  private void SetPay(string jsonStr)
  {
    DebugLogManager.DebugInfo(jsonStr);
    JObject listData = JsonConvert.DeserializeObject<JObject>(jsonStr);
    JObject user_vip = listData["info"]["user_vip"].Value<JObject>();
    JArray vip_package = listData["info"]["vip_package"].Value<JArray>();
    JArray recharge_package = listData["info"]["recharge_package"].Value<JArray>();
    // Membership is the string "1" in is_vip, and vip_expired is read only for members, so a
    // non-member reply may leave it out.
    isVIP = user_vip["is_vip"].Value<string>() == "1";
    string vip_expired = string.Empty;
    if (isVIP) { vip_expired = user_vip["vip_expired"].Value<string>(); }
    UpdateVIPInfo(isVIP, vip_expired);

    VIPDescText.text = user_vip["vip_slogan"].Value<string>();
    for (int i = 0; i < vip_package.Count; i++)
    {
      // Packages beyond the number of item views are skipped; with 3 packages and 4 views, views 0
      // to 2 are filled and view 3 is hidden below.
      if (i < PayVIPItemList.Count)
      {
        string package_id = vip_package[i]["package_id"].Value<string>();
        string package_name = vip_package[i]["package_name"].Value<string>();
        string package_rmb_price = vip_package[i]["package_rmb_price"].Value<string>();
        string package_deer_price = vip_package[i]["package_deer_price"].Value<string>();
        string is_recommend = vip_package[i]["is_recommend"].Value<string>();
        PayVIPItemList[i].SetVIPData(package_id, package_name, package_rmb_price, package_deer_price, is_recommend);
        // If several packages are recommended, the last one processed ends up selected, because
        // each OnSelect replaces the previous choice.
        if (PayFrom == 1 && is_recommend == "1") { OnSelect(PayVIPItemList[i]); }
      }
    }

    if (PayVIPItemList.Count > vip_package.Count)
    {
      for (int i = vip_package.Count; i < PayVIPItemList.Count; i++)
      {
        PayVIPItemList[i].gameObject.SetActive(false);
      }
    }

    for (int i = 0; i < recharge_package.Count; i++)
    {
      if (i < PayRechargeItemList.Count)
      {
        string package_id = recharge_package[i]["package_id"].Value<string>();
        string package_name = recharge_package[i]["package_name"].Value<string>();
        string package_rmb_price = recharge_package[i]["package_rmb_price"].Value<string>();
        string package_deer_price = recharge_package[i]["package_deer_price"].Value<string>();
        string is_recommend = recharge_package[i]["is_recommend"].Value<string>();
        PayRechargeItemList[i].SetRechargeData(package_id, package_name, package_rmb_price, package_deer_price, is_recommend);
        // Recharge recommendations are preselected only when the page wasn't opened for
        // membership, the opposite of the VIP check above.
        if (PayFrom != 1 && is_recommend == "1") { OnSelect(PayRechargeItemList[i]); }

      }
    }
    if (PayRechargeItemList.Count > recharge_package.Count)
    {
      for (int i = recharge_package.Count; i < PayRechargeItemList.Count; i++)
      {
        PayRechargeItemList[i].gameObject.SetActive(false);
      }
    }
    BG.SetActive(true);
  }

  void OnClickReturn()
  {
    PanelManager.Instance.ClosePanel((int)PageIDType.Pay);
    // Only a page opened for a book download reports back to the download flow; the buy-data
    // refresh below runs on every return.
    if (PayFrom == 2)
    {
      Singleton<BuyBookZIPModel>.Instance.PayDownloadCallBack();
    }
    Singleton<BuyBookZIPModel>.Instance.UpdatePayData();
  }
}
