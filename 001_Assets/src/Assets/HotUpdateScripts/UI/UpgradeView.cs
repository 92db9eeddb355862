/*
 * Plays the level-up panel. SetInfo stores the close callback, writes the new level into global
 * user data, builds three text lines and starts a chain of steps. First comes a one-second scale
 * tween of the level ring, then an ImageEffectManager sequence on its image, then LevelEnd, which
 * plays sounds, shows the level and starts WaitTime. WaitTime reveals the text lines one by one
 * and closes the panel. OnDisable resets every visual, so the next opening replays from scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;

public class UpgradeView : MonoBehaviour
{
    //回调事件
    private Action CallBack;
    //关闭界面按钮
    private Button Close;
    //分享
    private Button Share;
    //等级升级第二特效
    private GameObject ContentObj;
    //等级升级text
    private Text ContentDesc;
    //等级
    private Text Level;
    //等级光圈
    private RectTransform LevelBG;
    //传入数据
    private JObject Info;
    //显示等级
    private bool IsShowText = false;

    //等级升级特效
    private string leveleffectConfig= "S,1/1/1,0.5&P,36/297/0,0.3";

    /// <summary>
    /// SetInfo overwrites these three lines before WaitTime appends them to the content text.
    /// </summary>
    private string levelInfo = "等级达到了" + 10 + "级\n";
    private string readBooksInfo = "共阅读" + 10 + "本绘本\n";
    private string studyTimeInfo = "学习了" + 10 + "分钟\n";

    private void Awake()
    {
        Close = transform.Find("Close").GetComponent<Button>();
        Share = transform.Find("Share").GetComponent<Button>();
        ContentObj = transform.Find("ContentBG").gameObject;
        ContentDesc = transform.Find("ContentBG/Text").GetComponent<Text>();
        Level = transform.Find("level").GetComponent<Text>();
        LevelBG = transform.Find("LevelBG").GetComponent<RectTransform>();

        //事件
        Close.onClick.AddListener(OnClickClose);
        Share.onClick.AddListener(OnClickShare);
    }

    //传入数据
    public void SetInfo(JObject info, Action call = null)
    {
        CallBack = call;
        Info = info;
        //赋予等级
        GlobalVars.UserDatas.UserLevel = info["child_level"].Value<int>();
        //等级达到了5级
        levelInfo = "等级达到了" + info["child_level"].Value<string>() + "级\n";
        //共阅读20本绘本
        readBooksInfo = "共阅读" + info["total_read_zip_num"].Value<string>() + "本绘本\n";
        //学习了100分钟
        studyTimeInfo = "学习了" + info["total_read_min"].Value<string>() + "分钟\n";
        string is_pass_all_level = info["is_pass_all_level"].Value<string>();
        LevelBGEffect();
    }

    IEnumerator WaitTimeClose()
    {
        yield return new WaitForSeconds(3f);
        OnClickClose();
    }

    //通关关闭界面
    private void OnClickClose()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.UpgradeUI);
        // Closing stops audio and closes the panel before the optional callback runs. The callback
        // is kept until SetInfo replaces it.
        if (CallBack != null)
        {
            CallBack();
        }
    }

    //分享
    private void OnClickShare()
    {

    }

    #region Debug

    private void OnDisable()
    {
        LevelBG.localPosition = Vector3.zero;
        LevelBG.localScale = Vector3.zero;
        Level.gameObject.SetActive(false);
        ContentObj.SetActive(false);
        ContentDesc.text = string.Empty;
        IsShowText = false;

    }

    void Update()
    {
        // Input.GetKey is true on every frame a key is held. Holding B restarts the scale tween
        // each frame, and holding A repeats the same reset as OnDisable.
        if (Input.GetKey(KeyCode.B))
        {
            LevelBGEffect();
        }
        if (Input.GetKey(KeyCode.A))
        {
            LevelBG.localPosition = Vector3.zero;
            LevelBG.localScale = Vector3.zero;
            Level.gameObject.SetActive(false);
            ContentObj.SetActive(false);
            ContentDesc.text = string.Empty;
            IsShowText = false;
        }
    }

    #endregion


    private void LevelBGEffect()
    {
        LevelBG.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 1).OnComplete(LevelScaleEffectEnd);
    }
    private void LevelScaleEffectEnd()
    {
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImage(LevelBG.GetComponent<Image>());
        SingletonMonoBehaviour<ImageEffectManager>.Instance.EffectDataAnalysis(leveleffectConfig);
        // If the effect manager produced no sequence, LevelEnd never runs: no level text, no
        // content lines and no automatic close, leaving only the Close button.
        if (SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence != null)
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.sequence.OnComplete(LevelEnd);
        }
    }

    private void LevelEnd()
    {
        // Once this clip finishes, AudioEnd plays the second clip without looping.
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack("Audio/pengzhuang", AudioEnd);
        // IsShowText makes the level text and WaitTime start once per opening, even if LevelEnd
        // fires again. The sounds still play each time.
        if (!IsShowText)
        {
            IsShowText = true;
            Level.text = "Lv " + GlobalVars.UserDatas.UserLevel.ToString();
            Level.gameObject.SetActive(true);

            StartCoroutine(WaitTime());
        }
    }

    private void AudioEnd()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/Game_win", false);
    }


    /// <summary>
    /// Timeline from LevelEnd: the content box appears at 0.5 s, the level line at 0.7 s, the books
    /// line at 1.2 s and the minutes line at 1.7 s. The panel then closes itself at 4.7 s.
    /// </summary>
    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(0.5f);
        ContentObj.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        ContentDesc.text += levelInfo;
        yield return new WaitForSeconds(0.5f);
        ContentDesc.text += readBooksInfo;
        yield return new WaitForSeconds(0.5f);
        ContentDesc.text += studyTimeInfo;
        yield return new WaitForSeconds(3f);
        OnClickClose();
    }
}
