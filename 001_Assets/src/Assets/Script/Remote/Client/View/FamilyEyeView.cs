/*
 * Shows the eye-model list fetched from the server, using the child rows already under "List" as a
 * fixed pool. SetInfo stores the parent settings view and requests the list. The callback hides
 * every row, fills the first N from the reply, then highlights the rows whose CurTime matches the
 * saved EyeModelTime. After the server confirms a selection, an item calls UpdateState to move the
 * highlight to itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
public class FamilyEyeView : MonoBehaviour {

    private FamilySetView familySetView;
    private Button Return;
    private GameObject ListObj;


    void Awake()
    {
        Return = transform.Find("TitleBG/Return").GetComponent<Button>();

        ListObj = transform.Find("List").gameObject;

        Return.onClick.AddListener(OnClickReturn);

    }

    /// <summary>
    /// Every row is cleared, then any row whose CurTime equals the saved EyeModelTime is
    /// highlighted. If two entries share a time, both light up.
    /// </summary>
    void InitState()
    {
        int childCount = ListObj.transform.childCount;
        for( int i=0;i<childCount;i++ )
        {
            Transform Item = ListObj.transform.GetChild( i );
            FamilyEyeItem EyeItem = Item.GetComponent<FamilyEyeItem>();
            EyeItem.UpdateState( false );
            if( EyeItem.CurTime == GlobalVars.UserDatas.EyeModelTime )
            {
                EyeItem.UpdateState( true );
            }

        }

    }

    public void SetInfo(FamilySetView view)
    {
        familySetView = view;
        NetManager.Instance.GeEyeListToServer(ListInfoCallBack);

    }

    void ListInfoCallBack( string str )
    {
        DebugLogManager.DebugInfo("护眼模式-列表数据="+str);

        JObject jsonObject = MethodManager.Instance.ToJObject(str);
        if( jsonObject != null )
        {
            InitListObj( jsonObject ["info"].Value<JArray> () );
        }
        // This runs even when the reply fails to parse, so the highlight then reflects rows filled
        // by an earlier load.
        InitState();
    }
    void InitListObj( JArray Info )
    {
        for( int i = 0;i< ListObj.transform.childCount;i++ )
        {
            ListObj.transform.GetChild(i).gameObject.SetActive (false);
        }

        // The "List" object needs at least Info.Count children; with 5 entries, children 0 to 4
        // are shown and filled and the rest stay hidden.
        for( int i = 0;i<Info.Count;i++ )
        {
            Transform Item = ListObj.transform.GetChild( i );
            Item.gameObject.SetActive( true );
            FamilyEyeItem EyeItem = Item.GetComponent<FamilyEyeItem>();
            if( EyeItem == null )
            {
                // Rows in the prefab without the script get one added here, so every shown row has
                // a FamilyEyeItem.
                EyeItem = Item.gameObject.AddComponent<FamilyEyeItem>();
            }

            EyeItem.SetInfo( Info[i].Value<JObject>(),this,familySetView );
        }
    }
    /// <summary>
    /// Highlights only the row whose GameObject is obj by reference; rows not matching stay
    /// cleared.
    /// </summary>
    public void UpdateState( GameObject obj )
    {
        int childCount = ListObj.transform.childCount;
        for( int i=0;i<childCount;i++ )
        {
            Transform Item = ListObj.transform.GetChild( i );
            FamilyEyeItem EyeItem = Item.GetComponent<FamilyEyeItem>();
            EyeItem.UpdateState( false );
            if( Item.gameObject == obj )
            {
                EyeItem.UpdateState( true );
            }

        }
    }
    void OnClickReturn()
    {
        PanelManager.Instance.ClosePanel(UIPanelType.FamilyEyeView);
    }
}
