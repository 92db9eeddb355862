using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 31 ("UI_FamilyCenter"): the parents' check in front of the family centre and of paying.
/// A sum a young child cannot work out ("7 × 8 = ?"); the answer is typed and confirmed. A wrong answer keeps it
/// shut (a tip, a new sum); Close leaves without passing.
/// </summary>
public class FamilyCenterView : MonoBehaviour {
    private const int FamilySetPanelId = (int)ModuleID.FamilySetUI;

    private Text Question;
    private InputField Answer;
    private Button Confirm;
    private Button Close;
    private GameObject Tip;

    private int CurAnswer;
    private Action CallBack;
    private bool ToFamilySet;

    void Awake() {
        Question = transform.Find("Question").GetComponent<Text>();
        Answer = transform.Find("InputField").GetComponent<InputField>();
        Confirm = transform.Find("Confirm").GetComponent<Button>();
        Close = transform.Find("Close").GetComponent<Button>();
        Tip = transform.Find("Tip").gameObject;

        Confirm.onClick.AddListener(OnClickConfirm);
        Close.onClick.AddListener(OnClickClose);
    }

    /// <summary>
    /// Once the check is passed: closes and runs callBack, or opens the family settings when toFamilySet.
    /// </summary>
    public void SetCallBack(Action callBack, bool toFamilySet) {
        CallBack = callBack;
        ToFamilySet = toFamilySet;
        Tip.SetActive(false);
        NewQuestion();
    }

    private void NewQuestion() {
        int a = UnityEngine.Random.Range(3, 10);
        int b = UnityEngine.Random.Range(3, 10);
        CurAnswer = a * b;
        Question.text = a + " × " + b + " = ?";
        Answer.text = string.Empty;
    }

    private void OnClickConfirm() {
        int answer;
        if (!int.TryParse(Answer.text.Trim(), out answer) || answer != CurAnswer) {
            Tip.SetActive(true);
            NewQuestion();
            return;
        }
        Action callBack = CallBack;
        CallBack = null;
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.FamilyCenterUI);
        if (ToFamilySet) {
            Singleton<PanelManager>.Instance.OpenPanel(FamilySetPanelId);
        } else if (callBack != null) {
            callBack();
        }
    }

    // Not passed: nothing runs; the home, which stopped scanning to open the family centre, scans again.
    private void OnClickClose() {
        CallBack = null;
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.FamilyCenterUI);
        if (ToFamilySet) {
            MainView mainView = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
            if (mainView != null) {
                mainView.OpenCloudAI();
            }
        }
    }
}
