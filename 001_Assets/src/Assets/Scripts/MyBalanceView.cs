/*
 * Runs the balance and top-up screen: it shows the coin balance, fills recharge packages from the
 * server, lets the user pick one or type a custom amount, and starts payment either in an app or
 * through a QR code that is then polled. Awake binds controls by child name, turns each child of
 * VIPPayInfo into a PayViewItem and requests the package list, which SetPay spreads over those
 * items by index. currSelectItem is the selection every pay action reads, and hasQueryOrder links
 * the polling coroutine to PayCallback. Activation codes are redeemed separately and update the
 * global user data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MyBalanceView : MonoBehaviour{
    Action CloseCallBack;
    Button Return;
    GameObject PayObj;
    Button PayCloseBG;
    Button ZhiFuBao;
    Button ZhiFuBaoMa;
    Button WeiXin;
    Button WeiXinMa;
    Button HistoricalRecords;//历史充值订单
    Text PayText;
    Text PayBtnLabel;
    List<PayViewItem> PayItemList;
    /// <summary>
    /// Package the pay actions act on; it stays null until OnSelect runs, and the order buttons do
    /// nothing while it is null.
    /// </summary>
    PayViewItem currSelectItem;
    [HideInInspector]
    public int payValue;
    GameObject CustomUI;
    Button ConfirmBtn;
    Text ShowPayContent;
    public InputField CustomInput;
    GameObject CustomBG;

    Button Exchange;
    InputField InputText;

    void Awake(){
        Return = transform.Find("Return").GetComponent<Button>();
        PayObj = transform.Find("PayObj").gameObject;
        PayCloseBG = PayObj.GetComponent<Button>();
        ZhiFuBao = PayObj.transform.Find("ZhiFuBao").GetComponent<Button>();
        WeiXin = PayObj.transform.Find("WeiXin").GetComponent<Button>();
        WeiXinMa = PayObj.transform.Find("WeiXinMa").GetComponent<Button>();
        ZhiFuBaoMa = PayObj.transform.Find("ZhiFuBaoMa").GetComponent<Button>();
        HistoricalRecords = transform.Find("HistoricalRecords").GetComponent<Button>();
        CustomUI = transform.Find("CustomUI").gameObject;
        ConfirmBtn = CustomUI.transform.Find("Confirm").GetComponent<Button>();
        ShowPayContent = CustomUI.transform.Find("ShowContent").GetComponent<Text>();
        CustomInput = CustomUI.transform.Find("InputField").GetComponent<InputField>();
        CustomBG = transform.Find("BG").gameObject;

        var VipPayInfo = transform.Find("VIPPayInfo");
        
        PayItemList = new List<PayViewItem>();
        // Items are created in child order, and SetPay fills them by that same index, so child
        // order decides which package lands where.
        foreach (Transform childTrans in VipPayInfo)
        {
            PayViewItem item = childTrans.gameObject.AddComponent<PayViewItem>();
            item.Init(1, this);
            PayItemList.Add(item);
            item.OnSelect = OnSelect;
        }
        Button PayBtn = transform.Find("PayBtn").GetComponent<Button>();
        PayBtn.onClick.AddListener(OnClickPay);
        PayBtnLabel = PayBtn.GetComponentInChildren<Text>();
        // Balance is shown once here and rewritten only by PayCallback after a successful payment.
        transform.Find("Money").GetComponent<Text>().text = GlobalVars.UserDatas.UserGold + string.Empty;
        Return.onClick.AddListener(OnClickReturn);
        PayCloseBG.onClick.AddListener(OnClickPayClose);
        ZhiFuBao.onClick.AddListener(OnClickZhiFuBao);
        WeiXin.onClick.AddListener(OnClickWeiXin);
        WeiXinMa.onClick.AddListener(OnClickWeiXinMa);
        ZhiFuBaoMa.onClick.AddListener(OnClickZhiFuBaoMa);
        HistoricalRecords.onClick.AddListener(OnClickHistorical);
        ConfirmBtn.onClick.AddListener(OnClickConfirmBtn);
        GetPayData();
        CustomInput.onValueChanged.AddListener(CustomValue);
        Exchange = transform.Find("Exchange").GetComponent<Button>();
        InputText = transform.Find("InputField").GetComponent<InputField>();
        Exchange.onClick.AddListener(OnClickExchange);
    }

    void OnClickExchange()
    {
        // An empty code shows an error and sends no request.
        if (!String.IsNullOrEmpty(InputText.text))
            NetManager.Instance.GetActivationCodeToServer(InputText.text, ActivationCodeCallBack);
        else
            MethodManager.Instance.OpenErrorInfo("请输入激活码！");
    }

    /// <summary>
    /// 激活码回调
    /// </summary>
    /// <returns></returns>
    void ActivationCodeCallBack(string str)
    {
        Debug.Log("激活码数据==="+str);
        // If ToJObject yields null, no prompt or update happens at all.
        var _jobj = MethodManager.Instance.ToJObject(str);
        if (_jobj != null)
        {
            // The server message is shown for every parsed reply, before the code type is checked,
            // so unknown types still get the prompt.
            PromptModel.Instance.OpenPromptUI(PromptType.OneBtnType, "兑换提示", _jobj["msg"].Value<string>(), "知道了");
            // A vip code sets expiry, the vip flag and the balance; user_money arrives as a string
            // and is parsed to an int.
            if (_jobj["info"]["active_code_type"].Value<string>() == "vip")
            {
                    MethodManager.Instance.OpenErrorInfo(_jobj["msg"].Value<string>());

                    GlobalVars.UserDatas.VipExpired = _jobj["info"]["vip_expired"].Value<string>();
                    Debug.Log("激活码兑换会员有效期=="+GlobalVars.UserDatas.VipExpired);
                    GlobalVars.UserDatas.IsVip = true;
                    GlobalVars.UserDatas.UserGold = int.Parse(_jobj["info"]["user_money"].Value<string>());
                    // Other open views are refreshed from the updated global data; the null checks
                    // skip views that are not loaded.
                    var fsv = ResManager.GetInstance().GetCompentForID<FamilySetView>((int)ModuleID.FamilySetUI);
                Debug.Log("激活之后的钱==="+GlobalVars.UserDatas.UserGold);
                if (fsv != null)
                    {
                    Debug.Log( "刷新家长设置余额");
                        fsv.UpdateUserInfo();
                    }
                    //首页更新金币显示
                    var mv = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
                    if (mv != null)
                    {
                    Debug.Log("刷新主界面设置余额");
                     mv.UpdateUserInfo();
                    }
                
            }
            //鹿币书币
            else if (_jobj["info"]["active_code_type"].Value<string>() == "recharge")
            {
                    MethodManager.Instance.OpenErrorInfo(_jobj["msg"].Value<string>());

                    GlobalVars.UserDatas.UserGold = int.Parse(_jobj["info"]["user_money"].Value<string>());
                    var fsv = ResManager.GetInstance().GetCompentForID<FamilySetView>((int)ModuleID.FamilySetUI);
                Debug.Log("激活之后的钱==="+GlobalVars.UserDatas.UserGold);
                if (fsv != null)
                    {
                    Debug.Log( "刷新家长设置余额");
                        fsv.UpdateUserInfo();
                    }
                    //首页更新金币显示
                    var mv = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
                    if (mv != null)
                    {
                    Debug.Log("刷新主界面设置余额");
                    mv.UpdateUserInfo();
                    }
            }
        }
    }
    /// <summary>
    /// Runs on every change of the custom input; empty text is ignored, so clearing the field
    /// leaves the last amount and label in place.
    /// </summary>
    void CustomValue(string val)
    {
        if (!string.IsNullOrEmpty(val))
        {
            // The raw text goes to the selected item, which is where the pay label and order read
            // the amount from.
            currSelectItem.InputChangeHandler(val);
            // Preview uses 100 coins per unit of money, e.g. input 12 shows 1200.
            ShowPayContent.text = "￥" + val + "=鹿币" + (int.Parse(val) * 100);
            UpdatePayLabel();
        }
        
    }

    public void SetCloseCall(Action closeCallBack = null){
        CloseCallBack = closeCallBack;

    }
    /// <summary>
    /// The close callback is cleared on disable, so a caller must set it again for each opening.
    /// </summary>
    void OnDisable(){
        CloseCallBack = null;
    }
    /// <summary>
    /// Runs the caller's callback first, then removes this panel and refreshes pay data and the
    /// main and family views so they show the new balance.
    /// </summary>
    void OnClickReturn(){
        if (CloseCallBack != null){
            CloseCallBack();
        }

        PanelManager.Instance.DeletePanel((int) UIPlanelID.MyBalanceView);
        Singleton<BuyBookZIPModel>.Instance.UpdatePayData();
        var mv = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
        if (mv != null)
        {
            mv.UpdateUserInfo();
        }
        var fsv = ResManager.GetInstance().GetCompentForID<FamilySetView>((int)ModuleID.FamilySetUI);
        if (fsv != null)
        {
            fsv.UpdateUserInfo();
        }

    }
    void OnClickPayClose(){
        PayObj.SetActive(false);
    }
    /// <summary>
    /// Opens the payment method chooser only when a package is selected and, for the custom
    /// package, an amount has been typed.
    /// </summary>
    void OnClickPay(){
        if (currSelectItem != null){
            if (currSelectItem.isCustom) {
                if (string.IsNullOrEmpty(currSelectItem.RMB)){
                    MethodManager.Instance.OpenErrorInfo("请输入有效充值金额！");
                }
                else {
                    PayObj.SetActive(true);
                }
            }
            else {
                PayObj.SetActive(true);
            }
            
        } else{
            MethodManager.Instance.OpenErrorInfo("请选择有效充值金额");
        }
    }

    void OnClickZhiFuBao(){
        if (currSelectItem != null){
            // PayCallback is registered before the order is created so the result of this order
            // comes back here.
            PayController.Instance.PayCallback = PayCallback;
            PayController.Instance.CreateOrder("alipay", currSelectItem);
        }
    }
    void OnClickWeiXin(){
        if (currSelectItem != null){
            // The app check runs before any order, so no order is created when the app is missing.
            bool hasWeChat = OpenSDKController.Instance.WeChatCheck();
            if (!hasWeChat) {
                MethodManager.Instance.OpenErrorInfo("您还没有安装微信！");
            }
            else {
                PayController.Instance.PayCallback = PayCallback;
                PayController.Instance.CreateOrder("wxpay", currSelectItem);
            }

        }
    }

    void OnClickWeiXinMa(){
        if (currSelectItem != null){
            // QR orders report through QRCodeOrderCallback instead; PayCallback is only registered
            // once polling starts.
            PayController.Instance.CreateOrder("wxpay_scan", currSelectItem, QRCodeOrderCallback);
        }
    }

    void OnClickZhiFuBaoMa(){
        if (currSelectItem != null){
            PayController.Instance.CreateOrder("alipay_scan", currSelectItem, QRCodeOrderCallback);
        }
    }

    void OnClickHistorical(){
        PanelManager.Instance.OpenPanel((int) UIPlanelID.HistoricalView,true,false,false);
    }

    /// <summary>
    /// Closes the custom input either way, and opens the payment chooser only for a positive
    /// amount, so 0 just closes it.
    /// </summary>
    void OnClickConfirmBtn(){
        CustomUI.SetActive(false);
        CustomBG.SetActive(false);
        if (!string.IsNullOrEmpty(currSelectItem.RMB) && int.Parse(currSelectItem.RMB) > 0){
            PayObj.SetActive(true);
        }
    }
    /// <summary>
    /// Sends a placeholder form field with the auth token and current language headers; SetPay
    /// handles the reply.
    /// </summary>
    public void GetPayData(){
        WWWForm form = new WWWForm();
        form.AddField("null", "null");
        Dictionary<string, string> headers = new Dictionary<string, string>(form.headers);
        headers.Add(GlobalVars.TokenParam, GlobalVars.AUTH_TOKEN);
        headers.Add(GlobalVars.LanuageParam, Singleton<Localization>.Instance.CurrentLanguage);
        StartCoroutine(WWWManager.Instance.FastWWW(GlobalVars.BASE_URL + "api/V3/buy/index", headers, form.data, SetPay));
    }

    void SetPay(string jsonStr){
        DebugLogManager.DebugInfo(jsonStr);
        var jobj = JsonConvert.DeserializeObject<JObject>(jsonStr);
        var userVipInfo = jobj["info"]["user_vip"].Value<JObject>();
        var vipPackage = jobj["info"]["vip_package"].Value<JArray>();
        var rechargePackage = jobj["info"]["recharge_package"].Value<JArray>();
        // Stops at the shorter of the two lists, so extra packages are dropped and extra items
        // keep their old content.
        for (var i = 0; i < rechargePackage.Count && i < PayItemList.Count; i++) {
            var isRecom = rechargePackage[i]["is_recommend"].Value<string>();
            PayItemList[i].SetRechargeData(rechargePackage[i]["package_id"].Value<string>(), rechargePackage[i]["package_name"].Value<string>(),
                rechargePackage[i]["package_rmb_price"].Value<string>(), rechargePackage[i]["package_deer_price"].Value<string>(), isRecom);
            // Each recommended package is selected in turn, so with several the last one wins.
            if (isRecom == "1") {
                OnSelect(PayItemList[i]);
            }
        }
        // Items past the package count are the extra slots; they are switched on and, when
        // payValue is set, the custom one is selected and prefilled.
        if (PayItemList.Count > rechargePackage.Count)
        {
            for (var index = rechargePackage.Count; index < PayItemList.Count; index++) {
                if (this.payValue > 0 && PayItemList[index].isCustom) {
                    this.currSelectItem = PayItemList[index];
                    OpenCustomUI();
                    CustomInput.text = this.payValue.ToString();
                    CustomValue(this.payValue.ToString());
                    OnSelect(PayItemList[index]);

                }
                PayItemList[index].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// If the custom item is already selected the amount is applied now; otherwise SetPay applies
    /// it when the package list arrives.
    /// </summary>
    public void SetPayVal(int val) {
        this.payValue = val;
        if (this.currSelectItem != null && currSelectItem.isCustom) {
            OpenCustomUI();
            CustomInput.text = this.payValue.ToString();
            CustomValue(this.payValue.ToString());
            OnSelect(currSelectItem);
        }
    }

    /// <summary>
    /// Only a different previous item is deselected, so picking the same item again keeps it
    /// selected.
    /// </summary>
    void OnSelect(PayViewItem item){
        if (currSelectItem != null && currSelectItem != item){
            currSelectItem.SetSelect(false);
        }
        currSelectItem = item;
        currSelectItem.SetSelect(true);
        UpdatePayLabel();
    }

    void UpdatePayLabel(){
        if (currSelectItem != null) {
            // Shows the selected item's amount, e.g. RMB 30 gives the label with 30 before the
            // unit.
            PayBtnLabel.text = "立即支付" + currSelectItem.RMB + "元";
        }
    }

    /// <summary>
    /// True while a QR order is polled; it hides the failure prompt during polling, and success
    /// clears it to end the loop.
    /// </summary>
    bool hasQueryOrder = false;

    void PayCallback(bool success, string msg){
        if (success){
            if (hasQueryOrder) {
                hasQueryOrder = false;
            }
            // The balance is reloaded from the server rather than computed, then the label, the
            // VIP view's points and the success prompt follow.
            NetManager.Instance.GetUserInitInfo(jsonStr =>{
                LoginController.Instance.UserInfoCallBack(jsonStr);
                transform.Find("Money").GetComponent<Text>().text = GlobalVars.UserDatas.UserGold + string.Empty;
                DebugLogManager.DebugInfo("Pay 完成用户数据刷新");
                VIPView vv = ResManager.GetInstance().GetCompentForID<VIPView>((int)UIPlanelID.VIPView);
                if(vv!=null) {
                    vv.UpdateDeerPoint();
                }
               PaySuccess();
            });
        } else{
            // Failures during polling stay silent, so repeated unpaid queries don't each open a
            // prompt.
            if (!hasQueryOrder){
                PromptModel.Instance.OpenPromptUI(PromptType.OneBtnType, "购买提示", "交易失败，请重新尝试", "确定");
            }
        }
    }

    void QRCodeOrderCallback(bool success, string base64Str, string orderID){
        if (success) {
            // Strips a data URI prefix: in "data:image/png;base64,AAAA" the payload starts 8
            // characters after ";base64,", leaving "AAAA".
            if (base64Str.StartsWith("data:image")) {
                int dataIndex = base64Str.IndexOf(";base64,");
                base64Str = base64Str.Substring(dataIndex + 8);
            }
            Debug.Log(base64Str);
            // The 4x4 size is only a start; LoadImage resizes the texture to the decoded image.
            Texture2D Tex2D = new Texture2D(4, 4);
            byte[] imgBytes = System.Convert.FromBase64String(base64Str);
            Tex2D.LoadImage(imgBytes);
            StartCoroutine(QueryQROrder(orderID));
        } else {
            MethodManager.Instance.OpenErrorInfo("创建支付订单失败，请稍后重试");
        }
    }

    IEnumerator QueryQROrder(string orderID) {
        hasQueryOrder = true;
        PayController.Instance.PayCallback = PayCallback;
        float startTime = Time.time;
        // Queries once a second for up to 60 seconds, so about 60 queries, ending early once the
        // flag is cleared.
        while (this.hasQueryOrder && Time.time - startTime < 60) {
            PayController.Instance.OrderQuery(orderID);
            yield return new WaitForSeconds(1);
        }
        // A flag still set means no success arrived, so the timeout error is shown.
        if (hasQueryOrder) {
            MethodManager.Instance.OpenErrorInfo("支付超时，请稍后重试");
        }
        hasQueryOrder = false;
        yield return null;
    }

    void PaySuccess(){
        PayObj.SetActive(false);
        PromptModel.Instance.OpenPromptUI(PromptType.OneBtnType, "购买提示", "鹿币购买成功", "确定");
    }

    /// <summary>
    /// Resets the custom input and preview and shows the plain label until an amount is typed.
    /// </summary>
    public void OpenCustomUI(){
        ShowPayContent.text = string.Empty;
        CustomInput.text = string.Empty;
        CustomBG.SetActive(true);
        CustomUI.SetActive(true);
        PayBtnLabel.text = "立即支付";
    }

    /// <summary>
    /// Clearing the flag ends the polling loop at its next check without the timeout message.
    /// </summary>
    void QRPanelClose(){
        this.hasQueryOrder = false;
    }

}
