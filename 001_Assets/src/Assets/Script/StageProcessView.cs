/*
 * Hosts the reading-activity stage strip and turns progress reports into animated progress
 * updates. Awake attaches a StageProcessItem to each child of StageObj, indexed by child position,
 * and selects stage 0. UpdateStageProgress stores the latest report, plays an effect image that
 * flies toward the stage, and writes the numbers into that stage's item only when the flight ends.
 * At full progress this can move on to the next stage by calling its item's OnClickStage. The
 * items call back into Move, BGState, GetCurStageState and InitHandState, and update
 * LastStageIndex and CurStageIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class StageProcessView : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static StageProcessView Instance;

    private GameObject StageObj;
    private GameObject EffectObj;
    private Image Img;

    private Vector3 TagerPos;
    /// <summary>
    /// Local position of the first EffectObj child when Awake runs. The effect image returns there
    /// after each flight.
    /// </summary>
    private Vector3 InitPos;

    /// <summary>
    /// Stage, Process, Cur and Total hold the latest report until MoveEnd applies it. A new report
    /// before the flight ends overwrites them.
    /// </summary>
    private int Stage;
    private float Process;

    private string Cur;
    private string Total;

    #region 500w素材
    /// <summary>
    /// Awake overwrites any value assigned in the inspector with the StartBG child.
    /// </summary>
    public GameObject StartBG;
    private GameObject BG;
    public System.Action<string> OnSelectCallback;
    /// <summary>
    /// Written by the items' click handler. LastStageIndex picks the slide targets, and
    /// CurStageIndex is the tab whose background is shown after a slide.
    /// </summary>
    public int LastStageIndex;
    public int CurStageIndex;

    /// <summary>
    /// 新阅读活动 Y3
    /// 进度变化效果配置
    /// </summary>
    private string leveleffectConfig = "S,1/1/1,0.5&P,0/350/0,0.3";
    #endregion


    void Awake()
    {
        StageObj = transform.Find("StageObj").gameObject;
        EffectObj = transform.Find("EffectObj").gameObject;
        StartBG = transform.Find("StartBG").gameObject;
        BG = transform.FindChild("BG").gameObject;
        InitPos = EffectObj.transform.GetChild(0).localPosition;
        // Runs before Instance is assigned. It sets up the items and shows stage 0.
        InitStageState();
        LastStageIndex = 0;
        CurStageIndex = 0;
        Instance = this;
        // Emptied on every Awake, so completed stages are tracked for this view's lifetime.
        SingletonMonoBehaviour<PerformanceController>.Instance.CompleteStateList.Clear();
    }

    void OnEnable()
    {
        if(GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3)
        {
            BG.SetActive(true);
            //传统页面
            for (int i = 0; i < StageObj.transform.childCount; i++)
            {
               StageObj.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        else
        {
            BG.SetActive(false);
            //新阅读活动 Y3
            StageObj.transform.GetChild(1).gameObject.SetActive(false);
            StageObj.transform.GetChild(2).gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// 阅读模式统计到的生字完成情况回调执行的方法
    /// </summary>
    public void UpdateStageProgress(int stage, BookReader.BookMenu.Progress progress)
    {
        // Uses float division, so 3 of 10 gives 0.3. With current 0 and count 0 the result is NaN,
        // which fails the > 0 test below and takes the direct path.
        float p = (float)progress.current / progress.count;
        this.Stage = stage;
        this.Process = p;
        this.Cur = progress.current.ToString();
        this.Total = progress.count.ToString();
        //满进度即完成该关卡（不等进度效果结束：最后一关的完成与绘本完成同帧）
        if (p == 1f && GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3 && !SingletonMonoBehaviour<PerformanceController>.Instance.CompleteStateList.Contains(stage.ToString()))
        {
            SingletonMonoBehaviour<PerformanceController>.Instance.CompleteStateList.Add(stage.ToString());
        }
        // Any progress above zero goes through the effect, and the update happens only in MoveEnd.
        // Zero progress updates at once.
        if (this.Process > 0)
        {
            Debug.Log("展示效果");
            ShowEffect(stage);
        }
        else
        {
            Debug.Log("直接完成");
            UpdateProcess(stage, p, progress.current.ToString(), progress.count.ToString());
        }
    }


    /// <summary>
    /// 初始化所有的关卡设置不同的状态，以及startBG状态
    /// </summary>
    private void InitStageState()
    {
        for (int i = 0, len = StageObj.transform.childCount; i < len; i++)
        {
            Transform stageT = StageObj.transform.GetChild(i);
            StageProcessItem item = stageT.GetComponent<StageProcessItem>();
            if (item == null)
            {
                item = stageT.gameObject.AddComponent<StageProcessItem>();
            }
            item.SetInfo(i, this);
        }
        // Uses the index given in SetInfo, so index 0 is the first child.
        GetCurStageState(0);
    }

    /// <summary>
    /// 设置关卡右边进度信息区的是否可见
    /// </summary>
    public void GetCurStageState(int index)
    {
        // Exactly the tab whose StageIndex matches is shown. Every other tab is hidden.
        for (int i = 0, len = StageObj.transform.childCount; i < len; i++)
        {
            Transform stageT = StageObj.transform.GetChild(i);
            StageProcessItem item = stageT.GetComponent<StageProcessItem>();
            if (item.StageIndex == index)
            {
                item.ShowStage();
            }
            else
            {
                item.HideStage();
            }
        }
    }

    /// <summary>
    /// The stage index is used directly as the child index.
    /// </summary>
    private void UpdateProcess(int index, float process, string cur, string total)
    {
        StageProcessItem sprocessItem = StageObj.transform.GetChild(index).GetComponent<StageProcessItem>();
        sprocessItem.ShowProcess(process, cur, total);
    }

    #region 新阅读活动 Y3
    //1.stage区域向左移
    public void Move(int index, float x)
    {
        StageProcessItem sprocessItem = StageObj.transform.GetChild(index).GetComponent<StageProcessItem>();
        sprocessItem.Move(x);
    }

    public void BGState(int index, bool b)
    {
        StageProcessItem sprocessItem = StageObj.transform.GetChild(index).GetComponent<StageProcessItem>();
        sprocessItem.BGState(b);
    }
    /// <summary>
    /// Completion target for item slides. It shows the background of whichever tab is current when
    /// the tween finishes.
    /// </summary>
    public void BGState()
    {
        StageProcessItem sprocessItem = StageObj.transform.GetChild(CurStageIndex).GetComponent<StageProcessItem>();
        sprocessItem.BGState(true);
    }
    #endregion


    /// <summary>
    /// 展示具体的条目进度条动态图
    /// </summary>
    /// <param name="stageIndex">关卡序号</param>
    private void ShowEffect(int stageIndex)
    {
        // The classic layout uses the effect image and target tab for the stage. NEWQUALITYREAD3
        // always uses effect image 1 and flies to tab 0.
        if (GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3)
        {
            Img = EffectObj.transform.GetChild(stageIndex).GetComponent<Image>();
            Img.gameObject.SetActive(true);

            GameObject stageObj = StageObj.transform.GetChild(stageIndex).gameObject;
            TagerPos = stageObj.transform.localPosition;
            Img.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).OnComplete(EffectEnd);
        }
        else
        {
            Img = EffectObj.transform.GetChild(1).GetComponent<Image>();
            Img.gameObject.SetActive(true);
            GameObject stageObj = StageObj.transform.GetChild(0).gameObject;
            TagerPos = stageObj.transform.localPosition;
            Img.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).OnComplete(EffectEnd);
        }
    }

    /// <summary>
    /// Plays the sound, then shrinks and moves the image together over 0.5 seconds. The move's
    /// completion applies the stored progress.
    /// </summary>
    private void EffectEnd()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/goldfall");
        Img.rectTransform.DOScale(new Vector3(0f, 0f, 0f), 0.5f);
        Img.rectTransform.DOLocalMove(TagerPos, 0.5f).OnComplete(MoveEnd);
    }

    private void MoveEnd()
    {
        Img.gameObject.SetActive(false);
        Img.rectTransform.localPosition = InitPos;
        UpdateProcess(Stage, Process, Cur, Total);
        // In NEWQUALITYREAD3, full progress stops here, and moving on is left to
        // NewTypeGoNextStage.
        if (GlobalVars.currReadBook.feature == GlobalVars.NEWQUALITYREAD3 && Process == 1f)
        {
            return;
        }
        Debug.Log("IsStageEnd==" + Process);
        //只有满进度时执行如下操作
        if (Process == 1f)
        {
            // Without the new quality type, full progress always moves on. With it, the move
            // happens only when GlobalVars.IsNormalEnd is true.
            if (!GlobalVars.GetNewQualityType())
            {
                GetNextStage(CurStageIndex+1);
            }
            else
            {
                if (GlobalVars.IsNormalEnd)
                {
                    GetNextStage(CurStageIndex + 1);
                }
            }
        }
    }

    #region  新阅读活动 Y3

    /// <summary>
    /// Moves on only if the last report was full progress, and clears the hint on the next tab
    /// first.
    /// </summary>
    public void NewTypeGoNextStage()
    {
        if (Process == 1f)
        {
            HandImgState(false);
            GetNextStage(CurStageIndex + 1);
        }
    }
    #endregion

    /// <summary>
    /// 跳转指定关卡
    /// </summary>
    public void GetNextStage(int stageIndex)
    {
        if (stageIndex < StageObj.transform.childCount)
        {
            StageProcessItem sprocessItem = StageObj.transform.GetChild(stageIndex).GetComponent<StageProcessItem>();
            if (sprocessItem != null)
            {
                sprocessItem.OnClickStage();
            }
        }
    }

    /// <summary>
    /// 进入关卡时初始化进度
    /// </summary>
    public void InitStageProcess(int stage, int totalprocess)
    {
        if (stage < StageObj.transform.childCount)
        {
            StageProcessItem spitem = StageObj.transform.GetChild(stage).GetComponent<StageProcessItem>();
            if (spitem != null)
            {
                spitem.InitProcess(totalprocess);
            }
        }
    }
    #region 500w 素材
    /// <summary>
    /// Acts on the tab after CurStageIndex.
    /// </summary>
    public void HandImgState(bool state)
    {
        StageProcessItem sprocessItem = StageObj.transform.GetChild(CurStageIndex+1).GetComponent<StageProcessItem>();
        if (state)
        {
            sprocessItem.ShowHandImg();
        }
        else
        {
            sprocessItem.HideHandImg();
        }
    }
    /// <summary>
    /// Stops the hint loop and hides the hand on every tab. Each stage click calls this.
    /// </summary>
    public void InitHandState()
    {
        for(int i=0;i<StageObj.transform.childCount;i++)
        {
            StageProcessItem sprocessI = StageObj.transform.GetChild(i).GetComponent<StageProcessItem>();
            sprocessI.HideHandImg();
        }
    }
    #endregion
}
