/*
 * Creates payment orders on a server, keeps the returned order number, and once the payment step
 * reports back, asks the server for that order's status and refreshes the user's info before
 * announcing success. CreateOrder handles catalog items and passes custom-priced items to
 * CreateCustomOrder, and both store orderID and hand scan-pay info to the caller's orderCallback.
 * PayResponse is meant to follow order creation, because it queries the stored orderID. Final
 * outcomes reach listeners through the shared PayCallback delegate.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using UnityEngine;


public class PayController : Singleton<PayController>
{


    /// <summary>
    /// Order number from the most recent successful order creation; PayResponse queries this value,
    /// so creating a newer order replaces the one that will be checked.
    /// </summary>
    private string orderID;

    /// <summary>
    /// Receives the final outcome as a success flag and a message for the user.
    /// </summary>
    public Action<bool, string> PayCallback;
    public void CreateOrder(string payCode, PayViewItem payItem, Action<bool, string, string> orderCallback = null)
    {
        // Custom items skip the package fields and are priced only by their RMB string.
        if(payItem.isCustom)
        {
            CreateCustomOrder(payCode, payItem.RMB, orderCallback);
            return;
        }

        // A ProductType of 0 is sent as "vip" and any other value as "recharge"; the amount is the
        // Deer value for "deerpay" and RMB for every other pay code.
        WWWManager.Instance.Post(GlobalVars.CREATEORDER_URL, new NameValueCollection(){
            { "package_type", payItem.ProductType == 0 ? "vip" : "recharge" },
            { "package_id", payItem.ProductID },
            { "number", "1" },
            { "pay_amount", payCode == "deerpay" ? payItem.Deer + "" : payItem.RMB },
            { "pay_type", payCode }
        }, (response) =>
        {
            if (!string.IsNullOrEmpty(response.ErrorText))
            {
                DebugLogManager.DebugErrorInfo(response.ErrorText);
                if (PayCallback != null)
                {
                    PayCallback(false, "支付订单创建失败！");
                }
                return;
            }
            string orderJson = response.getData<string>();
            DebugLogManager.DebugInfo("createOrder JSON = " + orderJson);
            JObject orderjObj = MethodManager.Instance.ToJObject(orderJson, null);
            if (orderjObj != null)
            {
                // The reply is read as info.order_no and info.app_info.
                orderID = orderjObj["info"]["order_no"].Value<string>();
                string appInfo = orderjObj["info"]["app_info"].Value<string>();
                // "deerpay" is reported as paid as soon as the order exists, with no status query,
                // while the two scan codes give appInfo and the order number to orderCallback; any
                // other pay code gets no callback here.
                if (payCode == "deerpay") {
                    PayCallback(true, "支付成功");
                } else if (payCode == "alipay_scan") {
                    if (orderCallback != null) {
                        orderCallback(true, appInfo, orderID);
                    }
                } else if (payCode == "wxpay_scan") {
                    if (orderCallback != null) {
                        orderCallback(true, appInfo, orderID);
                    }
                }
            }
            else
            {
                if (PayCallback != null)
                {
                    PayCallback(false, "支付订单创建失败！");
                }
            }
        }, true);
    }



    public void PayResponse(bool success, string str)
    {
        DebugLogManager.DebugInfo("Pay response = " + success + " msg=" + str);
        if (success)
        {
            // A reported success is confirmed by a server query instead of being passed straight
            // on.
            OrderQuery(orderID);
        }
        else
        {
            if (PayCallback != null)
            {
                PayCallback(success, str);
            }
        }
    }
    public void OrderQuery(string order_no)
    {
        DebugLogManager.DebugInfo("Pay OrderQuery order_no=" + order_no);

        WWWManager.Instance.Post(GlobalVars.BASE_URL + "api/V3/order/queryOrderPayStatus", new NameValueCollection()
        {
            { "order_no", order_no },
        }, (response) =>
        {
            if (!string.IsNullOrEmpty(response.ErrorText))
            {
                DebugLogManager.DebugErrorInfo(response.ErrorText);
                PayCallback(false, "支付失败，网络错误");
                return;
            }

            string orderJson = response.getData<string>();
            DebugLogManager.DebugInfo("Pay OrderQuery JSON = " + orderJson);
            // The error handler does nothing, so a rejected query shows only as a null result.
            JObject orderjObj = MethodManager.Instance.ToJObject(orderJson, (code, msg) =>
            {

            });
            if (orderjObj != null)
            {
                // User info is refreshed and handed to LoginController before success is
                // announced, so listeners see the updated account state.
                NetManager.Instance.GetUserInitInfo((str) =>
                {
                    LoginController.Instance.UserInfoCallBack(str);
                    if (PayCallback != null)
                    {
                        PayCallback(true, "支付成功");
                    }
                });

            }
            else
            {
                PayCallback(false, "支付失败");
            }
        }, true);
    }



    /// <summary>
    /// Sends the amount unchanged and reads info.app_pay_info, a different key from the one
    /// CreateOrder reads; only the two scan codes reach orderCallback.
    /// </summary>
    public void CreateCustomOrder(string payCode, string amount, Action<bool, string, string> orderCallback = null)
    {
        Debug.Log("CreateCustomOrder amount = " + amount);
        WWWManager.Instance.Post(GlobalVars.CREATE_DIYORDER_URL, new NameValueCollection(){
            { "pay_amount", amount },
            { "pay_type", payCode }
        }, (response) =>
        {
            if (!string.IsNullOrEmpty(response.ErrorText))
            {
                DebugLogManager.DebugErrorInfo(response.ErrorText);
                if (PayCallback != null)
                {
                    PayCallback(false, "支付订单创建失败！");
                }
                return;
            }
            string orderJson = response.getData<string>();
            DebugLogManager.DebugInfo("createOrder JSON = " + orderJson);
            JObject orderjObj = MethodManager.Instance.ToJObject(orderJson, null);
            if (orderjObj != null)
            {
                orderID = orderjObj["info"]["order_no"].Value<string>();
                string appInfo = orderjObj["info"]["app_pay_info"].Value<string>();
                if (payCode == "alipay_scan") {
                    if (orderCallback != null) {
                        orderCallback(true, appInfo, orderID);
                    }
                } else if (payCode == "wxpay_scan") {
                    if (orderCallback != null) {
                        orderCallback(true, appInfo, orderID);
                    }
                }
            }
            else
            {
                if (PayCallback != null)
                {
                    PayCallback(false, "支付订单创建失败！");
                }
            }
        }, true);
    }






}
