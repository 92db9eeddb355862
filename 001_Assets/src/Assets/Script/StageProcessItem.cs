/*
 * Drives one stage tab in the reading-activity progress strip, owned by StageProcessView. The view
 * calls SetInfo with the tab's index, then uses ShowStage and HideStage to show or hide the tab's
 * progress bar and text, and ShowProcess to fill them. A click, or OnClickStage when advancing
 * automatically, runs one sequence: it records the selection, opens or closes the effect panels,
 * updates the view's current and last indices, and slides the tabs with DOTween. Each slide's
 * completion calls back to the view to show the current tab's background. A pointing-hand hint can
 * loop by alternating two effect segments through the shared ImageEffectManager until it is
 * stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageProcessItem : MonoBehaviour
{
    //bg
    private RectTransform rect;
    /// <summary>
    /// Background shown behind the tab, turned off and on around slides.
    /// </summary>
    private GameObject rectBG;
    private StageProcessView View;

    private Button StageBtn;
    private GameObject SelectObj;
    private GameObject SelectImg;
    private Slider Process;
    private Text ProcessText;
    /// <summary>
    /// Assigned but not read in this class.
    /// </summary>
    private bool IsInit = false;
    /// <summary>
    /// Index set by the view in SetInfo. It matches this tab's child position, and the view looks
    /// tabs up by it.
    /// </summary>
    public int StageIndex;
    private float speed = 0.5f;

    //手动点击还是自动跳转
    public bool IsPlayAudio = true;
    private Image handImg;
    /// <summary>
    /// OneObj, OneSlider and OneProcessText exist only in the NEWQUALITYREAD3 layout. Elsewhere
    /// OneSlider stays null, and every mirror update is skipped.
    /// </summary>
    private GameObject OneObj;
    private Slider OneSlider;
    private Text OneProcessText;
    /// <summary>
    /// Split on '|' into two segments. LoopEffect plays the first and OnLoopEnd plays the second.
    /// </summary>
    private string loopConfig = "S,1.5/1.5/1.5,0.2|S,0.8/0.8/0.8,0.2";
    //新阅读活动——提示动画结束标志位
    private bool isStopLoopEffect;

    /// <summary>
    /// Finds child objects by fixed paths, so the prefab must contain BG, lockIcon, selectstate,
    /// unlockIcon, Slider, Text/process and guild. The extra one-bar objects are looked up only
    /// when the tab is active and the book uses NEWQUALITYREAD3.
    /// </summary>
    void Init()
    {
        rect = GetComponent<RectTransform>();
        rectBG = transform.Find("BG").gameObject;
        StageBtn = transform.Find("lockIcon").GetComponent<Button>();
        SelectObj = transform.Find("selectstate").gameObject;
        SelectImg = transform.Find("unlockIcon").gameObject;
        Process = transform.Find("Slider").GetComponent<Slider>();
        ProcessText = transform.Find("Text/process").GetComponent<Text>();
        handImg = transform.FindChild("guild").GetComponent<Image>();
        StageBtn.onClick.AddListener(OnClickStageBtn);
        if (gameObject.activeSelf && GlobalVars.currReadBook.feature == GlobalVars.NEWQUALITYREAD3)
        {
            OneObj = transform.FindChild("OneObj").gameObject;
            OneSlider = OneObj.transform.FindChild("SliderOne").GetComponent<Slider>();
            OneProcessText = OneObj.transform.Find("process").GetComponent<Text>();
            OneObj.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the view for each tab during its Awake. It runs Init, hides the hint, stores the
    /// index and owner, and empties the progress bars.
    /// </summary>
    public void SetInfo(int stageIndex, StageProcessView view)
    {
        Init();
        handImg.gameObject.SetActive(false);
        StageIndex = stageIndex;
        View = view;
        Process.value = 0;
        if (OneSlider != null)
        {
            OneSlider.value = 0;
        }

    }

    //游戏页面点击关卡
    public void OnClickStage()
    {
        // Reset to true at the end of OnClickStageBtn, so only this one call takes the silent
        // path.
        IsPlayAudio = false;
        OnClickStageBtn();
    }

    //阅读活动页面点击关卡
    private void OnClickStageBtn()
    {
        if (StageIndex == 2)
        {
            ARReadController.Instance.IsStageComplete = true;
        }
        if (StageIndex == 0)
        {
            ARReadController.Instance.IsEnterGame = true;
        }
        // Clears the hint on every tab before the new selection is applied.
        View.InitHandState();
        
        Singleton<SchoolReportModel>.Instance.CurStageIndex = StageIndex;
        // The StartBG child with the same index is reset to hidden at full scale, so ShowEffect
        // can show it again and its delayed shrink starts from full size.
        Transform StartBG = View.StartBG.transform.GetChild(StageIndex);
        StartBG.gameObject.SetActive(false);
        StartBG.localScale = Vector3.one;
        ShowEffect();
        //是否播放点击语音
        if (IsPlayAudio)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/stageclick");
            Singleton<UserDataManageModel>.Instance.Score_UserData5(StageIndex.ToString());
        }
        else
        {
            Singleton<UserDataManageModel>.Instance.Score_UserData6(StageIndex.ToString());
        }
        // CurStageIndex must be set before the slides below start. Their completion calls
        // View.BGState(), which shows the background of CurStageIndex.
        View.CurStageIndex = StageIndex;
        if (View.OnSelectCallback != null)
        {
            View.OnSelectCallback(StageIndex.ToString());
        }
        View.GetCurStageState(StageIndex);

        // Hides the previous tab's background. The tween completion later shows the new current
        // one.
        View.BGState(View.LastStageIndex, false);

        // Slide targets depend on the previous and new index. For example, going from 0 to 2
        // tweens tabs 1 and 2 to x = -239 and x = -103.6. Going from 2 back to 0 returns them to
        // 60 and 203. Picking the same tab moves nothing.
        if (View.LastStageIndex == 0)
        {
            if (StageIndex == 1)
            {
                View.Move(StageIndex, -239);
            }
            else if (StageIndex == 2)
            {
				View.Move(StageIndex-1, -239);
				View.Move(StageIndex, -103.6f);
            }
        }
        else if (View.LastStageIndex == 1)
        {
            if (StageIndex == 0)
            {
                View.Move(StageIndex + 1, 60);
            }
            else if (StageIndex == 2)
            {
				View.Move(StageIndex, -103.6f);
            }
        }
        else if (View.LastStageIndex == 2)
        {
            if (StageIndex == 0)
            {
                View.Move(StageIndex + 1, 60);
                View.Move(StageIndex + 2, 203);
            }
            else if (StageIndex == 1)
            {
                View.Move(StageIndex + 1, 203);
            }
        }
        View.LastStageIndex = StageIndex;
        IsPlayAudio = true;
    }

    /// <summary>
    /// Tweens local X over speed seconds. On completion, MoveEnd shows the background of the view's
    /// current tab, which need not be this one.
    /// </summary>
    public void Move(float x)
    {
        rect.DOLocalMoveX(x, speed).OnComplete(MoveEnd);
    }
    private void MoveEnd()
    {
        View.BGState();
    }

    public void BGState(bool b)
    {
        rectBG.SetActive(b);
    }
    public void ShowStage()
    {
        SelectImg.SetActive(true);
        StageBtn.gameObject.SetActive(false);
        // In the NEWQUALITYREAD3 layout, the tab's own text and slider stay hidden and the OneObj
        // bar shows the progress instead.
        if (GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3)
        {
            ProcessText.gameObject.SetActive(true);
            Process.gameObject.SetActive(true);
        }
    }
    public void HideStage()
    {
        SelectImg.SetActive(false);
        SelectObj.SetActive(false);
        StageBtn.gameObject.SetActive(true);
        if (GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3)
        {
            ProcessText.gameObject.SetActive(true);
        }
        Process.gameObject.SetActive(false);
    }

    /// <summary>
    /// Records the progress through Book_UserData31 before updating the display. The caller
    /// computes the fraction, so cur "3" of total "10" shows "3/10" with a slider value of 0.3 when
    /// 0.3 is passed.
    /// </summary>
    public void ShowProcess(float process, string cur, string total)
    {
        Singleton<UserDataManageModel>.Instance.Book_UserData31(StageIndex, cur, total);
        ProcessText.text = cur + "/" + total;
        Process.value = process;
        if (OneSlider != null)
        {
            OneSlider.value = process;
            OneProcessText.text = cur + "/" + total;
        }
    }
    /// <summary>
    /// Resets to zero of the given total, for example "0/12".
    /// </summary>
    public void InitProcess(int process)
    {
        ProcessText.text = "0/" + process.ToString();
        Process.value = 0;
        if (OneSlider != null)
        {
            OneSlider.value = 0;
            OneProcessText.text = "0/" + process.ToString();
        }

    }


    /// <summary>
    /// //关卡转换效果
    /// </summary>
    private void UpdateStartBG(int index)
    {
        Image curImage = View.StartBG.transform.GetChild(index).GetComponent<Image>();
        curImage.rectTransform.DOScale(Vector3.zero, 1);
    }

    /// <summary>
    /// Tab 0 opens one of two effect panels, chosen by whether the book has at least 80 page
    /// images. Tabs 1 and 2 close the under-80 panel only for books below that count. In every case
    /// the matching StartBG child is shown and shrunk away after 2 seconds.
    /// </summary>
    private void ShowEffect()
    {
        if (StageIndex == 0)
        {
            if (GlobalVars.currReadBook.pageImagesList.Count >= 80)
            {
                Singleton<PanelManager>.Instance.OpenPanel(SceneName.ARReadEffect79Panel);
            }
            else
            {
                Singleton<PanelManager>.Instance.OpenPanel(SceneName.ARReadEffect14Panel);
            }
        }
        else if (StageIndex == 1 || StageIndex == 2)
        {
            if (GlobalVars.currReadBook.pageImagesList.Count >= 80)
            {

            }
            else
            {
                Singleton<PanelManager>.Instance.ClosePanel(SceneName.ARReadEffect14Panel);
            }
        }

        View.StartBG.transform.GetChild(StageIndex).gameObject.SetActive(true);
        StartCoroutine(WaitTime());
    }

    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(2f);
        UpdateStartBG(StageIndex);
    }

    //阅读提示动画
    public void ShowHandImg()
    {
        //新阅读活动 Y3 提示动画 7.19
        isStopLoopEffect = false;
        handImg.gameObject.SetActive(true);
        StartLoopEffect();
    }

    public void HideHandImg()
    {
        //新阅读活动 Y3 提示动画 7.19
        isStopLoopEffect = true;
        handImg.gameObject.SetActive(false);
    }

    public void StartLoopEffect()
    {
        handImg.rectTransform.localScale = Vector3.one;
        LoopEffect();
    }

    /// <summary>
    /// 新阅读活动 Y3
    /// 提示动画7.19
    /// </summary>
    private void LoopEffect()
    {
        if (isStopLoopEffect)
        {
            handImg.rectTransform.localScale = Vector3.one;
            return;
        }
        string[] loopItem = loopConfig.Split('|');
        if (handImg != null)
        {
            handImg.gameObject.SetActive(true);
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImage(handImg);
            SingletonMonoBehaviour<ImageEffectManager>.Instance.EffectDataAnalysis(loopItem[0]);
            if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
            {
                SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(OnLoopEnd);
            }
        }
    }

    /// <summary>
    /// Plays the second segment and chains back to LoopEffect, so the two alternate until
    /// isStopLoopEffect is set.
    /// </summary>
    private void OnLoopEnd()
    {
        if (isStopLoopEffect)
        {
            handImg.rectTransform.localScale = Vector3.one;
            return;
        }
        string[] loopItem = loopConfig.Split('|');

        if (handImg != null)
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImage(handImg);
            SingletonMonoBehaviour<ImageEffectManager>.Instance.EffectDataAnalysis(loopItem[1]);
            if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
            {
                SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(LoopEffect);
            }
        }
    }
    /// <summary>
    /// Only the NEWQUALITYREAD3 layout has a OneSlider. Its mirror bar is emptied and hidden
    /// whenever the tab is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (OneSlider != null)
        {
            OneSlider.value = 0;
            OneProcessText.text = string.Empty;
            OneObj.SetActive(false);
        }
    }
}
