using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Today's task (panel 81, from the home's task entries): its number, its text and whether it is done, as
/// TaskModel holds them; a tap closes it, and when the home opened it (TaskModel.IsClickMainEnter) the home's
/// scanning comes back; the start-up chain's callback (SetCloseCallBack) runs then.
/// </summary>
public class TaskView : MonoBehaviour {

    Text TaskID;
    Text TaskDesc;
    GameObject Done;
    GameObject Undone;
    System.Action CloseCallBack;

    private void Awake()
    {
        TaskID = transform.Find("TaskID").GetComponent<Text>();
        TaskDesc = transform.Find("TaskDesc").GetComponent<Text>();
        Done = transform.Find("Done").gameObject;
        Undone = transform.Find("Undone").gameObject;
        transform.Find("BGBottom").GetComponent<Button>().onClick.AddListener(OnClickBG);
    }

    private void OnEnable()
    {
        TaskModel task = Singleton<TaskModel>.Instance;
        TaskID.text = "NO." + task.CurTaskID;
        TaskDesc.text = task.CurTaskDesc;
        Done.SetActive(task.CurTaskState == 1);
        Undone.SetActive(task.CurTaskState != 1);
    }

    public void SetCloseCallBack(System.Action closeCallBack)
    {
        CloseCallBack = closeCallBack;
    }

    private void OnClickBG()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.TaskUI);
        TaskModel task = Singleton<TaskModel>.Instance;
        if (task.IsClickMainEnter)
        {
            task.IsClickMainEnter = false;
            task.mMainView.OpenCloudAI();
        }
        if (CloseCallBack != null)
        {
            CloseCallBack();
        }
    }
}
