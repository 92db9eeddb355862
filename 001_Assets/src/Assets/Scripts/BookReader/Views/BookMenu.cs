/*
 * Tracks reading progress for each stage of a book and shows it in the stage-progress panel. Each
 * child node's tag holds a section range such as "3-7". OnStart builds one Progress entry per
 * child from that range. OnReadEvent is subscribed to the read controller and updates those
 * entries as sections are entered and completed and as steps finish. currentStagtId is the shared
 * cursor: SECTION_ENTER moves it, and the other events read or update the entry it points at.
 * Selecting a stage in the panel calls OnSelectItem, which moves the pages controller to the start
 * of that stage or, for later stages, to the section after the last completed one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BookReader
{
    public class BookMenu : Node
    {
        /// <summary>
        /// Counters for one stage: current counts completed steps out of count sections, and
        /// lastSectionId stays 0 until a section of the stage is finished.
        /// </summary>
        public struct Progress
        {
            public int current;
            public int count;
            public int lastSectionId;//当前阶段最后阅读id
        }

        public int readStep;
        private StageProcessView view;
        /// <summary>
        /// Holds one entry per child node, in child order, so a stage index is also an index into
        /// children.
        /// </summary>
        private List<Progress> stageProgressList = new List<Progress>();
        private int currentStagtId;
        /// <summary>
        /// Holds the marks of steps already counted, so a repeated step does not raise progress
        /// twice; ResetReadHashSet removes a stage's marks when that stage is restarted.
        /// </summary>
        private HashSet<int> readHashSet = new HashSet<int>();

        public BookMenu()
        {

        }

        protected override void OnStart()
        {
            base.OnStart();

            ARReadController.Instance.bookMenu = this;
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.StageProcessUI, false, false, true);
            view = ResManager.GetInstance().GetCompentForID<StageProcessView>((int)ModuleID.StageProcessUI);
            stageProgressList.Clear();
            readHashSet.Clear();
            // The loop index i becomes the stage id that the view and every later lookup use.
            for (int i=0;i< children.Count;i++)
            {
                RangeInt range = parseRange(children[i].tag);
                Progress progress;
                progress.count = GlobalVars.currReadBook.getSectionsCount(range);
                progress.current = 0;
                progress.lastSectionId = 0;
                stageProgressList.Add(progress);
                view.InitStageProcess(i, progress.count);
            }
            readStep = ARReadController.Instance.GetReadStep();
            // A value of -1 from the controller means no step is stored yet, so reading starts at
            // stage 0.
            if (readStep==-1)
            {
                readStep = 0;
                ARReadController.Instance.SetReadStage(0);
            }
            view.OnSelectCallback = OnSelectItem;
            ARReadController.Instance.SetReadRange(children[0].tag);
            // Removing the handler before adding it keeps a single subscription if OnStart runs
            // again; Destroy removes it.
            ARReadController.Instance.OnReadEvent -= OnReadEvent;
            ARReadController.Instance.OnReadEvent += OnReadEvent;
        }

        void OnReadEvent(string eventName, int data)
        {
            if (eventName == ReadEvent.STAGE_CHANGE)//开始阅读下一阶段
            {
                Debug.Log("===============================STAGE_CHANGE ==="+data);
                // The finished stage is shown as full, however many steps were actually counted.
                Progress sProgress = stageProgressList[currentStagtId];
                sProgress.current = sProgress.count;
                stageProgressList[currentStagtId] = sProgress;
                view.UpdateStageProgress(currentStagtId, sProgress);
                // data is the index of the next stage, and past the last stage no new range is
                // set; currentStagtId itself changes only on the next SECTION_ENTER.
                if (data <children.Count)
                {
                    ARReadController.Instance.SetReadRange(children[data].tag);
                }
                Debug.LogError("1");
            }
            else if (eventName == ReadEvent.SECTION_COMPLETE)
            {
                Progress progress = stageProgressList[currentStagtId];
                progress.lastSectionId = data;
                stageProgressList[currentStagtId] = progress;
            }
            else if (eventName == ReadEvent.STEP_COMPLETE)//点之后就等于所有完成
            {
                Debug.LogError("更新进度View，进度节点完成事件");
                Debug.LogError(eventName + "====" + currentStagtId+"===="+data);
                // On stage 0 a step is identified by the current page index; on later stages it is
                // identified by the event data.
                int readMark = currentStagtId == 0 ? ARPagesController.Instance.currPageIndex : data;
                // With the NEWQUALITYREAD3 feature every step counts, repeats included.
                if (GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3)
                {
                    if (readHashSet.Contains(readMark))
                    {
                        return;
                    }
                    readHashSet.Add(readMark);
                }

                Progress progress = stageProgressList[currentStagtId];
                progress.current++;
                stageProgressList[currentStagtId] = progress;
                view.UpdateStageProgress(currentStagtId, progress);
            }
            else if (eventName == ReadEvent.SECTION_ENTER)
            {
                RangeInt range = parseRange(children[currentStagtId].tag);
                // Only a section outside the current stage's inclusive range switches the stage;
                // if no stage contains the section, currentStagtId stays as it is.
                if (data<range.start|| data>range.end)
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        RangeInt nrange = parseRange(children[i].tag);
                        if (data >= nrange.start && data <= nrange.end)
                        {
                            currentStagtId =i;
                            view.GetNextStage(i);
                            Progress progress = stageProgressList[currentStagtId];
                            view.UpdateStageProgress(currentStagtId, progress);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a tag "start-end" into a RangeInt whose end is the second number: "3-7" gives
        /// start 3, length 4 and end 7, while "5" gives start and end 5. A non-numeric part makes
        /// int.Parse throw.
        /// </summary>
        RangeInt parseRange(string tag)
        {
            string[] strs= tag.Split('-');
            RangeInt range=new RangeInt();
            range.start = int.Parse(strs[0]);
            if (strs.Length>1)
            {
                int end= int.Parse(strs[1]);
                range.length = end - range.start;
            }
            else
            {
                range.length = 0;
            }
            return range;
        }

        protected override Status OnUpdate()
        {
            return Status.Running;
        }

        /// <summary>
        /// The panel calls this with the stage index as text; an index at or beyond the child count
        /// is ignored.
        /// </summary>
        public void OnSelectItem(string idStr)
        {
            int id = int.Parse(idStr);
            if (id >= children.Count)
            {
                return;
            }

            currentStagtId = id;
            RangeInt range = parseRange(children[id].tag);
            int last = stageProgressList[id].lastSectionId;
            // Stage 0 always restarts at its first section. A later stage resumes after
            // lastSectionId, unless that value is 0 or equals the stage's last section; in those
            // cases progress and marks are cleared first. For example, range 10-20 with last 14
            // goes to section 15.
            if (currentStagtId > 0)
            {
                if (last == range.end || last == 0)
                {
                    // SetCurrProgress works on currentStagtId, so it must come after the
                    // assignment above.
                    SetCurrProgress(0);
                    ResetReadHashSet(id);
                    ARPagesController.Instance.GoToSection(range.start);
                }
                else
                {
                    ARPagesController.Instance.GoToSection(last + 1);
                }
            }
            else
            {
                ARPagesController.Instance.GoToSection(range.start);
            }

            ARReadController.Instance.ReadEventActive(GlobalVars.EVENT_PAGETURN, false);
        }

        public override void Destroy()
        {
            base.Destroy();
            ARReadController.Instance.OnReadEvent -= OnReadEvent;
            Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.StageProcessUI);
        }

        private void SetCurrProgress(int val)
        {
            Progress progress = stageProgressList[currentStagtId];
            progress.current = val;
            stageProgressList[currentStagtId] = progress;
            view.UpdateStageProgress(currentStagtId, progress);
        }

        /// <summary>
        /// Removes every mark whose value divided by 1000 (integer division) falls inside the
        /// stage's range; for example, 12003 maps to 12. Marks are collected first because a
        /// HashSet cannot be changed while it is being enumerated.
        /// </summary>
        private void ResetReadHashSet(int stageId)
        {
            List<int> idList = new List<int>();
            RangeInt range = parseRange(children[stageId].tag);
            foreach (int val in readHashSet)
            {
                int index = val / 1000;
                if (index >= range.start && index <= range.end)
                {
                    idList.Add(val);
                }
            }
            foreach (int id in idList)
            {
                readHashSet.Remove(id);
            }

        }
        /// <summary>
        /// Returns true once the last stage's current reaches its count; earlier stages are not
        /// checked.
        /// </summary>
        public bool StagesPass()
        {
            int index = stageProgressList.Count - 1;
            if (stageProgressList[index].current<stageProgressList[index].count)
            {
                return false;
            }
            return true;
        }
    }



}
