using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

// Today's task of the home screen: fetched from the server, its steps reported as the child does them.
public class TaskModel : Singleton<TaskModel> {

    public MainView mMainView;

    // 1 when today has a task.
    public int TodayIsTask;
    // "new" for the newcomer's task, else the daily one.
    public string CurTaskType;
    public string CurTaskID;
    public string CurTaskDesc;
    public int CurTaskState;
    public bool IsClickMainEnter;

    // Pages and books read for the task.
    public List<string> SuccessPageList = new List<string>();
    public List<string> SuccessBookList = new List<string>();

    // Run once after GetTaskResult's reply.
    public Action CallBack;
    // Run after InitTaskInfoData.
    public Action InitTaskCallBack;

    public void GetTask() {
        throw new NotImplementedException("see issue 6");
    }

    public bool IsNewTask() {
        throw new NotImplementedException("see issue 6");
    }

    public void GetTaskResult(int stepId) {
        throw new NotImplementedException("see issue 6");
    }

    public void InitTaskInfoData() {
        throw new NotImplementedException("see issue 6");
    }

    public void OpenTaskStart(JArray info, Action callback) {
        throw new NotImplementedException("see issue 6");
    }
}
