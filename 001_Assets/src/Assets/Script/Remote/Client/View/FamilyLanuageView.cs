using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
/// <summary>
/// A Chinese/English language picker. Each enable applies the current Localization language again
/// through the matching click handler, so the highlight matches it. A click sets
/// Localization.CurrentLanguage, highlights its button and shows the button's label in the parent
/// settings view.
/// </summary>
public class FamilyLanuageView : MonoBehaviour {
    private FamilySetView familySetView;
    private Button Return, CNBtn,ENBtn;
    private Text CNText,ENText;
    private GameObject CNState, ENState;
    void Awake()
    {
        Return = transform.Find("TitleBG/Return").GetComponent<Button>();

        CNBtn = transform.Find("CN").GetComponent<Button>();
        CNText = CNBtn.transform.Find("Text").GetComponent<Text>();
        ENBtn = transform.Find("EN").GetComponent<Button>();
        ENText = ENBtn.transform.Find("Text").GetComponent<Text>();
        CNState = CNBtn.transform.Find("Select").gameObject;
        ENState = ENBtn.transform.Find("Select").gameObject;

        Return.onClick.AddListener(OnClickReturn);
        CNBtn.onClick.AddListener(OnClickCN);
        ENBtn.onClick.AddListener(OnClickEN);
    }

    public void SetInfo( FamilySetView view )
    {
        this.familySetView = view;
    }

    void OnEnable()
    {
        // Any language other than CHINESE is treated as English, and OnClickEN then sets it to
        // ENGLISH.
        if( Localization.Instance.CurrentLanguage == Localization.CHINESE )
        {
            OnClickCN();
        }
        else
        {
            OnClickEN();
        }
    }
    void OnClickReturn()
    {        
        PanelManager.Instance.ClosePanel(UIPanelType.FamilyLanugageView);

    }

    void OnClickCN()
    {
        Localization.Instance.CurrentLanguage = Localization.CHINESE;
        CNState.SetActive( true );
        ENState.SetActive( false );
        // On the first enable SetInfo may not have run yet, so the parent label is updated only
        // once a view is stored.
        if(familySetView != null)
        {
            familySetView.UpdateLanguage(CNText.text);
        }
    }
    void OnClickEN()
    {
        Localization.Instance.CurrentLanguage = Localization.ENGLISH;
        CNState.SetActive( false );
        ENState.SetActive( true );
        if(familySetView != null)
        {
            familySetView.UpdateLanguage(ENText.text);
        }
    }
}
