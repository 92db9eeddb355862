using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 65 ("UI_Award"): the deer coins a reading-plan chest gave. The chest that opened it deletes it when its
/// open-box sound ends.
/// </summary>
public class AwardView : MonoBehaviour {

    private Text Num;
    private bool IsInit = false;

    /// <summary>
    /// Num is looked up once, on first use, so SetInfo works without any separate setup call.
    /// </summary>
    private void Init() {
        if (!IsInit) {
            Num = transform.Find("Num").GetComponent<Text>();
            IsInit = true;
        }
    }

    /// <summary>
    /// Shows the deer coins won.
    /// </summary>
    public void SetInfo(string deerMoney) {
        Init();
        // For example, "20" shows as "+20".
        Num.text = "+" + deerMoney;
    }
}
