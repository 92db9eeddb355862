/*
 * Controls one stage icon on a stage map owned by a StageView. SetInfo reads a stage JObject to
 * choose between the locked and unlocked icon, whether the star and the direction marker show, and
 * whether this is the current stage. Clicks pass the stage id back to the view. ShowStageComplete
 * plays a star animation using the starCenter object under the item's grandparent, so items with
 * the same grandparent share it. When it ends, the star shows and the callback gets the next
 * index. Disabling the item hides its icons, star and highlight until SetInfo runs again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;

public class StageItemInfo : MonoBehaviour {

    /// <summary>
    /// Set by ShowStageComplete and called with Index + 1 when the star animation finishes.
    /// </summary>
    Action<int> NextCall;
    Image LockIcon;
    Image UnlockIcon;
    GameObject DirectionObj;
    Button UnlockBtn;
    Button LockBtn;
    GameObject Star;
    GameObject SelectState;
    RectTransform StarCenter;

    bool IsInit;

    int Index;
    StageView View;

    public string StageId;
    /// <summary>
    /// Finds the children once. Each icon Image and its Button are on the same GameObject, so
    /// showing or hiding one also shows or hides the other.
    /// </summary>
    void Init()
    {
        if (!IsInit)
        {
            LockIcon = transform.Find("lockIcon").GetComponent<Image>();
            UnlockBtn = transform.Find("unlockIcon").GetComponent<Button>();
            UnlockIcon = UnlockBtn.GetComponent<Image>();
            LockBtn = LockIcon.GetComponent<Button>();
            DirectionObj = transform.Find("direction").gameObject;
            Star = transform.Find("star").gameObject;
            SelectState = transform.Find("selectstate").gameObject;
            StarCenter = transform.parent.parent.transform.Find("starCenter").GetComponent<RectTransform>();

            UnlockBtn.onClick.AddListener(OnClickUnlock);
            LockBtn.onClick.AddListener(OnClickLock);

            if (Index == 0)
            {
                SelectState.SetActive(true);
            }

            IsInit = true;
        }

    }

    //解锁状态
    public void SetInfo(int index,JObject jObj,StageView view)
    {
        // Index is set before Init because Init reads it to decide on the first item's highlight.
        Index = index;
        View = view;
        Init();
        // Puts the shared star back at zero scale, so it stays invisible until ShowStageComplete
        // grows it.
        StarCenter.localPosition = Vector3.zero;
        StarCenter.localScale = Vector3.zero;
        StageId = jObj["stage_id"].Value<string>();

        if (index == 0)
        {
            DirectionObj.SetActive(false);
        }
        else
        {
            DirectionObj.SetActive(true);
        }

        // The star shows for any "stage_star" value above 0. An "is_open" of 0 means locked, and
        // any other value means unlocked.
        if (jObj["stage_star"].Value<int>() >0)
        {
            Star.SetActive(true);
        }
        else
        {
            Star.SetActive(false);
        }

        Debug.Log(StageId+"=========阶段是否解锁============="+jObj["is_open"].Value<int>());
        if (jObj["is_open"].Value<int>()==0)//未解锁
        {
            LockIcon.gameObject.SetActive(true);
            UnlockIcon.gameObject.SetActive(false);
        }
        else
        {
            LockIcon.gameObject.SetActive(false);
            UnlockIcon.gameObject.SetActive(true);
        }

        // The highlight depends only on whether this stage id equals the view's CurStageId. It
        // replaces whatever Init set for index 0.
        if (view.CurStageId == jObj["stage_id"].Value<string>())//解锁并突出显示
        {
            SelectState.SetActive(true);
        }
        else
        {
            SelectState.SetActive(false);
        }
    }

    /// <summary>
    /// Hides both icon buttons, the star and the highlight, and resets the shared star, so a
    /// disabled item shows nothing until SetInfo runs again.
    /// </summary>
    void InitState()
    {
        StarCenter.localPosition = Vector3.zero;
        StarCenter.localScale = Vector3.zero;
        UnlockBtn.gameObject.SetActive(false);
        LockBtn.gameObject.SetActive(false);
        SelectState.SetActive(false);
        Star.SetActive(false);
    }

    void OnDisable()
    {
        InitState();
    }

    void OnClickUnlock()
    {
        Debug.Log("解锁状态点击");
        View.UnlockClick(StageId);
    }

    void OnClickLock()
    {
        Debug.Log("未解锁状态点击");
        View.LockClick(StageId);
    }

    public void SetStageIcon(Sprite unlocksprite, Sprite locksprite)
    {
        UnlockIcon.sprite = unlocksprite;
        LockIcon.sprite = locksprite;
    }


    /// <summary>
    /// Grows the shared star from its reset zero scale to 3x over one second. StarScaleEffectEnd
    /// then shrinks it to 1x while moving it onto this item's star position, and StarEnd runs when
    /// the move completes.
    /// </summary>
    public void ShowStageComplete(Action<int> nextCall)
    {
        NextCall = nextCall;
        StarCenter.DOScale(new Vector3(3, 3, 3), 1).OnComplete(StarScaleEffectEnd);

    }

    void StarScaleEffectEnd()
    {
        StarCenter.DOScale(new Vector3(1, 1, 1), 0.3f);
        StarCenter.DOMove(Star.transform.position, 0.3f).OnComplete(StarEnd);


    }

    /// <summary>
    /// Swaps the flying star for this item's own star and resets the shared one for the next use.
    /// The callback then gets the next stage's index.
    /// </summary>
    void StarEnd()
    {
        SelectState.SetActive(false);
        Star.gameObject.SetActive(true);
        StarCenter.localPosition = Vector3.zero;
        StarCenter.localScale = Vector3.zero;
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/Star3");

        if (NextCall!=null)
        {
            NextCall(Index+1);
        }
    }


    public void ShowUnlockState()
    {
        StartCoroutine(WaitUnlock());
    }

    /// <summary>
    /// After half a second, shows the unlocked icon and the highlight. The locked icon is hidden at
    /// the same moment.
    /// </summary>
    IEnumerator WaitUnlock()
    {
        yield return new WaitForSeconds(0.5f);
        UnlockIcon.gameObject.SetActive(true);
        LockIcon.gameObject.SetActive(false);
        SelectState.SetActive(true);



    }

    public void HideSelectState()
    {
        SelectState.SetActive(false);
    }

    public void ShowSelectState()
    {
        SelectState.SetActive(true);
    }

}
