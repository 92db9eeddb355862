/*
 * Builds the page slider: on Awake it instantiates one PageSliderItem prefab per page in the
 * book's noMarkerPagesList, registers each EnhanceItem with the EnhanceScrollView and offsets the
 * strip by the count.
 */
using UnityEngine;

public class PageSliderView : MonoBehaviour
{
    private EnhanceScrollView enhanceScrollView;
    private GameObject PageSliderItem;
    private RectTransform Rect;
    private GameObject PageObj;
    private float Pos = 60;
    // Use this for initialization
    void Awake()
    {
        enhanceScrollView = transform.GetComponent<EnhanceScrollView>();
        PageSliderItem = Resources.Load("Prefab/PageSliderItem") as GameObject;
        Rect = transform.GetComponent<RectTransform>();
        PageObj = transform.Find("PageObj").gameObject;
        CreateObj();
    }

    /// <summary>
    /// Runs after Awake on each activation, so it resets Rect to zero, replacing the offset set in
    /// CreateObj; PageObj moves left 100 units per page, e.g. 4 pages give -400.
    /// </summary>
    private void OnEnable()
    {
        Rect.localPosition = Vector3.zero;
        PageObj.transform.localPosition = new Vector3(-(GlobalVars.currReadBook.noMarkerPagesList.Count * 100), 0, 0);
    }

    //创建对象
    private void CreateObj()
    {
        for (int i = 0; i < GlobalVars.currReadBook.noMarkerPagesList.Count; i++)
        {
            DebugLogManager.DebugInfo("当前没有识别图页码="+ GlobalVars.currReadBook.noMarkerPagesList[i]);
            GameObject obj = GameObject.Instantiate(this.PageSliderItem);
            obj.SetActive(true);
            obj.transform.SetParent(this.PageObj.transform);
            RectTransform rTran = obj.GetComponent<RectTransform>();
            rTran.anchoredPosition3D = Vector3.zero;
            rTran.localScale = Vector3.one;
            // EnhanceItem comes from the prefab, while PageSliderItem is added here and starts
            // loading its thumbnail at once.
            EnhanceItem item = obj.GetComponent<EnhanceItem>();
            PageSliderItem sliderItem = obj.AddComponent<PageSliderItem>();
            sliderItem.SetInfo(GlobalVars.currReadBook.noMarkerPagesList[i]);

            enhanceScrollView.listEnhanceItems.Add(item);
        }

        // The scroll view is only enabled here when there are at least two pages.
        if (GlobalVars.currReadBook.noMarkerPagesList.Count > 1)
        {
            enhanceScrollView.enabled = true;
        }

        // Shifts left 60 units per page beyond the first: 4 pages give -180.
        Rect.anchoredPosition3D = new Vector3(-((GlobalVars.currReadBook.noMarkerPagesList.Count-1) * Pos), Rect.anchoredPosition3D.y, Rect.anchoredPosition3D.z);
    }
}
