/*
 * One page-number button inside a group: it holds its absolute page number, plays either a passing
 * highlight or the current-page enlargement, and shows a completed marker taken from the model's
 * completion sets. ShowEffect's coroutine advances the owning PageGroupItem's chain a quarter of
 * the way through its clip, so neighbouring highlights overlap. ShowCurPageEffect is timed in
 * Update, which then shows the group's top image and refreshes the completion sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class PageNumItem : MonoBehaviour 
{
    private Image Icon;
    private Image State;
    private bool IsInit = false;
    public int PageNum;
    private Image ShowImg;
    private PageGroupItem View;
    private Animation anim;
   
    void Init()
    {
        if (!IsInit)
        {
            State = transform.Find("state").GetComponent<Image>();
            Icon = transform.GetComponent<Image>();
            ShowImg = transform.Find("ShowImg").GetComponent<Image>();
            
            anim = ShowImg.GetComponent<Animation>();
            IsInit = true;
        }
    }

    public void SetInfo(int groupNum,int num)
    {
        Init();
        State.gameObject.SetActive(false);
        // Example: group 2, slot 3 gives page 23.
        PageNum = (groupNum * 10) + num;
        ShowImg.sprite = Icon.sprite;
      
    }

    /// <summary>
    /// Does nothing until Init has run, since anim is set there.
    /// </summary>
    public void InitEffect()
    {
        if (anim != null)
        {
            anim.Stop();
            ShowImg.gameObject.SetActive(false);
        }
    }

    private int LeftRightMark;
    /// <summary>
    /// leftRightMark 0 walks left and 1 walks right. When the button is inactive in the hierarchy
    /// the clip and coroutine are skipped, so the chain stops here.
    /// </summary>
    public void ShowEffect(int leftRightMark,PageGroupItem groupView)
    {
        LeftRightMark = leftRightMark;
        View = groupView;
        ShowImg.gameObject.SetActive(true);
        if (this.gameObject.activeInHierarchy)
        {
            anim.Play("ImgAnim");
            StartCoroutine(WaitAnim(anim.GetClip("ImgAnim").length));
        }
    }

   
    private bool IsStartTime;
    /// <summary>
    /// -1 marks that no current-page clip has started.
    /// </summary>
    private float startTime = -1;
    private float AnimLenght;
    
    public void ShowCurPageEffect(PageGroupItem groupView)
    {
        Debug.Log(PageNum);
        View = groupView;
        ShowImg.gameObject.SetActive(true);
        anim.Play("ShowImgBig");
        startTime = Time.time;
        // The wait uses the length of the ShowImgInitBig clip, not of the clip just played.
        AnimLenght = anim.GetClip("ShowImgInitBig").length;
        // Mark 2 is what Update passes on to ShowTopImg.
        Mark = 2;
        IsStartTime = true;
    }
    private int Mark;
    private float ElapsedTime
    {
        get { return Time.time - startTime; }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsStartTime)
        {
            if (startTime != -1)
            {
                
                // Fires once after the clip length has passed, and only for a positive length;
                // IsStartTime is then cleared.
                if (ElapsedTime > AnimLenght)
                {
                    if (AnimLenght > 0)
                    {
                        IsStartTime = false;
                        Debug.Log("show==============");
                        View.ShowTopImg(this.transform.localPosition.x, Mark);
                        UpdateCompleteState();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Coroutine form of the same sequence as Update: waits time seconds, shows the group's top
    /// image at this button's x with mark, then refreshes the completion state.
    /// </summary>
    IEnumerator WaitCurPageAnim(float time,int mark)
    {
        Debug.Log("show=============="+time);
        yield return new WaitForSeconds(time);
        Debug.Log("show==============");
        View.ShowTopImg(this.transform.localPosition.x, mark);
        UpdateCompleteState();
    }

    IEnumerator WaitAnim(float time)
    {
        // The next slot starts after a quarter of the clip, and this highlight is hidden after a
        // further full clip length, 1.25 lengths in all.
        yield return new WaitForSeconds(time/4);
        if (LeftRightMark == 0)
        {
            View.AnimIndex -= 1;
            View.LeftGetPageObj(View.AnimIndex);
        }
        else if (LeftRightMark == 1)
        {
            
            View.AnimIndex += 1;
            View.RightGetPageObj(View.AnimIndex);
        }
        yield return new WaitForSeconds(time);
        anim.Stop();
        ShowImg.gameObject.SetActive(false);
    }

    //判断更新完成状态
    public void UpdateCompleteState()
    {
        // Record mode reads the record completion set, otherwise the normal one. A completed page
        // shows State and uses its sprite; any other page goes back to Icon's sprite.
        if (Singleton<DubbingManager>.Instance.IsRecordMode == false)
        {
            if (Singleton<PageNumModel>.Instance.CompleteState(PageNum))
            {
                Debug.Log("更新页码状态=====true");
                State.gameObject.SetActive(true);
                ShowImg.sprite = State.sprite;
            }
            else
            {
                Debug.Log("更新页码状态=====false");
                State.gameObject.SetActive(false);
                ShowImg.sprite = Icon.sprite;
            }
        }
        else
        {
            if (Singleton<PageNumModel>.Instance.RecordCompleteState(PageNum))
            {
                State.gameObject.SetActive(true);
                ShowImg.sprite = State.sprite;
            }
            else
            {
                State.gameObject.SetActive(false);
                ShowImg.sprite = Icon.sprite;
            }
        }
        // View is set only by ShowEffect or ShowCurPageEffect, so a button refreshed before either
        // has run leaves the group's top image alone.
        if (View != null)
        {
            View.UpdateCurPageComplete(ShowImg.sprite);
        }
    }
}
