/*
 * Shows a new high-score panel: the previous score appears first, and half a second later the
 * current score counts up from it before a line with the beaten percentage is shown. SetInfo fills
 * the data and starts that sequence, and Update drives the count. SetInfo also calls OnClickSave
 * at once, so the audio path request to RecognizeVoice starts without waiting for the button.
 * OnDisable hides both score labels, so the next SetInfo plays the effect again.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DubbingHeighScoreView : MonoBehaviour
{
    private CircleImage Icon;
    private Text LastScore;//上次分数
    private Text CurScore;//本次分数
    private Button Save;//保存
    private Button Close;//关闭
    private Text Desc;//介绍
    private Text Name;//姓名

    private int lastScore;
    private int curScore;

    private string OverRate;//超越比率


    private bool IsShowNewScore;//是否显示新得分
    /// <summary>
    /// Seconds built up since the last counter step.
    /// </summary>
    private float AddTime;/// 新得分滚动时间
    private bool IsEnd;
    private void Awake()
    {

        Icon = transform.FindChild("CUserIcon").GetComponent<CircleImage>();
        LastScore = transform.FindChild("LastScore").GetComponent<Text>();
        CurScore = transform.FindChild("CurScore").GetComponent<Text>();
        Save = transform.FindChild("Save").GetComponent<Button>();
        Close = transform.FindChild("Close").GetComponent<Button>();
        Desc = transform.FindChild("Desc").GetComponent<Text>();
        Name = transform.FindChild("Name").GetComponent<Text>();
        Save.onClick.AddListener(OnClickSave);
        Close.onClick.AddListener(OnClickClose);
    }

    public void SetInfo(int last, int cur, string overRate)
    {
        Name.text = GlobalVars.UserDatas.Name;
        Icon.sprite = Singleton<DubbingModel>.Instance.UserIcon;
        OverRate = overRate;
        lastScore = last;
        curScore = cur;

        ShowEffect();
        // Saving starts as soon as the panel is filled, in addition to being available on the Save
        // button.
        OnClickSave();
    }

    private void OnDisable()
    {
        LastScore.gameObject.SetActive(false);
        CurScore.gameObject.SetActive(false);
    }

    /// <summary>
    /// 展示效果
    /// </summary>
    private void ShowEffect()
    {
        LastScore.text = lastScore.ToString();
        LastScore.gameObject.SetActive(true);
        StartCoroutine(Wait());
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.5f);
        NowScoreEft();
    }

    private void NowScoreEft()
    {
        CurScore.text = curScore.ToString();
        CurScore.gameObject.SetActive(true);
        IsShowNewScore = true;
    }

    private void Update()
    {
        if (IsShowNewScore)
        {
            // Advances only after more than 0.03 s has built up, so the count steps at most once
            // per such interval; for example, last 80 and cur 85 take five steps. lastScore itself
            // is incremented, so the field ends equal to curScore.
            if (AddTime <= 0.03f)
            {
                AddTime+= Time.deltaTime;
            }
            else
            {
                // If cur is not above last, the first step goes straight to the description with
                // no counting.
                if (lastScore < curScore)
                {
                    lastScore++;
                    CurScore.text = lastScore.ToString();
                    AddTime = 0;
                   
                }
                else
                {
                    IsEnd = true;
                    IsShowNewScore = false;
                    AddTime = 0;
                    Desc.text = "打败了全国" + OverRate + "%的宝宝，立即保存吧";
                    Desc.gameObject.SetActive(true);
                    Debug.Log("显示了Desc信息==="+Desc.text+"@===="+Desc.gameObject.activeInHierarchy);
                }
            }
        }
    }
  

    private void OnClickSave()
    {
        RecognizeVoice.Instance.NeedAudioPath();
        // Hides the description shown at the end of the count.
        Desc.gameObject.SetActive(false);
        IsEnd = false;
    }

    private void OnClickClose()
    {
        Desc.gameObject.SetActive(false);
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingHeighScoreUI);
      // Closing leaves the dubbing flow by loading the scanner scene.
      SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
        IsEnd = false;
    }
}
