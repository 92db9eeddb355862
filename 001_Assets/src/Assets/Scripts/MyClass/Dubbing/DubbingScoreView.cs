/*
 * Shows the dubbing result panel. On each enable it fills in the user's name, the user's icon and
 * the score from the shared DubbingModel. It then starts the same audio-path request that the Save
 * button starts. Close shuts this panel and loads the scanner scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class DubbingScoreView : MonoBehaviour {

    CircleImage Icon;
    Text Score;
    Button Save;
    Button Close;
    Text Name;
	// Use this for initialization
    void Awake()
    {
        Icon = transform.FindChild("CUserIcon").GetComponent<CircleImage>();
        Score = transform.FindChild("Score").GetComponent<Text>();
        Save = transform.FindChild("Save").GetComponent<Button>();
        Close = transform.FindChild("Close").GetComponent<Button>();
        Name = transform.FindChild("Name").GetComponent<Text>();
        Save.onClick.AddListener(OnClickSave);
        Close.onClick.AddListener(OnClickClose);
    }
    void OnEnable() 
    {
        Name.text = GlobalVars.UserDatas.Name;
        Icon.sprite = Singleton<DubbingModel>.Instance.UserIcon;
        Score.text = Singleton<DubbingModel>.Instance.GetDubbingScore().ToString();
        // Save runs once automatically on every enable, so the recording path is requested even if
        // the user never presses Save.
        OnClickSave();
    }
	
    void OnClickSave()
    {
        RecognizeVoice.Instance.NeedAudioPath();
    }

    void OnClickClose()
    {
        // The panel is closed before the scene load starts, so it does not stay registered as open
        // in the PanelManager.
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingScoreUI);
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }
}
