/*
 * Drives the voice-recording panel: a countdown ring, a playback icon and a stepwise score
 * display. StartRecord refills the ring and Update drains it over GlobalVars.VOICE_TIMEOUT
 * seconds; if the ring empties, a score of 0 is shown. ShowScore picks one of eight bands and
 * lights effect children one at a time, 0.2 seconds apart, before showing the number and calling
 * the end callback. End and EndNow close the panel and call nodeCallback with 1, End after a
 * one-second wait.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VoiceView : MonoBehaviour
{
	private GameObject VoiceBG;
	private GameObject PlayVoiceBG;
	private Image VoiceProgress;
	private GameObject VoiceIcon;
	private GameObject VoiceEffectBG;
	private GameObject Effect1, Effect2;
	private GameObject ScoreBG;
	private Image ScoreProBG;
	private Text ScoreText;

	private float StartRecordTime;
	private bool IsRecord = false;
	private int CurIndex = 0;
	private int EffectIndex = 0;
	private float CurScore;
	public Action<int> nodeCallback;
	private Action<int> scoreEndCall;
	public bool isAgain = false;

	private static UnityEngine.Events.UnityAction pf;

	void Awake()
	{
		VoiceBG = transform.Find("VoiceBG").gameObject;
		PlayVoiceBG = transform.Find("PlayVoiceIcon").gameObject;
		VoiceProgress = VoiceBG.transform.Find("VoiceProgress").GetComponent<Image>();

		VoiceIcon = VoiceBG.transform.Find("VoiceIcon").gameObject;
		VoiceEffectBG = VoiceIcon.transform.Find("VoiceEffectBG").gameObject;
		Effect1 = VoiceEffectBG.transform.Find("Effect1").gameObject;
		Effect2 = VoiceEffectBG.transform.Find("Effect2").gameObject;
		ScoreBG = VoiceIcon.transform.Find("ScoreBG").gameObject;
		ScoreText = ScoreBG.transform.Find("Score").GetComponent<Text>();

		ScoreProBG = VoiceBG.transform.FindChild("ScorePro").GetComponent<Image>();

		// The button is added in code. In the two AI scenes a tap does nothing; elsewhere it asks
		// RecognizeVoice to stop recording.
		VoiceIcon.AddComponent<Button>().onClick.AddListener(() =>
		{
			Debug.Log("停止录音");
			if(SceneManager.GetActiveScene().name == "AIScene" || SceneManager.GetActiveScene().name == "IOSAIScene")
            {
				return;
            }
			RecognizeVoice.Instance.StopRrecord();
		});
	}
	void OnDisable()
	{
		// Disabling resets the panel to the recording layout with effects, bar and score hidden,
		// so the next showing starts clean.
		VoiceBG.SetActive(true);
		PlayVoiceBG.SetActive(false);
		EffectInit();
	}


	private void Update()
	{
		if (IsRecord)
		{
			VoiceProgress.fillAmount -= Time.deltaTime / GlobalVars.VOICE_TIMEOUT;
			// Image.fillAmount is clamped to 0..1, so the drain lands exactly on 0 and this check
			// fires.
			if (VoiceProgress.fillAmount == 0)
			{
				IsRecord = false;
				ShowScore(0);
			}
		}

		// Keys A, C and V start a recording, switch to playback, and show a score of 80.
		if (Input.GetKeyDown(KeyCode.A))
		{
			StartRecord();
		}
		else if (Input.GetKeyDown(KeyCode.C))
		{
			PlayRecord();
		}
		else if (Input.GetKeyDown(KeyCode.V))
		{
			ShowScore(80);
		}
	}

	private void EffectInit()
	{
		VoiceEffectBG.SetActive(false);
		for (int i = 0; i < Effect1.transform.childCount; i++)
		{
			Transform effect = Effect1.transform.GetChild(i);
			effect.gameObject.SetActive(false);
		}
		for (int i = 0; i < Effect2.transform.childCount; i++)
		{
			Transform effect = Effect2.transform.GetChild(i);
			effect.gameObject.SetActive(false);
		}
		ScoreProBG.fillAmount = 0;
		ScoreBG.SetActive(false);
	}

	public void StartRecord()
	{
		VoiceProgress.fillAmount = 1;
		IsRecord = true;
	}

	public void StopRecord()
	{
		IsRecord = false;
	}

	public void PlayRecord(Action callBack = null)
	{
		IsRecord = false;
		VoiceBG.SetActive(false);
		PlayVoiceBG.SetActive(true);
		// The callback runs at once, not after any playback finishes.
		if (callBack != null)
        {
			callBack();
        }
	}

	public void ShowScore(float score,Action<int> endCall  = null)
    {
		scoreEndCall = endCall;
		VoiceProgress.fillAmount = 1;
		CurScore = score;
		VoiceBG.SetActive(true);
		PlayVoiceBG.SetActive(false);
		VoiceEffectBG.SetActive(true);
		ShowScoreEffect();
	}

	private void ShowScoreEffect()
	{
		CurIndex = 0;
		EffectIndex = 0;
		// Bands are 12.5 wide: a score of 80 falls in (75, 87.5] and gets index 6. Scores below 0
		// or above 100 match no band and keep index 0.
		if (CurScore <= 12.5 && CurScore >= 0)
		{
			EffectIndex = 0;
		}
		else if (CurScore <= 25 && CurScore > 12.5)
		{
			EffectIndex = 1;
		}
		else if (CurScore <= 37.5 && CurScore > 25)
		{
			EffectIndex = 2;
		}
		else if (CurScore <= 50 && CurScore > 37.5)
		{
			EffectIndex = 3;
		}
		else if (CurScore <= 62.5 && CurScore > 50)
		{
			EffectIndex = 4;
		}
		else if (CurScore <= 75 && CurScore > 62.5)
		{
			EffectIndex = 5;
		}
		else if (CurScore <= 87.5 && CurScore > 75)
		{
			EffectIndex = 6;
		}
		else if (CurScore <= 100 && CurScore > 87.5)
		{
			EffectIndex = 7;
		}
		ShowNextEffect();
	}

	private IEnumerator WaitEffetTime()
    {
		yield return new WaitForSeconds(0.2f);
		ShowNextEffect();
	}

	private void ShowNextEffect()
    {
		// Each step lights child CurIndex in both effect groups, so each group needs EffectIndex +
		// 1 children, up to eight. For index 6 there are seven steps, the bar reaches 0.875, and
		// the score appears after 1.4 seconds.
		if (CurIndex <= EffectIndex)
        {
			Effect1.transform.GetChild(CurIndex).gameObject.SetActive(true);
			Effect2.transform.GetChild(CurIndex).gameObject.SetActive(true);
			ScoreProBG.fillAmount += 0.125f;
			CurIndex += 1;
			StartCoroutine(WaitEffetTime());
        }
		else
        {
			ScoreBG.SetActive(true);
			// The text shows the float as it is, while the callback gets it truncated to int: 79.6
			// shows as 79.6 and passes 79.
			ScoreText.text = CurScore.ToString();
			if (scoreEndCall != null)
            {
				scoreEndCall((int)CurScore);
            }
		}
    }

	public void EndNow()
    {
		Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.VoiceUI);
		if (nodeCallback != null)
		{
			nodeCallback(1);
		}
	}

	public void End()
	{
		StartCoroutine(ShowScoreEnd());
	}

	private IEnumerator ShowScoreEnd()
    {
		yield return new WaitForSeconds(1);
		Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.VoiceUI);
		if (nodeCallback != null)
		{
			nodeCallback(1);
		}
	}
}
