/*
 * PKSelect is one question in a PK quiz sequence, sharing progress through Singleton<PKModel> and
 * the PKView panel. The first question, found when PKModel.IsInit is false, opens the PK panel and
 * hands itself to View.GetMonsterInfo. Later questions reuse the view, play its please audio and
 * call View.InitNode. OnUpdate does nothing until the public isPKStart flag is true, then ticks
 * children until the chosen option succeeds, hides the options and passes the result to
 * View.ScoreMove. Setting pkEnd makes OnUpdate return Success.
 */
namespace BookReader
{
    public class PKSelect : Node, IReadSelect, IReadPKSelect
    {
        //开始播放pk开始音频
        public string pkStart = "pkStart.mp3";
        //开始播放选择你的技能音频
        public string selectStart = "selectStart.mp3";
        public string pkPlease = "please.mp3";
        /// <summary>
        /// answer is compared with option tags parsed as integers; the default -1 matches no
        /// positive tag.
        /// </summary>
        public int answer = -1;
        //玩家选择正确
        public string curright = "curright.mp3";
        //怪物失败
        public string monsterFail = "monsterFail.mp3";
        //选择错误
        public string curwrong = "curwrong.mp3";
        //大雁鹭失败
        public string dayanluFail = "dayanluFail.mp3";
        //最终结果,玩家赢
        public string lastwin = "lastwin.mp3";
        //最终结果,怪物输
        public string lastmonfail = "lastmonfail.mp3";
        //最终结果
        public string lastresult = "lastresult.mp3";
        //最终结果,怪物赢
        public string lastmonwin = "lastmonwin.mp3";
        //最终结果,大雁鹭输
        public string lastdayanfail = "lastdayanfail.mp3";
        //最终结果,大雁鹭平
        public string lastdayanping = "lastdayanping.mp3";
        //最终结果,怪物平
        public string lastmonping = "lastmonping.mp3";
        //烟花
        public string fireworks = "fireworks.mp3";
        //时间到
        public string ontime = "time.mp3";
        //分数降
        public string scoredown = "scoredown.mp3";
        //分数涨
        public string scoreup = "scoreup.mp3";
        //黑色条下降
        public string dayanattack = "dayanattack.mp3";
        //黑色条上升
        public string monattack = "monsattack.mp3";

        public string monsterName;
        public bool isPKStart = false;
        public bool pkEnd = false;
        private bool IsSelectEnd = false;
        private bool success = false;
        private Node lastSelectNode = null;
        private PKView View = null;
        private bool isTimeSelect = true;

        public PKSelect()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            // IsInit lives in the shared model, so only the first PKSelect in a run opens the
            // panel and resets the index.
            if (!Singleton<PKModel>.Instance.IsInit)
            {
                DebugLogManager.DebugInfo("Init==");
                Singleton<PKModel>.Instance.PKSelectIndex = 0;
                Singleton<PKModel>.Instance.IsInit = true;
                isPKStart = false;
                pkEnd = false;
                Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.PKUI, false, false, false);
                View = ResManager.GetInstance().GetCompentForID<PKView>((int)ModuleID.PKUI);
                View.GetMonsterInfo(monsterName, this);
            }
            else
            {
                DebugLogManager.DebugInfo("Next==");
                View = ResManager.GetInstance().GetCompentForID<PKView>((int)ModuleID.PKUI);
                View.PlayPleaseAudio();
                View.InitNode(this);
            }

            // The index is raised on every start, so it equals the number of questions started so
            // far; IsPKEnd compares it with GetPKSelectCount.
            Singleton<PKModel>.Instance.PKSelectIndex++;
            isTimeSelect = true;
        }

        protected override Status OnUpdate()
        {
            Status status = Status.Running;

            if (!isPKStart)
                return status;
            if (!pkEnd)
            {
                foreach (Node child in children)
                {
                    if (child.Tick() == Status.Running)
                    {
                        status = Status.Running;
                    }
                }

                //加分,移动图片
                if (lastSelectNode != null && lastSelectNode.getStatus() == Status.Success && !IsSelectEnd)
                {
                    IsSelectEnd = true;
                    HideChild();
                    View.ScoreMove(success);
                }
            }
            else
            {
                status = Status.Success;
            }

            return status;
        }

        public void OnSelect(Node selectNode)
        {
            // Clearing isTimeSelect stops a later OnTime from calling View.OnTime once the player
            // has chosen.
            isTimeSelect = false;
            View.InitOnTime();
            IsSelectEnd = false;
            lastSelectNode = selectNode;
            // Option tags must be integers, because int.Parse throws otherwise.
            int selectAnswer = int.Parse(selectNode.tag);
            success = selectAnswer == answer ? true : false;

            DebugLogManager.DebugInfo("OnSelect = " + selectAnswer + " success = " + success + " answer = " + answer);
            SelectOptionEffect();
            // Options are locked only when answer is positive; with the default -1 they stay
            // clickable.
            if (answer > 0)
                SetDisabled(true);
        }

        //得到选择的节点 这里会返回null
        public Node GetSelect()
        {
            return lastSelectNode;
        }

        public override string ToString()
        {
            return "<Select> answer=" + answer;
        }

        //重置自己和子节点 
        public override void Reset()
        {
            base.Reset();
            foreach (Node child in children)
            {
                // On reset the child options are destroyed, not reset.
                child.Destroy();
            }
            lastSelectNode = null;
            success = false;
            isPKStart = false;
            pkEnd = false;
        }

        public override void Destroy()
        {
            OnExit();
            base.Destroy();
        }

        public void OnExit()
        {
            DebugLogManager.DebugInfo("OnExit============");
            // The view is fetched again here, so cleanup still reaches the panel if View was never
            // assigned.
            View = ResManager.GetInstance().GetCompentForID<PKView>((int)ModuleID.PKUI);
            if (View != null)
            {
                View.DataInit();
            }
        }

        public void SetDisabled(bool disabled)
        {
            foreach (Node child in children)
            {
                if (child is IReadInput)
                {
                    (child as IReadInput).SetDisabled(disabled);
                }
            }
        }
        //通过所有节点给正确的按钮赋予特效
        private void SelectOptionEffect()
        {
            foreach (Node child in children)
            {
                // Only the first child whose tag equals the answer gets the click effect.
                if (child.tag == answer.ToString())
                {
                    if (child is IInputEffect)
                    {
                        (child as IInputEffect).ClickEffect();
                    }
                    break;
                }
            }
        }
        //获得所有PK的选择题数量
        public int GetPKSelectCount()
        {
            // The count starts at 1 for this node and adds one for each node that SiblingsAction
            // passes and that implements IReadPKSelect.
            int pkCount = 1;
            ARPagesController.Instance.pageTree.SiblingsAction(this, (node) =>
            {
                if (node is IReadPKSelect)
                    pkCount++;
            });
            return pkCount;
        }
        /// <summary>
        /// 判断是否PK正确结束
        /// </summary>
        /// <returns></returns>
        public bool IsPKEnd()
        {
            // For example, with a count of 3 this returns true once the third question's OnStart
            // has raised PKSelectIndex to 3.
            if (Singleton<PKModel>.Instance.PKSelectIndex < GetPKSelectCount()) return false;
            return true;
        }
        //调用时间到触发,代表用户没有选择
        public void OnTime()
        {
            // When the timer ends it only has an effect if no option was chosen since OnStart.
            if (isTimeSelect)
                View.OnTime();
        }
        //选择一个错误按钮
        public void TimeSelect()
        {
            foreach (Node child in children)
            {
                // A timeout is turned into a wrong answer by clicking the first input option whose
                // tag is not the answer.
                if (child.tag != answer.ToString() && (child is IReadInput))
                {
                    (child as OptionButton).OnClick();
                    break;
                }
            }
        }

        //隐藏子节点
        private void HideChild()
        {
            foreach (Node child in children)
            {
                if (child is IReadHide)
                {
                    (child as IReadHide).Hide();
                }
            }
        }
    }
}
