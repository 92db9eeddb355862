/*
 * Drives the category screen. Awake wires the return button to load the scanner scene, and
 * ShowBookListInfo sizes the loop grid to the number of entries it receives. Pressing the A key
 * initializes the grid with a fixed count of ten.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class BookClassifiyView : MonoBehaviour {

    private Button RerturnBtn;
    private UILoopGrid mUILoopGrid;

    private void Awake()
    {
        RerturnBtn = this.transform.Find("ReturnBtn").GetComponent<Button>();
        mUILoopGrid = this.transform.GetComponentInChildren<UILoopGrid>();
        RerturnBtn.onClick.AddListener(OnClickReturnBtn);

        SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(RerturnBtn.gameObject, OnClickReturnBtn);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            mUILoopGrid.Initialize(10, 2, 80, 50, 4);
        }
    }

    private void OnClickReturnBtn()
    {
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }

    public void ShowBookListInfo(JArray bookListInfo)
    {
        DebugLogManager.DebugInfo("Book列表數量：" + bookListInfo.Count);
        // Only the item count comes from the data. The other four arguments match the ones used in
        // Update.
        mUILoopGrid.Initialize(bookListInfo.Count, 2, 80, 50, 4);
    }
}
