using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel 67 ("UI_Activity"): the home screen's activity pop-up: the activity picture and its button, which opens
/// the activity page; closing (or the button) runs the callback once.
/// </summary>
public class ActivityView : MonoBehaviour {

    private Action CallBack;
    private string SkipURL;

    private Image ActivityImg;
    private Button GoBtn;
    private Text GoText;
    private Button CloseBtn;

    private bool IsInit = false;

    private void Init() {
        if (!IsInit) {
            ActivityImg = transform.Find("ActivityImg").GetComponent<Image>();
            GoBtn = transform.Find("GoBtn").GetComponent<Button>();
            GoText = transform.Find("GoBtn/Text").GetComponent<Text>();
            CloseBtn = transform.Find("CloseBtn").GetComponent<Button>();

            GoBtn.onClick.AddListener(OnClickGo);
            CloseBtn.onClick.AddListener(OnClickClose);
            IsInit = true;
        }
    }

    /// <summary>
    /// Shows the activity picture (imgURL) with its button text; the button leads to skipURL; closing runs callBack.
    /// </summary>
    public void SetInfo(string imgURL, string skipURL, string btnText, Action callBack) {
        Init();
        CallBack = callBack;
        SkipURL = skipURL;
        GoText.text = btnText;
        GoBtn.gameObject.SetActive(!string.IsNullOrEmpty(skipURL));
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(imgURL, ActivityImg, null, (WWW www) => {
            Texture2D texture = www.texture;
            ActivityImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        });
    }

    private void OnClickGo() {
        string url = SkipURL;
        Close();
        if (!string.IsNullOrEmpty(url)) {
            WebPageController.Instance.OpenURL(url, null);
        }
    }

    private void OnClickClose() {
        Close();
    }

    private void Close() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.ActivityUI);
        Action cb = CallBack;
        CallBack = null;
        if (cb != null) {
            cb();
        }
    }
}
