/*
 * Shows a gift box on the reading-tree map, using Box1 when box_type is "stage" and Box2
 * otherwise, closed or open according to box_status. A click on the closed box opens it only when
 * read_num reaches the entry count of the view's current map page. In that case it stops the
 * pulse, plays the open sound and asks the server to open the box; the reply switches the box to
 * open, shows the award panel and updates the user's gold. While the model's IsMove is set, the
 * first queue that sees MoveIndex 0 starts a pulse on its closed box that alternates the two steps
 * in loopConfig.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReadTreeMapQueue : MonoBehaviour
{
    private GameObject Box1;
    private Button Box1Close;
    private Image Box1CloseImg;
    private GameObject Box1Open;

    private GameObject Box2;
    private Button Box2Close;
    private Image Box2CloseImg;
    private GameObject Box2Open;
    private bool IsInit;
    private JObject Info;
    private int ReadNum;
    private ReadTreeMapView View;
    private Image MoveImg;
    private bool isStopLoopEffect;
    /// <summary>
    /// Holds two effect steps separated by '|'. LoopEffect passes the first to ImageEffectManager
    /// and OnLoopEnd passes the second.
    /// </summary>
    private string loopConfig = "S,1/1/1,0.5|S,1.2/1.2/1.2,0.5";
    private void Init()
    {
        if (!IsInit)
        {
            Box1 = transform.Find("Box1").gameObject;
            Box1Close = Box1.transform.Find("BoxClose").GetComponent<Button>();
            Box1CloseImg = Box1Close.GetComponent<Image>();
            Box1Open = Box1.transform.Find("BoxOpen").gameObject;

            Box2 = transform.Find("Box2").gameObject;
            Box2Close = Box2.transform.Find("BoxClose").GetComponent<Button>();
            Box2CloseImg = Box2Close.GetComponent<Image>();
            Box2Open = Box2.transform.Find("BoxOpen").gameObject;

            Box1Close.onClick.AddListener(OnClickBox1Close);
            Box2Close.onClick.AddListener(OnClickBox2Close);
            IsInit = true;
        }
    }

    public void SetInfo(JObject info, ReadTreeMapView view)
    {
        Init();
        Info = info;
        View = view;
        // Compared on click with the number of books on the current map page.
        ReadNum = info["read_num"].Value<int>();
        if (info["box_type"].Value<string>() == "stage")
        {
            // MoveImg is the closed image of whichever box is shown, and it is the target of the
            // pulse.
            MoveImg = Box1CloseImg;
            Box1.SetActive(true);
            Box2.SetActive(false);
            if (info["box_status"].Value<int>() == 0)
            {
                Box1Close.gameObject.SetActive(true);
                Box1Open.SetActive(false);
            }
            else
            {
                Box1Close.gameObject.SetActive(false);
                Box1Open.SetActive(true);
            }
        }
        else
        {
            MoveImg = Box2CloseImg;
            Box1.SetActive(false);
            Box2.SetActive(true);
            if (info["box_status"].Value<int>() == 0)
            {
                Box2Close.gameObject.SetActive(true);
                Box2Open.SetActive(false);
            }
            else
            {
                Box2Close.gameObject.SetActive(false);
                Box2Open.SetActive(true);
            }
        }
    }

    private void OnClickBox1Close()
    {
        // A page with four books needs read_num of 4 or more. GetTreeMapData returns null for a
        // page that was never stored, so CurMapIndex must name a stored page.
        if (ReadNum >= Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(View.CurMapIndex).Count)
        {
            // Setting the flag before the server request means the next pulse step resets the
            // scale to one and stops.
            isStopLoopEffect = true;
            AudioManager.Instance.LocalAudioCallBack("Audio/ReadTreeMap/openbox", AudioEnd);
            NetManager.Instance.getOpenGiftBoxListOnMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId, View.CurMapIndex.ToString(), OpenGiftBoxCall);
        }
        else
        {
            AudioManager.Instance.LocalAudio("Audio/ReadTreeMap/redclick", false);
        }
       
    }

    private void OnClickBox2Close()
    {
        if (ReadNum >= Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(View.CurMapIndex).Count)
        {
            AudioManager.Instance.LocalAudioCallBack("Audio/ReadTreeMap/openbox", AudioEnd);
            isStopLoopEffect = true;
            NetManager.Instance.getOpenGiftBoxListOnMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId, View.CurMapIndex.ToString(), OpenGiftBoxCall);
        }
        else
        {
            AudioManager.Instance.LocalAudio("Audio/ReadTreeMap/mapclick", false);
        }
        
    }
    /// <summary>
    /// Removes the award panel when the open sound finishes.
    /// </summary>
    private void AudioEnd()
    {      
        Singleton<PanelManager>.Instance.DeletePanel(EmPanelType.AWARD);
    }
    /// <summary>
    /// If the reply does not parse, the boxes stay closed. On success both box variants switch to
    /// open, though only one of them is shown.
    /// </summary>
    private void OpenGiftBoxCall(string str)
    {
        Debug.Log("str====="+ str);
        JObject info = MethodManager.Instance.ToJObject(str);
        if (info != null)
        {
            Box1Close.gameObject.SetActive(false);
            Box1Open.gameObject.SetActive(true);

            Box2Close.gameObject.SetActive(false);
            Box2Open.gameObject.SetActive(true);
            Singleton<PanelManager>.Instance.OpenPanel(EmPanelType.AWARD, true, false, false);
            AwardView view = ResManager.GetInstance().GetCompentForID<AwardView>(EmPanelType.AWARD);
            view.SetInfo(info["info"]["deer_money"].Value<string>());
            GlobalVars.UserDatas.UserGold = info["info"]["user_balance"].Value<int>();
        }
    }

    /// <summary>
    /// MoveIndex works as a one-shot latch: the first queue whose Update sees IsMove with MoveIndex
    /// 0 raises it, so only that queue starts the pulse until MoveIndex is reset elsewhere.
    /// </summary>
    private void Update()
    {
        if(Singleton<ReadTreeMapModel>.Instance.IsMove && Singleton<ReadTreeMapModel>.Instance.MoveIndex == 0)
        {
            Singleton<ReadTreeMapModel>.Instance.MoveIndex++;
            isStopLoopEffect = false;
            LoopEffect();
        }
    }
    /// <summary>
    /// Runs step one on MoveImg and chains OnLoopEnd on completion, which runs step two and chains
    /// back here. The pulse therefore repeats until isStopLoopEffect is set, and then the scale
    /// returns to one.
    /// </summary>
    private void LoopEffect() {
        if (isStopLoopEffect)
        {
            MoveImg.rectTransform.localScale = Vector3.one;
            return;
        }
        string[] effectArray = loopConfig.Split('|');
        if(MoveImg != null)
        {
            MoveImg.gameObject.SetActive(true);
            ImageEffectManager.Instance.GetImage(MoveImg);
            ImageEffectManager.Instance.EffectDataAnalysis(effectArray[0]);
            // The callback is attached only when ImageEffectManager built a sequence; without one,
            // the loop ends here.
            if (ImageEffectManager.Instance.sequence != null)
            {
                ImageEffectManager.Instance.sequence.OnComplete(OnLoopEnd);
            }
        }
    }
    /// <summary>
    /// Mirrors LoopEffect with the second step and chains LoopEffect on completion.
    /// </summary>
    private void OnLoopEnd() {
        if (isStopLoopEffect)
        {
            MoveImg.rectTransform.localScale = Vector3.one;
            return;
        }
        string[] effectArray = loopConfig.Split('|');
        if (MoveImg != null)
        {
            ImageEffectManager.Instance.GetImage(MoveImg);
            ImageEffectManager.Instance.EffectDataAnalysis(effectArray[1]);
            if (ImageEffectManager.Instance.sequence != null)
            {
                ImageEffectManager.Instance.sequence.OnComplete(LoopEffect);
            }

        }
    }
}
