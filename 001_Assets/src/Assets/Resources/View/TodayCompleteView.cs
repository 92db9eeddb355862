/*
 * Picks one of four state lines from three flags, then shows the plan and book names and a
 * downloaded cover, all taken from CoverModel. The close button is only wired on the first SetInfo
 * call, so SetInfo must run before the panel can be closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 51 ("UI_TodayCompleteState"): today's reading-plan state, with the plan's cover, plan name and book name
/// (CoverModel's IconURL, PlanName, BookName); closing runs the callback once.
/// </summary>
public class TodayCompleteView : MonoBehaviour {

    public const string HOME_TEXT = "今天的阅读计划";
    public const string PLAN_COMPLETE_TEXT = "恭喜你，读完了整个阅读计划！";
    public const string TODAY_COMPLETE_TEXT = "今天的阅读任务完成啦！明天要读";
    public const string TODAY_NOT_COMPLETE_TEXT = "今天的阅读任务还没有完成哦，接着读";

    private Action CallBack;

    private Image Cover;
    private Text State;
    private Text PlanName;
    private Text BookName;
    private Button CloseBtn;

    private bool IsInit = false;

    private void Init() {
        // IsInit stops the listener from being added again on later SetInfo calls, which would run
        // OnClickClose twice per tap.
        if (!IsInit) {
            Cover = transform.Find("Cover").GetComponent<Image>();
            State = transform.Find("State").GetComponent<Text>();
            PlanName = transform.Find("PlanName").GetComponent<Text>();
            BookName = transform.Find("BookName").GetComponent<Text>();
            CloseBtn = transform.Find("CloseBtn").GetComponent<Button>();
            CloseBtn.onClick.AddListener(OnClickClose);
            IsInit = true;
        }
    }

    /// <summary>
    /// Shows the state: opened from the home screen or not, today's task done, the plan done; closing runs callBack.
    /// </summary>
    public void SetInfo(bool isHomeEnter, bool isTodayComplete, bool isPlanComplete, Action callBack = null) {
        Init();
        CallBack = callBack;
        CoverModel cover = Singleton<CoverModel>.Instance;
        // The checks run in order, so a home entry shows HOME_TEXT whatever the other flags are.
        // isPlanComplete counts only together with isTodayComplete: SetInfo(false, false, true)
        // shows TODAY_NOT_COMPLETE_TEXT.
        if (isHomeEnter) {
            State.text = HOME_TEXT;
        } else if (isTodayComplete && isPlanComplete) {
            State.text = PLAN_COMPLETE_TEXT;
        } else if (isTodayComplete) {
            State.text = TODAY_COMPLETE_TEXT;
        } else {
            State.text = TODAY_NOT_COMPLETE_TEXT;
        }
        PlanName.text = cover.PlanName;
        BookName.text = cover.BookName;
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(cover.IconURL, Cover, null, (WWW www) => {
            Texture2D texture = www.texture;
            Cover.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        });
    }

    private void OnClickClose() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.TodayCompleteStateUI);
        // The callback is taken and cleared before it runs, so it runs at most once. A new
        // callback set inside it, by calling SetInfo again, is kept.
        Action cb = CallBack;
        CallBack = null;
        if (cb != null) {
            cb();
        }
    }
}
