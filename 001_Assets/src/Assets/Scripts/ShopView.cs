/*
 * Drives the shop panel. It shows the player's gold and a scrolling grid of goods, with two tabs:
 * equipment and pets. On enable it selects the equipment tab, which draws any shop data cached in
 * EquipmentInfoModel. It then asks NetManager for fresh data, and GetServerDataCall caches the
 * reply and redraws the current tab. Switching tabs re-reads the cached JObject and sends no new
 * request. Awake hands the prompt object and this view to the EquipmentInfoModel singleton, so
 * other code can reach them through it.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class ShopView : MonoBehaviour {

    Button ReturnBtn;//返回按钮
    Text GlodText;//金额

    Button EquipmentBtn;//商城装备按钮
    GameObject EquipmentClickBtn;//商城装备按钮
    Button PetBtn;//商城宠物按钮
    GameObject PetClickBtn;//商城宠物按钮
    
    /// <summary>
    /// Grid that is rebuilt for each tab. Its RectTransform's start position is kept in
    /// InitContentPos so every tab switch can scroll it back to the start.
    /// </summary>
    UILoopGrid mUILoopGrid;//商城显示列表
    JArray GoodsList;
    Vector2 InitContentPos;//Content初始变换
    RectTransform rect;


    /// <summary>
    /// Tracks which tab is showing, so a server reply that arrives later redraws the tab the user
    /// has selected rather than always the equipment one.
    /// </summary>
    bool curIsEqu = true;
    void Awake()
    {
        GlodText = transform.Find("GoldBG/Text").GetComponent<Text>();
        ReturnBtn = transform.Find("ReturnBtn").GetComponent<Button>();
        
        EquipmentBtn = transform.Find("BG1/EquipmentBtn").GetComponent<Button>();
        EquipmentClickBtn = transform.Find("BG1/EquipmentClickBtn").gameObject;
        PetBtn = transform.Find("BG1/PetBtn").GetComponent<Button>();
        PetClickBtn = transform.Find("BG1/PetClickBtn").gameObject;
        
        mUILoopGrid = transform.GetComponentInChildren<UILoopGrid>();
        Singleton<EquipmentInfoModel>.Instance.ShopPromptObj = transform.Find("PromptText").gameObject;
        ReturnBtn.onClick.AddListener(OnClickReturnBtn);
        EquipmentBtn.onClick.AddListener(OnClickEquipment);
        PetBtn.onClick.AddListener(OnClickPet);
        // The position is captured here, before any tab switch moves the grid, so ResetPositon has
        // an untouched starting value to restore.
        rect = mUILoopGrid.GetComponent<RectTransform>();
        InitContentPos = rect.localPosition;
        Singleton<EquipmentInfoModel>.Instance.shopView = this;

    }

    void OnEnable()
    {
        Singleton<EquipmentInfoModel>.Instance.ShopPromptObj.SetActive(false);
        // Runs before the network request. On a first open ShopInfo is still null, so this only
        // sets the tab buttons; on later opens it shows the cached list until the reply arrives.
        OnClickEquipment();//默认点击装备页签
        SingletonMonoBehaviour<NetManager>.Instance.GetShopPropInfo(GetServerDataCall);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            mUILoopGrid.Initialize(100, 3, 5, 5, 4);
        }
    }
    void ResetPositon()
    {
        rect.localPosition = InitContentPos;
    }

    void OnClickReturnBtn()
    {
        Singleton<PanelManager>.Instance.ClosePanel(PanelIndex.ShopView);
        Singleton<PanelManager>.Instance.OpenPanel(PanelIndex.BookStoreView);
    }


    /// <summary>
    /// Shows the pressed-state object in place of the equipment button and the normal pet button in
    /// place of its pressed state. The list is redrawn only if a server reply has already been
    /// cached.
    /// </summary>
    void OnClickEquipment()
    {
        curIsEqu = true;
        ResetPositon();
        //切换按钮状态
        EquipmentBtn.gameObject.SetActive(false);
        EquipmentClickBtn.gameObject.SetActive(true); 

        PetBtn.gameObject.SetActive(true);
        PetClickBtn.gameObject.SetActive(false);

        if (Singleton<EquipmentInfoModel>.Instance.ShopInfo != null)
        {
            ShowPropListInfo(Singleton<EquipmentInfoModel>.Instance.ShopInfo, curIsEqu);
            UpdateShowProp();
        }
    }
    void OnClickPet()
    {
        curIsEqu = false;
        ResetPositon();
        EquipmentBtn.gameObject.SetActive(true);
        EquipmentClickBtn.gameObject.SetActive(false);

        PetBtn.gameObject.SetActive(false);
        PetClickBtn.gameObject.SetActive(true);
        if (Singleton<EquipmentInfoModel>.Instance.ShopInfo != null)
        {
            ShowPropListInfo(Singleton<EquipmentInfoModel>.Instance.ShopInfo, curIsEqu);
            UpdateShowProp();
        }
    }

    /// <summary>
    /// Picks the "props_equip" or "props_pet" array from the reply's "info" object, records the tab
    /// in EquipmentInfoModel.CurIsEquip and sizes the grid to the array's element count.
    /// </summary>
    void ShowPropListInfo(JObject propInfo,bool isEquip=true)
    {
        if (isEquip)//如果为道具
        {
            GoodsList = (JArray)propInfo["info"]["props_equip"];
        }
        else
        {
            GoodsList = (JArray)propInfo["info"]["props_pet"];
        }
        Singleton<EquipmentInfoModel>.Instance.CurIsEquip = isEquip;
        mUILoopGrid.Initialize(GoodsList.Count,3,5,5,4);
    }

    /// <summary>
    /// The reply is accepted only when "errorcode" is 0. The gold is then written to both
    /// GlobalVars and EquipmentInfoModel, and the whole JObject is cached for later tab switches.
    /// Any other code shows the reply's "msg" through MethodManager.
    /// </summary>
    void GetServerDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jo = JsonConvert.DeserializeObject<JObject>(text);
        if ((int)jo["errorcode"] == 0)
        {
            GlobalVars.UserDatas.UserGold= (int)jo["info"]["user_money"];
            UpdateGold();
            Singleton<EquipmentInfoModel>.Instance.CurGold = (int)jo["info"]["user_money"];

            Singleton<EquipmentInfoModel>.Instance.ShopInfo = jo;
            // The grid must be initialised before UpdateShowProp walks its children, or the items
            // would refresh against the previous list.
            ShowPropListInfo(jo, curIsEqu);
            UpdateShowProp();
        }
        else
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo((string)jo["msg"]);
        }

        
    }

    /// <summary>
    /// Asks every child of the grid that has a ShopGoodsInfoItem to refresh. Children without one
    /// are skipped.
    /// </summary>
    void UpdateShowProp()
    {
        int n = mUILoopGrid.transform.childCount;
        for (int i = 0; i < n; i++)
        {
            Transform child = mUILoopGrid.transform.GetChild(i);
            ShopGoodsInfoItem item = child.GetComponent<ShopGoodsInfoItem>();
            if (item != null)
            {
                item.UpdateInfo();
            }
        }

    }

    public void UpdateGold()
    {
        GlodText.text = GlobalVars.UserDatas.UserGold.ToString();
    }
}
