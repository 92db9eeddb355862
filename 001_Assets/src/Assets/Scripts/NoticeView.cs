/*
 * Notice panel whose fields are filled by SetInfo, binding its controls lazily on first use;
 * tapping the background quits the application for code "1", or removes the panel and runs the
 * stored callback for code "2", and does nothing for other codes.
 */
using UnityEngine;
using UnityEngine.UI;


public class NoticeView : MonoBehaviour {
    System.Action CallBack;
    Button BG;
    Text Content;
    Text Team;
    Text Time;
    bool IsInit;
    string Code;

    void Init() {
        // The guard keeps repeated SetInfo calls from adding the click listener more than once.
        if(!IsInit) {
            BG = transform.Find("BGBottom").GetComponent<Button>();
            Content = transform.Find("Content").GetComponent<Text>();
            Team = transform.Find("Team").GetComponent<Text>();
            Time = transform.Find("Time").GetComponent<Text>();
            BG.onClick.AddListener(OnClickBG);
            IsInit = true;
        }
    }

    public void SetInfo(string code,string content,string team,string time, System.Action call = null) {
        Init();
        Code = code;
        Content.text = content;
        Team.text = team;
        Time.text = time;
        // A call without a callback clears any earlier one.
        CallBack = call;
    }

    void OnClickBG() {
        if(Code == "1") {
            Application.Quit();
        } else if (Code == "2") {
            PanelManager.Instance.DeletePanel((int)UIPlanelID.NoticeView);
            if (CallBack != null)
            {
                CallBack();
            }
        }
    }
}
