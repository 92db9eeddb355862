/*
 * Shows the passed-books panel. ShowPassInfo stores the array in MapModel for the rows to read,
 * sizes the loop grid to its count, then fills each existing row by index. The continue button
 * closes the _PassBook panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MapPassView : MonoBehaviour
{
	private Button KnowBtn;
	private UILoopGrid mUILoopGrid;
    void Awake()
	{
		KnowBtn = transform.Find ("ContinueBtn").GetComponent<Button> ();
		mUILoopGrid = transform.GetComponentInChildren<UILoopGrid> ();
		KnowBtn.onClick.AddListener (OnClickKnowBtn);
	}
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
			// Pressing A re-initializes the grid with a count of 2.
			mUILoopGrid.Initialize(2, 1, 0,50, 4);
        }
	}

	public void ShowPassInfo(JArray passInfo)
	{
		// Must come before Initialize and UpdateData, because the rows read PassInfo from
		// MapModel.
		MapModel.Instance.PassInfo = passInfo;
		mUILoopGrid.Initialize(passInfo.Count, 1, 0,50, 4);
        UpdateData();
	}
    private void OnClickKnowBtn()
    {
        PanelManager.Instance.ClosePanel(PanelConfig._PassBook);
    }

    private void UpdateData()
    {
		// Child j gets entry j, so every child of the grid must carry MapPassItemInfo.
		for (int i = mUILoopGrid.transform.childCount, j = 0; j < i; j++)
		{
			MapPassItemInfo item = mUILoopGrid.transform.GetChild(j).GetComponent<MapPassItemInfo>();
            item.UpdateData(j);
		}
    }
}
