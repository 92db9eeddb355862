/*
 * Represents one purchasable package tile and its price data. Init must run before the data
 * setters: it records the product type, hooks the tile's click to the OnSelect callback and
 * OnClickBtn, and finds the text fields for one of two layouts. SetVIPData or SetRechargeData then
 * store the id, name and prices and display them. SetSelect switches the highlight and, on tiles
 * with an amount input, swaps the labels for that input, whose typed value overwrites the stored
 * RMB price.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PayViewItem : MonoBehaviour
{

  public System.Action<PayViewItem> OnSelect;
  private string mProductID;
  private string mRMB;
  private string mDeer;
  private int mProductType;
  /// <summary>
  /// 支付逻辑类型
  /// 1 VIP商品
  /// 2 充值商品
  /// 3 图书商品
  /// </summary>
  public int ProductType
  {
    get { return mProductType; }
  }
  public string ProductID
  {
    get { return mProductID; }
  }

  public string RMB
  {
    get { return mRMB; }
  }

  /// <summary>
  /// Parsed on every read, so a non-integer or missing coin price throws here rather than when the
  /// data is set.
  /// </summary>
  public int Deer
  {
    get { return int.Parse(mDeer); }
  }
  private string mProductName;
  public string ProductName
  {
    get { return mProductName; }
  }

  private GameObject StateBG;
  private GameObject Recommend;
  private Text titleText;
  private Text numText;
  /// <summary>
  /// Checked on each access by looking for a direct child named InputField.
  /// </summary>
  public bool isCustom
  {
    get { return transform.Find("InputField") != null; }
  }
  private InputField customInput;
  private Button Btn;
  private MyBalanceView View;
  private Color selectColor = new Color(1, 0.525f, 0.11f);
  private bool mSelected;

  /// <summary>
  /// Listeners are added on each call, so calling this twice makes every click fire twice; the
  /// OnSelect listener is added before OnClickBtn.
  /// </summary>
  public void Init(int typeId, MyBalanceView view = null)
  {
    mProductType = typeId;
    View = view;
    GetComponent<Button>().onClick.AddListener(() =>
    {
      if (OnSelect != null) { OnSelect(this); }
    });
    Btn = transform.GetComponent<Button>();
    Btn.onClick.AddListener(OnClickBtn);
    StateBG = transform.Find("StateBG").gameObject;
    StateBG.SetActive(false);
    // Type 0 uses the layout with a Recommend badge, Title and icon; any other type uses Pay and
    // Money and may hold an amount input.
    if (typeId == 0)
    {
      Recommend = transform.Find("Recommend").gameObject;
      Recommend.SetActive(false);
      titleText = transform.Find("Title").GetComponent<Text>();
      numText = transform.Find("icon").GetComponentInChildren<Text>();
    }
    else
    {
      titleText = transform.Find("Pay").GetComponent<Text>();
      numText = transform.Find("Money").GetComponentInChildren<Text>();
      customInput = gameObject.GetComponentInChildren<InputField>();
      if (customInput != null)
      {
        customInput.gameObject.SetActive(false);
        customInput.GetComponent<Image>().enabled = false;
        customInput.onValueChanged.AddListener(OnInputChangeHandler);
        customInput.onEndEdit.AddListener((str) =>
        {
          OnSelect(this);
        });
      }
    }
  }

  private void OnInputChangeHandler(string val)
  {
    customInput.transform.Find("charText").gameObject.SetActive(!string.IsNullOrEmpty(val));
    mRMB = val;
  }

  public void InputChangeHandler(string val)
  {
    mRMB = val;
  }

  /// <summary>
  /// Needs the type-0 layout, since only that branch of Init finds Recommend.
  /// </summary>
  public void SetVIPData(string package_id, string package_name, string package_rmb_price, string package_deer_price, string is_recommend)
  {
    mProductID = package_id;
    mRMB = package_rmb_price;
    mDeer = package_deer_price;
    mProductName = package_name;
    titleText.text = package_name;
    numText.text = string.Empty + mDeer;
    Recommend.SetActive(is_recommend == "1");
    // A recommended package is highlighted as soon as its data arrives.
    SetSelect(is_recommend == "1");
  }

  /// <summary>
  /// Recharge tiles swap the roles: the number field shows the yuan price after ¥ and the title
  /// shows the coin amount.
  /// </summary>
  public void SetRechargeData(string package_id, string package_name, string package_rmb_price, string package_deer_price, string is_recommend)
  {
    mProductID = package_id;
    mRMB = package_rmb_price;
    mDeer = package_deer_price;
    mProductName = package_name;
    numText.text = "¥" + package_rmb_price;
    titleText.text = package_deer_price;
    SetSelect(is_recommend == "1");
  }

  public void SetCustomValue(string val)
  {
    mRMB = val;
    customInput.text = val;
  }

  public void SetSelect(bool b)
  {
    // Selecting a tile already marked selected returns early, while deselecting always runs.
    if (b && mSelected) { return; }
    StateBG.SetActive(b);
    if (customInput != null)
    {
      customInput.gameObject.SetActive(b);
      if (b)
      {
        customInput.transform.Find("charText").gameObject.SetActive(!string.IsNullOrEmpty(customInput.text));
      }
      else
      {
        // Deselecting clears the typed amount, so a custom value lasts only while its tile stays
        // selected.
        customInput.text = string.Empty;
      }
      titleText.gameObject.SetActive(!b);
      numText.gameObject.SetActive(!b);
    }
  }

  private void OnClickBtn()
  {
    if (isCustom && View != null)
    {
      // A custom tile resets its price to "0" before the balance view opens the custom-amount UI.
      mRMB = "0";
      View.OpenCustomUI();
    }
  }
}
