/*
 * Plays a two-stage wait animation on a singleton UI object. A small icon scales up over 0.3
 * seconds, and then a large icon fills over 1.5 seconds in Update. After that the icons reset and
 * the stored callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MagicWaitManager : SingletonMonoBehaviour<MagicWaitManager>
{
    Action action;
    Image LittleIcon;
    Image BigIcon;
    /// <summary>
    /// Set by the coroutine once the small icon has grown. While it is true, Update advances the
    /// large icon's fill.
    /// </summary>
    bool IsBigIconEffect;

    AudioClip magicClipStart;
    AudioClip magicClipEnd;
    void Awake()
    {
        LittleIcon = transform.Find("LittleIcon").GetComponent<Image>();
        BigIcon = transform.Find("BigIcon").GetComponent<Image>();

        Init();

        magicClipStart = Resources.Load<AudioClip>("Audio/magic");
        magicClipEnd = Resources.Load<AudioClip>("Audio/magicEnd");

    }
    /// <summary>
    /// Hides the small icon and empties the large one. It also stops any fill in progress, so a new
    /// run starts from zero.
    /// </summary>
    public void Init()
    {
        LittleIcon.rectTransform.localScale = Vector3.zero;
        BigIcon.fillAmount = 0f;
        IsBigIconEffect = false;
    }

    void Update()
    {
        // Key A starts a run with no callback, and key B resets the icons.
        if (Input.GetKeyDown(KeyCode.A))
        {
            MagicWaitStart();
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            Init();
        }
        if (IsBigIconEffect)
        {
            // Adds deltaTime / 1.5 each frame, so the fill goes from 0 to 1 in about 1.5 seconds.
            // At 60 fps each frame adds about 0.011.
            BigIcon.fillAmount += Time.deltaTime / 1.5f;
            if (BigIcon.fillAmount >= 1)
            {
                MagicWaitEnd();
                // Clearing the flag here makes the end step run only once, because the fill stays
                // at or above 1.
                IsBigIconEffect = false;
            }
        }
    }
    IEnumerator LittleIconEffect()
    {
        LittleIcon.rectTransform.DOScale(1f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        IsBigIconEffect = true;
    }
    public void MagicWaitStart(Action callBack = null)
    {
        // A second call before the end replaces the pending callback, so the first one is never
        // run.
        action = callBack;
        Init();
        StartCoroutine(LittleIconEffect());
    }
    void MagicWaitEnd()
    {
        if (magicClipEnd != null)
        {
            Init();
            if (action != null)
            {
                action();
            }
        }
    }
}
