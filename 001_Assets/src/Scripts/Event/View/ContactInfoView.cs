/*
 * Shows the about-us contact text. Each time the panel is enabled it asks the server for the about
 * data, and the reply's info.company_desc fills the Content text; tapping the bottom background
 * closes the ABOUTOUR panel.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

//关于我们  联系方式
public class ContactInfoView : MonoBehaviour
{

    Text ContantInfo;
    Button BG;
    private void Awake()
    {
        ContantInfo = transform.FindChild("Content").GetComponent<Text>();
        BG = transform.FindChild("BGBottom").GetComponent<Button>();
        BG.onClick.AddListener(OnClickBG);
    }
    private void OnEnable()
    {
        SingletonMonoBehaviour<NetManager>.Instance.GetAboutToServer(AboutInfoCallBack);
    }

    //被激活时返回数据
    private void AboutInfoCallBack(string str)
    {
        Debug.Log("联系方式数据=" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if(json != null)
        {
            // Each two-character backslash-n sequence becomes a real newline, so "A\\nB" shows on
            // two lines. A reply that does not parse leaves the previous text in place.
            ContantInfo.text = json["info"]["company_desc"].Value<string>().Replace("\\n", "\n");
        }
    }

    private void OnClickBG()
    {
        Singleton<PanelManager>.Instance.ClosePanel(ResManager.RESOURCE.ABOUTOUR);
    }

}
