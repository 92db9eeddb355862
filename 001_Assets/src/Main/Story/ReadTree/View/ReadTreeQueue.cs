/*
 * Controls one gift box on the reading tree. SetInfo shows a closed or open box from box_status
 * for stage boxes. Clicking the closed box only plays a click sound until read_num reaches the
 * entry count stored for the view's current tree. After that it plays the opening sound and asks
 * the server to open the box. A successful reply shows the open box and the award panel and
 * updates the user's gold.
 */
using AssemblyCSharp;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReadTreeQueue : MonoBehaviour {

    private Button BoxClose;
    private GameObject BoxOpen;
    private ReadTreeView View;
    private int ReadNum;
    private bool IsInit = false;
    /// <summary>
    /// Looks up the children and wires the click handler only once, however many times SetInfo is
    /// called.
    /// </summary>
    private void Init()
    {
        if (!IsInit)
        {
            BoxClose = transform.Find("BoxClose").GetComponent<Button>();
            BoxOpen = transform.Find("BoxOpen").gameObject;
            BoxClose.onClick.AddListener(OnClickBoxClose);
            IsInit = true;
        }
    }

    public void SetInfo(JObject info, ReadTreeView view)
    {
        Init();
        this.View = view;
        this.ReadNum = info["read_num"].Value<int>();

        // Boxes of other types keep whatever visibility they already had.
        if (info["box_type"].Value<string>()=="stage")
        {
            if (info["box_status"].Value<int>()==0)
            {
                BoxClose.gameObject.SetActive(true);
                BoxOpen.SetActive(false);
            }
            else
            {
                BoxClose.gameObject.SetActive(false);
                BoxOpen.SetActive(true);
            }
        }
    }

    private void OnClickBoxClose()
    {
        // For example, with 5 entries stored for CurTreeIndex, read_num 5 opens the box and
        // read_num 4 only clicks.
        if (ReadNum>=Singleton<ReadTreeModel>.Instance.GetReadTreeData (View.CurTreeIndex).Count)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack ("Audio/ReadTreeMap/openbox",AudioEnd);
            SingletonMonoBehaviour<NetManager>.Instance.getOpenGiftBoxListOnPlanToServer ((View.CurTreeIndex).ToString(), OpenGiftBoxCall);
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio ("Audio/ReadTreeMap/click", false);
        }
    }
    /// <summary>
    /// Removes the award panel when the opening sound finishes.
    /// </summary>
    private void AudioEnd()
    {
        Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.AwardUI);
    }
    private void OpenGiftBoxCall(string str)
    {
        JObject jb = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject (str);
        if (jb!=null)
        {
            BoxClose.gameObject.SetActive(false);
            BoxOpen.SetActive(true);
            Singleton<PanelManager>.Instance.OpenPanel ((int)ModuleID.AwardUI, true, false,false);
            AwardView awardView = ResManager.GetInstance().GetCompentForID<AwardView>((int)ModuleID.AwardUI);
            awardView.SetInfo(jb["info"]["deer_money"].Value<string>());
            GlobalVars.UserDatas.UserGold = jb ["info"] ["user_balance"].Value<int> ();
        }
    }
}
