/*
 * Shows the VIP purchase prompt and sends the user to payment, to code activation, or out. Awake
 * finds the child controls and wires their clicks. Callers then pass close and activation
 * callbacks through SetCloseCall, and choose with SetActiveState whether the activation-code area
 * is shown. Going to pay closes this panel and opens the family center; its callback opens the
 * balance view and hands on the stored close callback. A code is sent to the server, and a reply
 * that parses closes the panel and runs the activation callback.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

///VIP支付提示面板
public class PayPromptView : MonoBehaviour
{

  System.Action CloseCallBack;
  System.Action ActiveCallBack;

  Button PayCloseBtn;
  Button GoPay;
  Button ActiveCodeBtn;
  InputField mInputField;
  GameObject ActiveBG;

  void Awake()
  {
    PayCloseBtn = transform.Find("BGBtn").GetComponent<Button>();
    GoPay = transform.Find("PayBtn").GetComponent<Button>();
    ActiveCodeBtn = transform.Find("ActiveBtn").GetComponent<Button>();
    mInputField = transform.Find("InputField").GetComponent<InputField>();
    ActiveBG = transform.Find("activeBG").gameObject;
    PayCloseBtn.onClick.AddListener(OnClickBG);
    GoPay.onClick.AddListener(OnClickGoPay);
    ActiveCodeBtn.onClick.AddListener(OnClickActiveCode);
  }

  /// <summary>
  /// Both arguments default to null, so calling with none clears any callbacks set earlier.
  /// </summary>
  public void SetCloseCall(System.Action closeCallBack = null, System.Action activeCallBack = null)
  {
    Debug.LogError("==" + CloseCallBack + "==" + activeCallBack);
    CloseCallBack = closeCallBack;
    ActiveCallBack = activeCallBack;
  }

  public void SetActiveState(bool isShowActive = false)
  {
    if (!isShowActive)
    {
      mInputField.gameObject.SetActive(false);
      ActiveBG.gameObject.SetActive(false);
      ActiveCodeBtn.gameObject.SetActive(false);
    }
    else
    {
      mInputField.gameObject.SetActive(true);
      ActiveBG.gameObject.SetActive(true);
      ActiveCodeBtn.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Hiding the code input, its backdrop and its button on every disable makes the area start
  /// hidden each time the panel returns, so SetActiveState(true) has to be called after showing it.
  /// </summary>
  void OnDisable()
  {
    SetActiveState();
  }

  void OnClickBG()
  {
    PanelManager.Instance.ClosePanel((int)PageIDType.VIPPrompt);
    if (CloseCallBack != null) { CloseCallBack(); }
  }

  void OnClickGoPay()
  {
    PanelManager.Instance.ClosePanel((int)PageIDType.VIPPrompt);
    PanelManager.Instance.OpenPanel((int)PageIDType.FamilyCenter, true, false, false);
    FamilyCenterView mFamilyCenterView = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)PageIDType.FamilyCenter);
    // The close callback is not run here; CallBack passes it on to the balance view instead.
    mFamilyCenterView.SetCallBack(CallBack, false);
  }

  void CallBack()
  {
    PanelManager.Instance.OpenPanel((int)PageIDType.MyBalance, false, false, false);
    MyBalanceView mMyBalanceView = ResManager.GetInstance().GetCompentForID<MyBalanceView>((int)PageIDType.MyBalance);
    mMyBalanceView.SetCloseCall(CloseCallBack);
  }

  void OnClickActiveCode()
  {
    // An empty field never reaches the server; the user gets a prompt asking for the code.
    if (!string.IsNullOrEmpty(mInputField.text))
    {
      NetManager.Instance.GetExchangeActiveCodeToServer(mInputField.text, ActiveCodeCallBack);
    }
    else
    {
      MethodManager.Instance.OpenErrorInfo("请输入激活码！");
    }
  }
  void ActiveCodeCallBack(string str)
  {
    Debug.Log("激活码数据==" + str);
    JObject obj = MethodManager.Instance.ToJObject(str, null);
    // The reply's msg is shown whatever it says, and the panel closes and the activation callback
    // runs for any reply that ToJObject turns into a non-null object.
    if (obj != null)
    {
      MethodManager.Instance.OpenErrorInfo(obj["msg"].Value<string>());
      PanelManager.Instance.ClosePanel((int)PageIDType.VIPPrompt);
      if (ActiveCallBack != null) { ActiveCallBack(); }
    }
  }
}
