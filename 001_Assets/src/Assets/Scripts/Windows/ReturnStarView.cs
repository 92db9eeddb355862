/*
 * A star result popup. SetInfo stores a close callback and lights the "state" child of the first
 * starNum star slots, and OnDisable turns every slot off again so the next showing starts blank.
 * Both buttons close the panel, but only LeftBtn, wired to OnClickClose, runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReturnStarView : MonoBehaviour
{
    Action CloseCallBack;
    GameObject Star;
    Button ContinueBtn;
    Button CloseBtn;

    private void Awake()
    {
        Star = transform.Find("Star").gameObject;
        ContinueBtn = transform.Find("LeftBtn").GetComponent<Button>();
        CloseBtn = transform.Find("RightBtn").GetComponent<Button>();


        // LeftBtn runs OnClickClose, which also invokes the callback. RightBtn runs
        // OnClickContinue, which only closes the panel.
        ContinueBtn.onClick.AddListener(OnClickClose);
        CloseBtn.onClick.AddListener(OnClickContinue);
    }
    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="starNum"></param>
    public void SetInfo(int starNum, Action closeCallBack)
    {
        CloseCallBack = closeCallBack;
        StarDeal(starNum);
    }

    private void OnDisable()
    {
        int count = Star.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform tran = Star.transform.GetChild(i);
            tran.Find("state").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 星星展示处理
    /// </summary>
    /// <param name="starNum"></param>
    void StarDeal(int starNum)
    {
        // starNum must not exceed the number of star slots, or GetChild throws. Zero or a negative
        // number lights none.
        for (int i = 0; i < starNum; i++)
        {
            Transform tran = Star.transform.GetChild(i);
            tran.Find("state").gameObject.SetActive(true);
        }
    }
    void OnClickContinue()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)E_PanelType.ReturnStarView);
    }
    void OnClickClose()
    {
        // The panel is closed before the callback runs, so the callback sees it already closed.
        Singleton<PanelManager>.Instance.ClosePanel((int)E_PanelType.ReturnStarView);

        if (CloseCallBack != null)
        {
            CloseCallBack();
        }
    }
}
