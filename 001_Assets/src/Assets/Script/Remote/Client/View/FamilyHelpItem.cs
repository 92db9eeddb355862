using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using SuperScrollView;

/// <summary>
/// A collapsible help-article row inside a SuperScrollView LoopListView2. SetItemData fills the
/// title and body from FamilyHelpModel.HelpInfoList at the given index. A click toggles the body
/// and resizes the row and its background, then tells the list that this item's size changed.
/// OnDisable shrinks the row back, so a row the list reuses starts out compact.
/// </summary>
public class FamilyHelpItem : MonoBehaviour
{
    int mItemDataIndex = -1;
    public GameObject mContentRootObj;

    private Text Title, ContentDesc;

    private Image BG;
    private RectTransform rect;
    private Button ListBtn;

    private GameObject Mark, MarkState;

    private float BGSizeOffset = 30;
    private float InitItemHeigh;
    private bool IsInit = false;
    private bool IsShowInfo;
    private JObject HelpData;
    private string Id;
    /// <summary>
    /// Init caches children and records the collapsed height from the prefab's RectTransform on
    /// first use. It must run before SetItemData, which writes to Title and ContentDesc.
    /// </summary>
    public void Init()
    {

        if( IsInit == false )
        {
            rect = transform.GetComponent<RectTransform>();
            BG = transform.Find( "Content/BG" ).GetComponent<Image>();
            ListBtn = BG.GetComponent<Button>();
            Title = transform.Find( "Content/Title" ).GetComponent<Text>();
            ContentDesc = transform.Find( "Content/ContentDesc" ).GetComponent<Text>();
            Mark = transform.Find( "Content/Mark" ).gameObject;
            MarkState = transform.Find( "Content/MarkState" ).gameObject;


            ListBtn.onClick.AddListener( OnClickList );

            InitItemHeigh = rect.sizeDelta.y;

            IsInit = true;
        }
    }

    /// <summary>
    /// itemIndex must be a valid index into HelpInfoList; it is also the index later passed to
    /// OnItemSizeChanged.
    /// </summary>
    public void SetItemData( ItemData itemData, int itemIndex )
    {

        mItemDataIndex = itemIndex;
        HelpData = FamilyHelpModel.Instance.HelpInfoList[mItemDataIndex];
        Id = HelpData ["article_id"].Value<string> ();
        Title.text = HelpData["article_title"].Value<string>();
        ContentDesc.text = HelpData["article_content"].Value<string>();
    }


    void OnDisable()
    {
        // OnDisable can fire before anything else has called Init, so it initialises first to have
        // BG, rect and the markers.
        Init();
        InitSizeDeal();
        ContentDesc.gameObject.SetActive( false );
        Mark.SetActive( true );
        MarkState.SetActive( false );
    }


    void OnClickList()
    {
        IsShowInfo = !IsShowInfo;
        if( IsShowInfo )
        {
            Mark.SetActive( false );
            MarkState.SetActive( true );
            UpdateSizeDeal();
            ContentDesc.gameObject.SetActive( true );

        }
        else
        {
            Mark.SetActive( true );
            MarkState.SetActive( false );
            InitSizeDeal();
            ContentDesc.gameObject.SetActive( false );
        }
        // The list caches item sizes, so without this notice the rows below would keep their old
        // positions after expanding.
        LoopListView2 listView = GetComponentInParent<LoopListView2>();
        if( listView != null)
        {
            listView.OnItemSizeChanged( mItemDataIndex );
        }

    }

    void InitSizeDeal()
    {
        if( BG == null )
        {
            Debug.Log( "1111111111111" );
        }

        // The row and its background both return to the height recorded in Init.
        BG.rectTransform.sizeDelta = new Vector2( BG.rectTransform.sizeDelta.x, InitItemHeigh );
        rect.sizeDelta = new Vector2( rect.sizeDelta.x, InitItemHeigh );
    }
    void UpdateSizeDeal()
    {
        BG.rectTransform.sizeDelta = new Vector2( BG.rectTransform.sizeDelta.x, GetRealBGHeight() );
        rect.sizeDelta = new Vector2( rect.sizeDelta.x, GetRealBGHeight() );
    }
    float GetRealBGHeight()
    {
        // Expanded height is the body's preferred height added to the collapsed height; for
        // example, 120 + 80 gives 200.
        return ContentDesc.preferredHeight + InitItemHeigh;
    }
}
