/*
 * A confirmation popup for spending coins on a resource. After the panel opens, SetCallBack stores
 * the success action and the price, then shows or hides the VIP prompt and the activation-code
 * widgets. Buying sends the price to the server; a parsed reply sets the user's gold, shows the
 * reply message, closes the panel and runs the stored action. The activation-code path also closes
 * the panel and runs the same action. Close and cancel close the panel and may return to the
 * scanner scene, and the member button leads into the family center and then the VIP panel.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 购买产品弹出窗口
/// </summary>
public class ConfirmBuyView : MonoBehaviour
{
    /// <summary>
    /// Set only by SetCallBack. It runs after a parsed buy reply or a parsed activation reply, and
    /// is skipped when null.
    /// </summary>
    Action BuyCallBack;

    Button CloseBtn;
    Button BuyBtn;
    Button OpenMember;
    InputField mInputField;
    Button ActiveBtn;
    Text BuyDesc;
    Button Cancle;

    GameObject PromptBG;
    GameObject Line;
    /// <summary>
    /// Each named child must exist under this transform; if Find returns null, the GetComponent
    /// call on it throws and the listeners below are never added.
    /// </summary>
    private void Awake()
    {
        CloseBtn = transform.Find("BG1").GetComponent<Button>();
        BuyBtn = transform.Find("BuyBtn").GetComponent<Button>();
        OpenMember = transform.Find("OpenMember").GetComponent<Button>();
        ActiveBtn = transform.Find("ActiveBtn").GetComponent<Button>();

        mInputField = transform.Find("InputField").GetComponent<InputField>();

        BuyDesc = transform.Find("Desc").GetComponent<Text>();

        PromptBG = transform.Find("PromptBG").gameObject;

        Cancle = transform.Find("Cancle").GetComponent<Button>();

        Line = transform.Find("Line").gameObject;

        CloseBtn.onClick.AddListener(OnClickClose);
        BuyBtn.onClick.AddListener(OnClickBuy);
        OpenMember.onClick.AddListener(OnClickOpenMember);
        ActiveBtn.onClick.AddListener(OnClickActive);
        Cancle.onClick.AddListener(OnClickCancle);
    }
    /// <summary>
    /// Stored by SetCallBack and sent by OnClickBuy as a string, so a price of 30 is sent as "30".
    /// </summary>
    int Price;
    /// <summary>
    /// Writes into widgets resolved in Awake, so it must run after Awake. Non-VIP users see the
    /// open-member button and prompt background with cancel hidden; VIP users see the reverse.
    /// isShowActive shows or hides the line, input field and activate button together.
    /// </summary>
    public void SetCallBack(Action callBack,int price,bool isShowActive)
    {
        BuyCallBack = callBack;
        Price = price;
        //Desc 购买此资源需要XXXX个鹿币，是否购买？
        BuyDesc.text = "购买此资源需要" + price + "个鹿币，是否购买？";
        if (!GlobalVars.UserDatas.IsVip)
        {
            OpenMember.gameObject.SetActive(true);
            PromptBG.SetActive(true);
            Cancle.gameObject.SetActive(false);
        } else
        {
            OpenMember.gameObject.SetActive(false);
            PromptBG.SetActive(false);
            Cancle.gameObject.SetActive(true);
        }

        if (isShowActive)//支持激活码
        {
            Line.SetActive(true);
            mInputField.gameObject.SetActive(true);
            ActiveBtn.gameObject.SetActive(true);
        } else
        {
            Line.SetActive(false);
            mInputField.gameObject.SetActive(false);
            ActiveBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 点击关闭
    /// </summary>
    private void OnClickClose()
    {
        Singleton<PanelManager>.Instance.ClosePanel(ResManager.RESOURCE.CONFIRMBUY);
        // The scanner scene loads only when bookList is non-null and holds exactly one entry; an
        // empty, longer or null list just closes the panel.
        if (GlobalVars.bookList != null && GlobalVars.bookList.Count == 1)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
        }
        
    }
    /// <summary>
    /// 点击购买
    /// </summary>
    private void OnClickBuy()
    {
        // The second argument "single" is passed as is, and the reply is handled by
        // BuyInfoCallBack.
        SingletonMonoBehaviour<NetManager>.Instance.GetBuyDeerMoneyToServer(Price+"","single", BuyInfoCallBack);
    }
    /// <summary>
    /// 购买返回
    /// </summary>
    private void BuyInfoCallBack(string str)
    {
        // If the reply does not parse, it returns at once: the panel stays open, the gold is
        // unchanged and BuyCallBack is not run.
        JObject json = (JObject)SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (json == null)
            return;
        // The integer in "info" replaces the stored gold rather than being subtracted, so a reply
        // with info 70 sets UserGold to 70. The panel is closed before BuyCallBack runs, so the
        // callback can open other panels.
        GlobalVars.UserDatas.UserGold = json["info"].Value<int>();

        SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(json["msg"].Value<string>());
        Singleton<PanelManager>.Instance.ClosePanel(ResManager.RESOURCE.CONFIRMBUY);

        //购买成功回调
        if (BuyCallBack != null)
        {
            BuyCallBack();
        }
         
    }
    /// <summary>
    /// 点击开通会员
    /// </summary>
    private void OnClickOpenMember()
    {
        // Closes this popup first, then hands FamilyCenterView the CallBack method below and
        // false.
        Singleton<PanelManager>.Instance.ClosePanel(ResManager.RESOURCE.CONFIRMBUY);
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.FAMILYCENTER);
        FamilyCenterView view = ResManager.GetInstance().GetCompentForID<FamilyCenterView>(ResManager.RESOURCE.FAMILYCENTER);
        view.SetCallBack(CallBack, false);      
    }


    /// <summary>
    /// Runs from the family center flow. It opens the VIP end panel and registers OnClickClose as
    /// its return action, so returning from it runs the same close and scene logic as this popup's
    /// close button.
    /// </summary>
    private void CallBack()
    {
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.VIPEND, false);
        VIPView view = ResManager.GetInstance().GetCompentForID<VIPView>(ResManager.RESOURCE.VIPEND);
        view.SetReturnCallBack(OnClickClose);
    }

    /// <summary>
    /// 点击激活
    /// </summary>
    private void OnClickActive()
    {

        // Only null or empty text is rejected with a prompt; whitespace-only input is still sent
        // to the server.
        if (!string.IsNullOrEmpty(mInputField.text))

        {
            SingletonMonoBehaviour<NetManager>.Instance.GetExchangeActiveCodeToServer(mInputField.text, ActiveCallBack);            
        }
        else
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("请输入激活码！");
        }
    }
    /// <summary>
    /// 点击取消
    /// </summary>
    private void OnClickCancle()
    {
        // Cancel shares OnClickClose, including the single-book scene return.
        OnClickClose();
    }


    /// <summary>
    /// 激活返回
    /// </summary>
    private void ActiveCallBack(string str)
    {
        // The activation reply does not touch UserGold. It shows the message, closes the panel and
        // runs the same BuyCallBack as a purchase; an unparsed reply changes nothing.
        JObject json = (JObject)SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if(json == null)
        {
            return;
        }
        SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(json["msg"].Value<string>());
        Singleton<PanelManager>.Instance.ClosePanel(ResManager.RESOURCE.CONFIRMBUY);
        //购买成功回调
        if (BuyCallBack != null)
        {
            BuyCallBack();
        }

    }
}
