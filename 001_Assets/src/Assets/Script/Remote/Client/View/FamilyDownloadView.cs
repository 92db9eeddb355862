/*
 * Lets the user choose between a wifi-only and a wifi-plus-mobile download setting and keeps the
 * two "Select" highlights mutually exclusive. Awake wires the buttons and highlights wifi-only by
 * default. SetInfo then stores the parent FamilySetView and re-highlights from
 * GlobalVars.UserDatas.NetworkState. A click moves the highlight, shows the button's label in the
 * parent view, sends the choice to the server and stores it locally.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class FamilyDownloadView : MonoBehaviour {

    private FamilySetView familySetView;
    private Button Return, WIFIBtn,WIFI4GBtn;
    private Text WIFIText,WIFI4GText;
    private GameObject WIFIState, WIFI4GState;
    void Awake()
    {
        Return = transform.Find("TitleBG/Return").GetComponent<Button>();

        WIFIBtn = transform.Find("WiFi").GetComponent<Button>();
        WIFIText = WIFIBtn.transform.Find("Text").GetComponent<Text>();
        WIFI4GBtn = transform.Find("WiFi4G").GetComponent<Button>();
        WIFI4GText = WIFI4GBtn.transform.Find("Text").GetComponent<Text>();
        WIFIState = WIFIBtn.transform.Find("Select").gameObject;
        WIFI4GState = WIFI4GBtn.transform.Find("Select").gameObject;

        Return.onClick.AddListener(OnClickReturn);
        WIFIBtn.onClick.AddListener(OnClickWIFI);
        WIFI4GBtn.onClick.AddListener(OnClickWIFI4G);
        WIFIState.SetActive(true);
        WIFI4GState.SetActive(false);
    }

    public void SetInfo( FamilySetView view )
    {
        this.familySetView = view;
        // Only the exact string "wifi-only" selects the first option; any other value, including
        // null, highlights wifi-plus-mobile.
        if( GlobalVars.UserDatas.NetworkState=="wifi-only" )
        {
            WIFIState.SetActive(true);
            WIFI4GState.SetActive(false);
        }
        else
        {
            WIFIState.SetActive(false);
            WIFI4GState.SetActive(true);
        }

    }

    void OnClickReturn()
    {
        PanelManager.Instance.ClosePanel(UIPanelType.FamilyDownloadView);

    }

    void OnClickWIFI()
    {
        WIFIState.SetActive(true);
        WIFI4GState.SetActive(false);
        if(familySetView != null)
        {
            // The parent view gets the button's visible label, not the "wifi-only" key, so it
            // shows whatever text the prefab holds.
            familySetView.UpdateDownload(WIFIText.text);
        }
        NetManager.Instance.GetNetWorkSetToServer("wifi-only", NetWorkCallBack);
        // The local setting is written right after the request is sent, without waiting for the
        // reply.
        GlobalVars.UserDatas.NetworkState = "wifi-only";
    }
    void OnClickWIFI4G()
    {
        WIFIState.SetActive(false);
        WIFI4GState.SetActive(true);
        if(familySetView != null)
        {
            familySetView.UpdateDownload(WIFI4GText.text);
        }
        NetManager.Instance.GetNetWorkSetToServer("wifi-mobile", NetWorkCallBack);
        // Same order as OnClickWIFI, with the "wifi-mobile" key.
        GlobalVars.UserDatas.NetworkState = "wifi-mobile";
    }
    void NetWorkCallBack( string str )
    {
        JObject jsonObject = MethodManager.Instance.ToJObject( str );
        if( jsonObject != null )
        {
        }
    }
}
