/*
 * One row in the eye-model list. SetInfo fills the row from a JSON entry. A click sends the row's
 * id to the server, and a parsed reply makes the owning FamilyEyeView highlight only this row. It
 * also shows the row's name in the settings view, saves its time and restarts HealythTimeModel's
 * timer.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
public class FamilyEyeItem : MonoBehaviour {

    private FamilySetView familySetView;
    private FamilyEyeView View;
    private Text Desc;
    private GameObject State;
    private Button ListBrn;
    private bool IsInit = false;

    private string Id;
    /// <summary>
    /// FamilyEyeView compares this against GlobalVars.UserDatas.EyeModelTime to pick the
    /// highlighted row.
    /// </summary>
    public int CurTime;
	/// <summary>
	/// The IsInit guard caches children and adds the click listener once, so repeated SetInfo calls
	/// on a reused row don't stack listeners.
	/// </summary>
	void Init () {
	
        if(IsInit == false)
        {
            Desc = transform.Find("Text").GetComponent<Text>();
            State = transform.Find("Select").gameObject;
            ListBrn = transform.GetComponent<Button>();
            ListBrn.onClick.AddListener(OnClickListBtn);

            IsInit = true;
        }

	}

    public void SetInfo( JObject jObj,FamilyEyeView view,FamilySetView SetView)
    {
        Init();
        View = view;
        familySetView = SetView;
        // The entry must have eye_model_id, eye_model_name and eye_model_time.
        Id = jObj["eye_model_id"].Value<string>();
        Desc.text = jObj["eye_model_name"].Value<string>();
        CurTime = jObj["eye_model_time"].Value<int>();
    }

    public void UpdateState(bool state)
    {
        State.SetActive( state );
    }

    void OnClickListBtn()
    {
        NetManager.Instance.GeEyeSetToServer( Id , SetCallBack );
    }
    void SetCallBack( string str )
    {
        JObject jsonObject = MethodManager.Instance.ToJObject(str);
        if( jsonObject != null )
        {
            View.UpdateState( this.gameObject );
            familySetView.UpdateEyeTime( Desc.text );
            GlobalVars.UserDatas.EyeModelTime = CurTime;
            // Restarts the timing from the current real time, so the newly saved EyeModelTime
            // counts from this moment.
            HealythTimeModel.Instance.StartTime = Time.realtimeSinceStartup;
        }
    }
}
