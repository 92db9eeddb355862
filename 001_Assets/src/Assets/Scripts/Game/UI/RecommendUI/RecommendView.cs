/*
 * Leaves the recommendation panel when Continue is pressed, or five seconds after the panel is
 * enabled, and uses two MapModel flags to decide where to go. It can also fill the BookObj
 * children from a server reply, with one RecommendBookItemInfo for each entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class RecommendView : MonoBehaviour
{
    private Button ContinueBtn;
    private GameObject BookObj;

    private void Awake()
    {
        ContinueBtn = transform.Find("ContinueBtn").GetComponent<Button>();
        BookObj = transform.Find("BookObj").gameObject;

        ContinueBtn.onClick.AddListener(OnClickContinue);
    }

    private void OnEnable()
    {
        StartCoroutine(WaitCloseUI());
    }

    private IEnumerator WaitCloseUI()  //5s自动关闭
    {
        yield return new WaitForSeconds(5);
        OnClickContinue();
    }
    /// <summary>
    /// If the panel was opened by a click, clears that flag and closes the panel. Otherwise it
    /// closes the panel when coming from a level, or else loads the scanner scene.
    /// </summary>
    private void OnClickContinue()
    {
        if (!Singleton<MapModel>.Instance.IsClickEnterRecommon)
        {
            if (Singleton<MapModel>.Instance.IsLevelEntermMap)
            {
                Singleton<PanelManager>.Instance.ClosePanel(PanelType.RecommendPanel);
            }
            else
            {
                SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
            }
        }
        else
        {
            Singleton<MapModel>.Instance.IsClickEnterRecommon = false;
            Singleton<PanelManager>.Instance.ClosePanel(PanelType.RecommendPanel);
        }
    }

    private void UpdateBooksData(JArray jAInfo)
    {
        // Child i shows entry i, and the component is added the first time a child is used.
        for (int i = 0; i < jAInfo.Count; i++)
        {
            Transform child = BookObj.transform.GetChild(i);
            RecommendBookItemInfo itemInfo = child.GetComponent<RecommendBookItemInfo>();
            if(itemInfo == null)
            {
                itemInfo = child.gameObject.AddComponent<RecommendBookItemInfo>();
            }
            itemInfo.SetInfo(jAInfo[i].Value<JObject>());
        }
    }

    private void GetServerUserDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject jObject = JsonConvert.DeserializeObject<JObject>(text);
        // A non-zero errorcode shows the server's msg and leaves the books unchanged.
        if (jObject["errorcode"].Value<int>() != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(jObject["msg"].Value<string>());
            return;
        }
        else
        {
            JArray jAInfo = jObject["info"].Value<JArray>();
            UpdateBooksData(jAInfo);
        }
    }
}
