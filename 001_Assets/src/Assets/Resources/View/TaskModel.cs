using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Today's task of the home screen: fetched from the server, its steps reported as the child does them.
// Task reply (GETTASK_URL): info.{is_task (1 when today has a task), task_type ("new" or "daily"), task_id, task_desc, task_state}.
// Step reply (GETTASKRESULT_URL): info.task_state (1 when the task is now done).
public class TaskModel : Singleton<TaskModel> {

    public MainView mMainView;

    // 1 when today has a task.
    public int TodayIsTask;
    // "new" for the newcomer's task, else the daily one.
    public string CurTaskType;
    public string CurTaskID;
    public string CurTaskDesc;
    // 1 when today's task is done, 0 when not, -1 not known (none fetched, or logged out).
    public int CurTaskState = -1;
    public bool IsClickMainEnter;

    // Pages and books read for the task.
    public List<string> SuccessPageList = new List<string>();
    public List<string> SuccessBookList = new List<string>();

    // Run once after GetTaskResult's reply.
    public Action CallBack;
    // Run after InitTaskInfoData.
    public Action InitTaskCallBack;

    public const string NEW_TASK = "new";

    /// <summary>
    /// Fetches today's task; the home screen then shows its entry.
    /// </summary>
    public void GetTask() {
        RequestTask(null);
    }

    /// <summary>
    /// Whether today's task is the newcomer's.
    /// </summary>
    public bool IsNewTask() {
        return CurTaskType == NEW_TASK;
    }

    /// <summary>
    /// Reports that the child did step stepId of the task, then runs CallBack once, whatever the reply
    /// (at once when offline: the step cannot be reported).
    /// </summary>
    public void GetTaskResult(int stepId) {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState()) {
            RunCallBack();
            return;
        }
        string type = string.IsNullOrEmpty(CurTaskType) ? "daily" : CurTaskType;
        SingletonMonoBehaviour<NetManager>.Instance.getTaskResultToServer(type, stepId, (string str) => {
            DebugLogManager.DebugInfo("任务步骤" + stepId + "结果=" + str);
            JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);
            if (json != null && json["info"] is JObject && json["info"]["task_state"] != null) {
                int oldState = CurTaskState;
                CurTaskState = json["info"]["task_state"].Value<int>();
                if (oldState != 1 && CurTaskState == 1 && mMainView != null) {
                    //任务完成提示
                    mMainView.ShowEveryTask(false, "NO." + CurTaskID + " " + CurTaskDesc);
                }
            }
            RunCallBack();
        });
    }

    /// <summary>
    /// Fetches the task again (the start-up pop-ups), then runs InitTaskCallBack.
    /// </summary>
    public void InitTaskInfoData() {
        RequestTask(() => {
            Action cb = InitTaskCallBack;
            InitTaskCallBack = null;
            if (cb != null) {
                cb();
            }
        });
    }

    /// <summary>
    /// The task's start: with the guide videos (info) the video guide (68), which runs callback when it is done;
    /// without, the task panel (81), which runs it when it is closed.
    /// </summary>
    public void OpenTaskStart(JArray info, Action callback) {
        if (info != null && info.Count > 0) {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.VideoGuideUI, true, false, false);
            VideoGuideView view = ResManager.GetInstance().GetCompentForID<VideoGuideView>((int)ModuleID.VideoGuideUI);
            view.SetInfo(info, callback, mMainView);
        } else {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.TaskUI, true, false, false);
            ResManager.GetInstance().GetCompentForID<TaskView>((int)ModuleID.TaskUI).SetCloseCallBack(callback);
        }
    }

    // offline the task stays as it was (nothing is asked)
    private void RequestTask(Action done) {
        if (!SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState()) {
            if (done != null) {
                done();
            }
            return;
        }
        SingletonMonoBehaviour<NetManager>.Instance.getTaskToServer((string str) => {
            DebugLogManager.DebugInfo("任务数据=" + str);
            JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);
            JObject info = json != null ? json["info"] as JObject : null;
            if (info != null) {
                TodayIsTask = info["is_task"] != null ? info["is_task"].Value<int>() : 0;
                CurTaskType = info["task_type"] != null ? info["task_type"].Value<string>() : null;
                CurTaskID = info["task_id"] != null ? info["task_id"].Value<string>() : null;
                CurTaskDesc = info["task_desc"] != null ? info["task_desc"].Value<string>() : null;
                CurTaskState = info["task_state"] != null ? info["task_state"].Value<int>() : 0;
            } else {
                TodayIsTask = 0;
            }
            if (mMainView != null) {
                mMainView.ShowTaskState();
            }
            if (done != null) {
                done();
            }
        });
    }

    private void RunCallBack() {
        Action cb = CallBack;
        CallBack = null;
        if (cb != null) {
            cb();
        }
    }
}
