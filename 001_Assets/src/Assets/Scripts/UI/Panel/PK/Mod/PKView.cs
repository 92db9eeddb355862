/*
 * Runs a round-by-round PK duel screen between the player's Spine character and a monster loaded
 * from the current book's asset bundle. GetMonsterInfo resets the screen, loads and places the
 * monster, and walks both characters in. From then on the flow is a chain of narration clips:
 * PlayAudio records the clip's name and length, and Update, once that length has passed, branches
 * on which clip finished to start the next step. Answers enter through ScoreMove, go through
 * PKScoreView and come back through ScoreMoveEnd, which picks a reaction or, on the last round,
 * the final outcome. A separate realtime countdown started by OnTime calls PKSelect.TimeSelect on
 * expiry, and DataInit resets everything.
 */
using BookReader;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PKView : MonoBehaviour
{
    private GameObject m_SelectBG;
    private GameObject m_BG;

    /// <summary>
    /// 头部信息
    /// </summary>
    private GameObject m_HeadInfo;
    private GameObject m_SelfHead;
    private Image m_SelfIcon;
    private Text m_SelfName;
    private Text m_SelfScore;
    private GameObject m_OtherHead;
    private Image m_OtherIcon;
    private Text m_OtherName;
    private Text m_OtherScore;

    /// <summary>
    /// 自己
    /// </summary>
    private SpineTool m_SelfSpine;
    private RectTransform m_SelfSkill;
    private SkeletonGraphic m_SkeletonGraphic;

    /// <summary>
    /// 别人
    /// </summary>
    private RectTransform m_OtherSkill;

    private RectTransform m_SelfRect;
    private RectTransform m_OtherRect;

    private GameObject m_FireworksEffect;//烟花特效

    private Text TimeObj;//倒计时
    private GameObject Result;//结束结果
    private GameObject ResultWin;//赢了
    private GameObject ResultFail;//输了
    private bool isTime;//是否展示倒计时

    private Image m_VSIcon;

    /// <summary>
    /// 节点
    /// </summary>
    private PKSelect m_Select;

    /// <summary>
    /// 音频相关
    /// </summary>
    float audioPlayStartTime = 0;//语音开始时间
    float audioDuration = 0;//音频播放时长
    string curAudio;//当前音频名字

    /// <summary>
    /// 数据
    /// </summary>
    private int m_CurSelfScore = 0;
    private int m_CurOtherScore = 0;

    /// <summary>
    /// 特效
    /// </summary>
    private PKScoreView View;
    /// <summary>
    /// The Init positions are walk-in start points and the Move positions are the targets SpineMove
    /// tweens to. The player's start is applied after a (0,1) pivot is set in Init, and the
    /// monster's after a (1,0) pivot is set in LoadMonster.
    /// </summary>
    private Vector3 m_SelfInitPos = new Vector3(-200, -350, 0);
    private Vector3 m_OtherInitPos = new Vector3(200, 80, 0);
    private Vector3 m_SelfMovePos = new Vector3(-234, 162, 0);
    private Vector3 m_OtherMovePos = new Vector3(234, -432, 0);

    //回答问题结果
    private bool curReslut;

    //技能位置
    private Vector3 m_SelfSkiInitPos;
    private Vector3 m_OtherSkiInitPos;

    //连续击杀模型
    private Vector3 m_DiePos = new Vector3(753, -209, 0);
    /// <summary>
    /// Counts hits in the final consecutive-attack sequence. Starting from 0 it runs 1, 2, 3, 4,
    /// and the sequence ends and resets it to 0 after the fourth hit.
    /// </summary>
    private int DoubleHitIndex;

    //计时器
    float startTime;
    /// <summary>
    /// Countdown length in seconds. Update shows the number only once 6 or fewer seconds remain.
    /// </summary>
    private float TotalTime = 10f;
    float UseTime = 5f;
    /// <summary>
    /// Makes the ontime warning clip play once per countdown. It is cleared when the countdown
    /// expires.
    /// </summary>
    bool isPlayTime;

    private void Awake()
    {
        m_SelectBG = transform.Find("SelectBG").gameObject;
        m_BG = transform.Find("BG").gameObject;
        m_HeadInfo = transform.Find("HeadInfo").gameObject;
        m_SelfHead = m_HeadInfo.transform.Find("SelfHead").gameObject;
        m_SelfIcon = m_SelfHead.transform.Find("Icon").GetComponent<Image>();
        m_SelfName = m_SelfHead.transform.Find("Name").GetComponent<Text>();
        m_SelfScore = m_SelfHead.transform.Find("Score").GetComponent<Text>();
        m_OtherHead = m_HeadInfo.transform.Find("OtherHead").gameObject;
        m_OtherIcon = m_OtherHead.transform.Find("Icon").GetComponent<Image>();
        m_OtherName = m_OtherHead.transform.Find("Name").GetComponent<Text>();
        m_OtherScore = m_OtherHead.transform.Find("Score").GetComponent<Text>();
        m_SelfSpine = transform.Find("Self").GetComponent<SpineTool>();
        m_VSIcon = m_BG.transform.Find("VSIcon").GetComponent<Image>();

        m_SelfRect = m_SelfSpine.GetComponent<RectTransform>();
        m_SelfSkill = transform.Find("SelfSkill").GetComponent<RectTransform>();
        m_OtherSkill = transform.Find("OtherSkill").GetComponent<RectTransform>();

        m_FireworksEffect = transform.Find("EffectCamera/Effect").gameObject;

        TimeObj = transform.Find("Time").GetComponent<Text>();
        Result = transform.Find("Result").gameObject;
        ResultWin = Result.transform.Find("Win").gameObject;
        ResultFail = Result.transform.Find("Fail").gameObject;

        // Skill effect world positions are captured here, before any tween moves them, so
        // InitSkillPos can return the effects after each flight.
        m_SelfSkiInitPos = m_SelfSkill.transform.position;
        m_OtherSkiInitPos = m_OtherSkill.transform.position;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Puts the screen back in its pre-duel state: skills parked and hidden, only the plain
        // background shown, the player at its start spot and the result banners hidden. It then
        // opens the PKScore panel, resets its label through PKScoreView.Init and zeroes both
        // scores.
        InitSkillPos();
        m_FireworksEffect.SetActive(false);
        m_SelectBG.SetActive(false);
        m_BG.SetActive(true);
        m_HeadInfo.SetActive(false);
        TimeObj.gameObject.SetActive(false);
        m_VSIcon.gameObject.SetActive(false);
        m_SelfRect.SetPivotAndAnchors(new Vector2(0f, 1f));
        m_SelfRect.anchoredPosition3D = m_SelfInitPos;
        DebugLogManager.DebugInfo("==" + m_SelfRect.localPosition);
        InitResult();
        m_SelfRect.localRotation = new Quaternion(0, 0, 0, 0);

        //初始化怪物特效脚本
        Singleton<PanelManager>.Instance.OpenPanel(PanelType.PKScore, true, false, false);
        View = ResManager.GetInstance().GetCompentForID<PKScoreView>(PanelType.PKScore);
        View.Init(this);

        //初始化用户分数
        InitUserScore();
    }

    private void InitResult()
    {
        Result.SetActive(false);
        ResultWin.SetActive(false);
        ResultFail.SetActive(false);
    }

    public void InitNode(PKSelect select)
    {
        m_Select = select;
        // Fetches the PKScoreView again rather than using the one stored by Init, and passes the
        // select on, because PKScoreView reads its sound names from it.
        View = ResManager.GetInstance().GetCompentForID<PKScoreView>(PanelType.PKScore);
        View.SetNode(select); //设置View节点
    }

    /// <summary>
    /// 初始化用户分数
    /// </summary>
    private void InitUserScore()
    {
        m_CurSelfScore = 0; ;
        m_CurOtherScore = 0;
        m_SelfScore.text = m_CurSelfScore + "";
        m_OtherScore.text = m_CurOtherScore + "";
    }

    /// <summary>
    /// 初始化技能位置
    /// </summary>
    private void InitSkillPos()
    {
        m_SelfSkill.gameObject.SetActive(false);
        m_OtherSkill.gameObject.SetActive(false);
        m_SelfSkill.transform.position = m_SelfSkiInitPos;
        m_OtherSkill.transform.position = m_OtherSkiInitPos;

    }

    /// <summary>
    /// 更新分数
    /// </summary>
    /// <param name="result"></param>
    private void UpdateScore(bool result)
    {
        // Runs as the PKScoreView callback when the label lands, and both texts are rewritten
        // every time. For example, with self 200, other 100, result false and AddScoreValue 100,
        // the texts become 200 and 200.
        if (result)
        {
            m_CurSelfScore = m_CurSelfScore + View.AddScoreValue;
        }
        else
        {
            m_CurOtherScore = m_CurOtherScore + View.AddScoreValue;
        }
        m_SelfScore.text = m_CurSelfScore + "";
        m_OtherScore.text = m_CurOtherScore + "";
    }

    /// <summary>
    /// 获取怪物信息
    /// </summary>
    /// <param name="masterName"></param>
    public void GetMonsterInfo(string masterName, PKSelect select)
    {
        // Init runs first so the layout and scores are reset and the score view exists before it
        // receives the select.
        Init();
        m_Select = select;

        //初始化怪物特效脚本
        View = ResManager.GetInstance().GetCompentForID<PKScoreView>(PanelType.PKScore);
        View.SetNode(select); //设置View节点

        // The bundle path is PackagePath/bookID/masterName, and the same name is passed as the
        // asset to load. The monster is placed only once the load callback fires.
        var nodePath = Path.Combine(FileManager.PackagePath, string.Format("{0}/{1}", GlobalVars.currReadBook.bookID, masterName));
        WWWManager.Instance.LoadLocalAssetsBundle(nodePath,masterName, (GameObject prefab) =>
        {
            LoadMonster(prefab);
        });
    }

    /// <summary>
    /// 初始化怪物信息
    /// </summary>
    /// <param name="prefab"></param>
    private void LoadMonster(GameObject prefab)
    {
        var iprefab = prefab.GetComponent<RectTransform>();
        var obj = Instantiate(prefab);
        obj.transform.SetParent(transform);
        // The instance gets its own pivot, start position and scale. Its SkeletonGraphic is kept
        // for animation control, and SpineMove starts only after m_OtherRect is set, because it
        // tweens that rect.
        var rect = obj.GetComponent<RectTransform>();
        //修改位置
        rect.SetPivotAndAnchors(new Vector2(1f, 0f));
        rect.anchoredPosition3D = m_OtherInitPos;
        rect.localRotation = new Quaternion(0, -180, 0, 0);
        rect.localScale = new Vector3(3, 3, 3);
        m_OtherRect = rect;
        m_SkeletonGraphic = obj.GetComponent<SkeletonGraphic>();
        SpineMove();
    }

    private void Update()
    {
        // Fires once per clip: when the last tracked clip's length has passed since it began,
        // audioDuration is zeroed and the clip name picks the next step. Names are compared in
        // this else-if order, so if two PKSelect fields held the same clip, the earlier branch
        // would always win.
        if (audioDuration > 0 && ElapsedTime > audioDuration)
        {
            audioDuration = 0;
            if (curAudio == m_Select.pkStart)
            {
                ShowSelect();
            }
            else if (curAudio == m_Select.selectStart)
            {
                // Both selectStart and pkPlease finishing mark the round ready by setting
                // isPKStart on the select.
                m_Select.isPKStart = true;
            }
            else if (curAudio == m_Select.pkPlease)
            {
                m_Select.isPKStart = true;
            }
            else if (curAudio == m_Select.curright)
            {
                SelfAttack();
            }
            else if (curAudio == m_Select.curwrong)
            {
                OtherAttack();
            }
            else if (curAudio == m_Select.monsterFail || curAudio == m_Select.dayanluFail)
            {
                // The closing line of a single-round attack ends that round by setting pkEnd.
                m_Select.pkEnd = true;
            }
            else if (curAudio == m_Select.lastwin)
            {
                //最后自己赢 ，自己连续攻击
                SelfAttack(true);
            }
            else if (curAudio == m_Select.lastmonfail)
            {
                // Final win chain: lastwin leads to four player hits, whose end plays lastmonfail.
                // That clip's end shows the win banner and plays lastresult, whose end hides it
                // and starts fireworks, and the fireworks clip's end resets everything through
                // DataInit.
                Result.SetActive(true);
                ResultWin.SetActive(true);
                PlayAudio(m_Select.lastresult);
            }
            else if (curAudio == m_Select.lastresult)
            {
                Result.SetActive(false);
                ResultWin.SetActive(false);
                PlayFireWorks();
            }
            else if (curAudio == m_Select.lastmonwin)
            {
                // Final loss chain: lastmonwin starts four monster hits. Their end shows the fail
                // banner with lastdayanfail, and that clip's end resets.
                OtherAttack(true);
            }
            else if (curAudio == m_Select.lastdayanfail)
            {
                //最后怪物赢
                Result.SetActive(false);
                ResultFail.SetActive(false);
                m_Select.pkEnd = true;
                DataInit();
            }
            else if (curAudio == m_Select.lastdayanping)
            {
                //最后平局
                PlayAudio(m_Select.lastmonping);
            }
            else if (curAudio == m_Select.lastmonping)
            {
                // A draw plays lastdayanping and then lastmonping before resetting.
                m_Select.pkEnd = true;
                DataInit();
            }
            else if (curAudio == m_Select.fireworks)
            {
                m_FireworksEffect.SetActive(false);
                m_Select.pkEnd = true;
                DataInit();
            }
        }

        //设置倒计时
        if (isTime)
        {
            // Uses realtime, so timeScale does not affect it. With TotalTime 10, the number
            // appears once 6 s or less remain; 5.7 s left shows 5 because the cast truncates, and
            // ontime plays on the first frame shown.
            float curTime = TotalTime - (Time.realtimeSinceStartup - startTime);
            if (curTime <= 6 && curTime >= 0)
            {
                TimeObj.gameObject.SetActive(true);
                TimeObj.text = ((int)(curTime)).ToString();
                if (!isPlayTime)
                {
                    isPlayTime = true;
                    PlayAudio(m_Select.ontime);
                }
            }
            else if (curTime < 0)
            {
                // On expiry the countdown stops, the select handles the timeout, and the time-up
                // text stays for one second through WaitTime.
                curTime = 0;
                isTime = false;
                isPlayTime = false;
                m_Select.TimeSelect();//选错时InitOnTime隐藏倒计时：之后再显示“时间到！”
                TimeObj.gameObject.SetActive(true);
                TimeObj.text = "时间到！";
                StartCoroutine(WaitTime());
            }
        }
    }

    private IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(1);
        TimeObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放请选择音频
    /// </summary>
    public void PlayPleaseAudio()
    {
        PlayAudio(m_Select.pkPlease);
    }

    /// <summary>
    /// 移动到指定位置
    /// </summary>
    private void SpineMove()
    {
        // Both characters walk in over 2 s. Finishing the monster's tween reveals the VS icon and
        // plays pkStart, whose end makes Update call ShowSelect.
        m_SelfSpine.PlayAnimation("walk", true, 1f);
        m_SelfRect.DOLocalMove(m_SelfMovePos, 2).OnComplete(() =>
        {
            m_SelfSpine.PlayAnimation("default", true, 1f);
        });

        m_SkeletonGraphic.AnimationState.SetAnimation(0, "run", true);
        m_OtherRect.DOLocalMove(m_OtherMovePos, 2).OnComplete(() =>
        {
            m_VSIcon.gameObject.SetActive(true);
            m_SkeletonGraphic.AnimationState.SetAnimation(0, "default", true);
            PlayAudio(m_Select.pkStart);
        });
    }

    /// <summary>
    /// 展示对话界面
    /// </summary>
    private void ShowSelect()
    {
        // Switches to the question layout: the backgrounds are swapped, both characters are
        // repositioned (the player with a (0,0) pivot) and the head info is shown. It then plays
        // selectStart, whose end marks the round started.
        m_SelectBG.SetActive(true);
        m_BG.SetActive(false);

        //修改位置
        m_SelfRect.SetPivotAndAnchors(new Vector2(0f, 0f));
        m_SelfRect.anchoredPosition3D = new Vector3(150, 80, 0);
        m_OtherRect.anchoredPosition3D = new Vector3(-150, 80, 0);

        m_HeadInfo.SetActive(true);
        PlayAudio(m_Select.selectStart);
    }

    /// <summary>
    /// Uses Time.time, unlike the countdown, so it follows timeScale. It is measured from the
    /// moment the clip's length was reported.
    /// </summary>
    float ElapsedTime
    {
        get { return Time.time - audioPlayStartTime; }
    }

    /// <summary>
    /// 分数飞动  show动画
    /// </summary>
    /// <param name="result"></param>
    public void ScoreMove(bool result)
    {
        // UpdateScore is passed so the totals change when the label lands, not when the answer is
        // given.
        View.ScoreMove(result, m_SelfScore, m_OtherScore, UpdateScore);
    }

    /// <summary>
    /// 分数飞动结束回掉
    /// </summary>
    public void ScoreMoveEnd(bool result)
    {
        // On the last round no per-round reaction plays, and PKEnd decides the outcome instead.
        // Otherwise curright or curwrong plays, and Update turns its end into a player or monster
        // attack.
        curReslut = result;
        if (IsLastPK())
        {
            PKEnd();
        }
        else if (result)
        {
            PlayAudio(m_Select.curright);
        }
        else
        {
            PlayAudio(m_Select.curwrong);
        }
    }

    /// <summary>
    /// 自己攻击
    /// </summary>
    private void SelfAttack(bool isDoubleHit = false)
    {
        // In the consecutive sequence the counter rises before each attack, so it reads 1 during
        // the first hit. The backjump animation and the skill flight run together.
        if (isDoubleHit)
        {
            DoubleHitIndex = DoubleHitIndex + 1;
        }
        m_SelfSpine.PlayAnimation("backjump", false, 0.7f, SelfAttackEnd);
        PlaySelfSkill(isDoubleHit);
    }

    private void SelfAttackEnd()
    {
        m_SelfSpine.PlayAnimation("default", true, 1f);
    }

    /// <summary>
    /// 播放自己技能
    /// </summary>
    private void PlaySelfSkill(bool isDoubleHit = false)
    {
        PlayAudio(m_Select.dayanattack);
        m_SelfSkill.gameObject.SetActive(true);
        m_SelfSkill.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation1", false);
        // The skill flies to the monster's world X in 1 s and is parked again on landing. A single
        // attack then plays monsterFail. The sequence repeats until the fourth hit, after which
        // lastmonfail plays and the monster moves to m_DiePos.
        m_SelfSkill.DOMoveX(m_SkeletonGraphic.transform.position.x, 1).OnComplete(() =>
        {
            InitSkillPos();
            if (!isDoubleHit)
            {
                //第一次回答自己攻击
                PlayAudio(m_Select.monsterFail);
            }
            else
            {
                if (DoubleHitIndex < 4)
                {
                    //连击四次
                    SelfAttack(isDoubleHit);
                }
                else
                {
                    //结束
                    DoubleHitIndex = 0;
                    PlayAudio(m_Select.lastmonfail);
                    m_OtherRect.DOLocalMove(m_DiePos, 1).OnComplete(() =>
                    {
                    });
                }
            }
        });

    }


    /// <summary>
    /// 对方攻击
    /// </summary>
    private IEnumerator PlayOtherSkill(bool isDoubleHit = false)
    {
        // Monster counterpart of PlaySelfSkill: the skill plays in place for a fixed 1 s instead
        // of flying, then follows the same single or four-hit logic. The sequence ends with the
        // fail banner, lastdayanfail and the player's die animation.
        PlayAudio(m_Select.monattack);
        m_OtherSkill.gameObject.SetActive(true);
        m_OtherSkill.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation1", false);
        yield return new WaitForSeconds(1);
        InitSkillPos();
        if (!isDoubleHit)
        {
            //第一次回答对方攻击
            PlayAudio(m_Select.dayanluFail);
        }
        else
        {
            if (DoubleHitIndex < 4)
            {
                //连击
                OtherAttack(isDoubleHit);
            }
            else
            {
                //结束
                DoubleHitIndex = 0;
                Result.SetActive(true);
                ResultFail.SetActive(true);
                PlayAudio(m_Select.lastdayanfail);
                m_SelfSpine.PlayAnimation("die", false, 0.7f);
            }
        }
    }

    private void OtherAttack(bool isDoubleHit = false)
    {
        if (isDoubleHit)
        {
            DoubleHitIndex = DoubleHitIndex + 1;
        }
        StartCoroutine(PlayOtherSkill(isDoubleHit));
    }

    /// <summary>
    /// 播放语音
    /// </summary>
    /// <param name="audio"></param>
    public void PlayAudio(string audio)
    {
        // curAudio, the duration and the start time are set only when the clip-ready callback
        // runs, so Update measures from then. A new clip replaces the tracked one, so a clip
        // replaced before its end never triggers its own branch.
        ARReadController.Instance.PlayAudio(audio, (audioClip) =>
        {
            curAudio = audio;
            audioDuration = audioClip.length;
            audioPlayStartTime = Time.time;
        });
    }

    /// <summary>
    /// 结束
    /// </summary>
    private void PKEnd()
    {
        // Acts only if the select reports every PK finished, then compares totals. A higher self
        // score plays lastwin, a lower one plays lastmonwin, and equal scores rotate both
        // characters around Y and play lastdayanping.
        if (m_Select.IsPKEnd())
        {
            DebugLogManager.DebugInfo("所有PK全部结束！");
            if (m_CurSelfScore > m_CurOtherScore)
            {
                //我比较多
                PlayAudio(m_Select.lastwin);
            }
            else if (m_CurSelfScore < m_CurOtherScore)
            {
                PlayAudio(m_Select.lastmonwin);
            }
            else
            {
                //对话翻转
                m_SelfRect.DOLocalRotate(new Vector3(0, -180, 0), 0.5f);
                m_OtherRect.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
                PlayAudio(m_Select.lastdayanping);
            }
        }
    }

    /// <summary>
    /// 最后一批？
    /// </summary>
    /// <returns></returns>
    private bool IsLastPK()
    {
        // True only when the model's index equals the select count; with three selects, only index
        // 3 counts as last.
        if (PKModel.Instance.PKSelectIndex == m_Select.GetPKSelectCount())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 烟花
    /// </summary>
    private void PlayFireWorks()
    {
        m_FireworksEffect.SetActive(true);
        PlayAudio(m_Select.fireworks);
    }

    /// <summary>
    /// 数据初始化
    /// </summary>
    public void DataInit()
    {
        // Full reset: Init restores the layout and zeroes the scores, both panels close, the
        // countdown stops, the model is set back to uninitialised at index 0, and the loaded
        // monster instance is destroyed if one exists.
        Init();
        Singleton<PanelManager>.Instance.ClosePanel(PanelType.PKScore);
        Singleton<PanelManager>.Instance.ClosePanel(PanelType.PK);
        InitOnTime();
        Singleton<PKModel>.Instance.IsInit = false;
        Singleton<PKModel>.Instance.PKSelectIndex = 0;
        if (m_OtherRect != null)
            Destroy(m_OtherRect.gameObject);
    }

    /// <summary>
    /// 显示倒计时
    /// </summary>
    public void OnTime()
    {
        DebugLogManager.DebugInfo("开始进入倒计时");
        // Each call restarts the countdown from the current realtime.
        startTime = Time.realtimeSinceStartup;
        isTime = true;
    }


    public void InitOnTime()
    {
        // Stops the countdown and hides its text without calling TimeSelect, unlike expiry in
        // Update.
        isTime = false;
        TimeObj.gameObject.SetActive(false);
    }

}
