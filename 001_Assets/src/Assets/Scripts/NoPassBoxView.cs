/*
 * Shows the items that block passage in a horizontal grid: ShowNoPassInfo stores the array in
 * MapModel, then ShowGridData sizes the grid and reuses or clones child cells, giving each a
 * BoxEquItemInfo with its index.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NoPassBoxView : MonoBehaviour {
    Button KnowBtn;
    GridLayoutGroup mGridObj;
    RectTransform GridRect;
    // Use this for initialization
    void Awake() {
        KnowBtn = transform.Find("ContinueBtn").GetComponent<Button>();
        mGridObj = this.GetComponentInChildren<GridLayoutGroup>();
        GridRect = mGridObj.GetComponent<RectTransform>();
        KnowBtn.onClick.AddListener(OnClickKnowBtn);
    }

    /// <summary>
    /// 显示不可通过的物品
    /// </summary>
    /// <param name="noPassInfo"></param>
    public void ShowNoPassInfo(JArray noPassInfo) {
        // The array is kept in MapModel, which is where the grid reads its count from.
        Singleton<MapModel>.Instance.NoPassInfo = noPassInfo;
        ShowGridData();
    }

    void OnClickKnowBtn() {
        PanelManager.Instance.ClosePanel((int)UIPlanelID.NoPassBoxView);
    }

    void ShowGridData() {
        int childCount = this.mGridObj.transform.childCount;
        for (int index = 0; index < childCount; index++) {
            // All cells are hidden first so cells left over from an earlier, longer list stay
            // hidden.
            this.mGridObj.transform.GetChild(index).gameObject.SetActive(false);
        }
        // Width is count times cell plus spacing, e.g. 3 items with cell 100 and spacing 10 give
        // 330; the x position is set to the same value.
        this.GridRect.sizeDelta = new Vector2(Singleton<MapModel>.Instance.NoPassInfo.Count * (mGridObj.cellSize.x + mGridObj.spacing.x), GridRect.sizeDelta.y);
        this.GridRect.anchoredPosition3D = new Vector3(Singleton<MapModel>.Instance.NoPassInfo.Count * (mGridObj.cellSize.x + mGridObj.spacing.x), this.GridRect.anchoredPosition3D.y, this.GridRect.anchoredPosition3D.z);
        // With no child to copy from, nothing is shown.
        if (childCount > 0) {
            for (int index = 0; index < Singleton<MapModel>.Instance.NoPassInfo.Count; index++) {
                // Existing cells are reused by index; missing ones are cloned from the first child
                // under the grid.
                var trans = index < childCount ? this.mGridObj.transform.GetChild(index) : Instantiate(this.mGridObj.transform.GetChild(0), this.mGridObj.transform);
                var equipInfo = trans.GetComponent<BoxEquItemInfo>();
                if (equipInfo == null) {
                    equipInfo = trans.gameObject.AddComponent<BoxEquItemInfo>();
                }
                // Each cell only gets its index, so its content comes from the stored array.
                equipInfo.SetInfo(index);
            }
        }

    }
}
