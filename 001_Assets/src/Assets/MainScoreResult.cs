/*
 * Drives the result and unlock screen. doPopUpAni reads the current resource JSON from MainScript
 * on Ucamera, fills the pop-up and loads the category image into two Images, then fades the pop-up
 * parts in one after another. PlayerAttack then waits two seconds, hides the pop-up and runs
 * IconMove. IconMove is a chain of DOTween moves and scales that ends in IconMoveold, which flies
 * the category icon onto btnChack, restores the cached start positions and calls
 * MainScript.startReturn. Start must run first, because it caches those positions and creates the
 * Android plugin class used for every speech call. The other methods are message handlers for the
 * score and dialog text, and button handlers that switch between buttonView and the category list.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// OptIn means only members marked JsonProperty are serialized; here all three are marked.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]public class JsonScore {
    [JsonProperty]public int resource_id { get; set; }
    [JsonProperty]public string content { get; set; }
    [JsonProperty]public int score { get; set; }
}

public class MainScoreResult : MonoBehaviour {
	public GameObject unlockAnim;
    public GameObject unlockBG;
    public GameObject unlockItem;
    public GameObject unlockItemImage;
    public GameObject arrowImage;
    public GameObject lockedItem;
    public GameObject lockedItemImage;
    

    public Text scoreText;
    public Text wordText;
    public Text genduText;
    public Text AnswerText;

    public GameObject buttonView;
    public GameObject ImageGui;
    public GameObject ScrollView;

    public GameObject btnChack;
    public GameObject btnBack;

    public GameObject textBgFram;
    public GameObject duihuaFram1;
    public GameObject duihuaFram2;

    public GameObject popUp;
    public GameObject Whiteboard;
    public GameObject Icon;
    public GameObject aw;
    public GameObject Count;
    public GameObject Type;

    public int CategoryType;

    public GameObject Ucamera;
    public GameObject content;
    public GameObject Quite;
    public GameObject Icon_fenlei;
    /// <summary>
    /// Captured once in Start. IconMove shifts unlockItem and lockedItem with DOLocalMoveX, so
    /// IconMoveold puts all three back to these values and the next run starts from the same
    /// layout.
    /// </summary>
    private Vector3 unlockItemPos;
    private Vector3 arrowImagePos;
    private Vector3 lockedItemPos;

    private VoiceView voiceView;
    private AndroidJavaClass asrClass;

    /// <summary>
    /// Icon_fenlei's world position, cached in Start. IconMoveold returns the icon here after it
    /// has flown onto btnChack.
    /// </summary>
    private Vector3 chackPos;

	void Start () {
      
        buttonView.SetActive(true);
        ImageGui.SetActive(false);
        ScrollView.SetActive(false);
        Icon_fenlei.SetActive(false);

        textBgFram.SetActive(false);
        duihuaFram1.SetActive(false);
        duihuaFram2.SetActive(false);
        
        // setTTS, homeQuite and stopDDS are all called as statics on this class, so Start must
        // have run before IconMove, gotoChack or closeAI.
        asrClass = new AndroidJavaClass("cn.voidar.plugin.edu.XianShengSDK");
 
        //--分类icon--//
        chackPos = new Vector3(Icon_fenlei.transform.position.x, Icon_fenlei.transform.position.y, Icon_fenlei.transform.position.z);
        
        //--解锁动画--//
        initUnlockAnimUI();
        unlockItemPos = new Vector3(unlockItem.transform.position.x, unlockItem.transform.position.y, unlockItem.transform.position.z);
        arrowImagePos = new Vector3(arrowImage.transform.position.x, arrowImage.transform.position.y, arrowImage.transform.position.z);
        lockedItemPos = new Vector3(lockedItem.transform.position.x, lockedItem.transform.position.y, lockedItem.transform.position.z);
	
        //--btn事件--//
        btnChack.GetComponent<Button>().onClick.AddListener(
            delegate () {
                gotoChack();
            }
        );
        btnBack.GetComponent<Button>().onClick.AddListener(
            delegate () {
                gotoBack();
            }
        );
        // btnChack stays hidden until a DownloadImage started by drawIcon finishes and activates
        // it.
        btnChack.SetActive(false);

    }
    
    /// <summary>
    /// Final stage of the unlock sequence. After the 3.5 s flight, btnChack takes Icon_fenlei's
    /// sprite, the icon and the three unlock items return to their cached positions, and
    /// initUnlockAnimUI resets visibility. Control then passes back to MainScript.startReturn.
    /// </summary>
    public void IconMoveold(){
        Icon_fenlei.SetActive(true);
       
        Icon_fenlei.transform.DOMove(new Vector3(btnChack.transform.position.x, btnChack.transform.position.y, btnChack.transform.position.z), 3.5f).OnComplete(() =>
        {
            btnChack.GetComponent<Image>().sprite = Icon_fenlei.GetComponent<Image>().sprite;
            Icon_fenlei.SetActive(false);
            Icon_fenlei.transform.position = chackPos;
            lockedItem.transform.GetChild(0).gameObject.SetActive(false);
            unlockItem.transform.position = unlockItemPos;
            arrowImage.transform.position = arrowImagePos;
            lockedItem.transform.position = lockedItemPos;
            initUnlockAnimUI();
           Ucamera.gameObject.GetComponent<MainScript>().startReturn();
        });

    }

   /// <summary>
   /// Hands MainScript.currentTTs1 to the plugin's setTTS, then runs nested tweens, each starting
   /// in the previous OnComplete. unlockItem slides to local x -140 in 0.5 s, the arrow unfolds in
   /// 0.25 s, and lockedItem unfolds in 0.5 s. lockedItem then takes the category sprite and slides
   /// to x -95.5 in 0.5 s, so 1.75 s pass before IconMoveold starts.
   /// </summary>
   public void IconMove(){
        string tts = Ucamera.GetComponent<MainScript>().currentTTs1;
        asrClass.CallStatic("setTTS", tts);
        unlockAnim.SetActive(true);
        unlockItem.transform.DOLocalMoveX(-140, 0.5f).OnComplete(()=>{
            arrowImage.SetActive(true);
            // Setting x to 0 and keeping y and z at 1 makes DOScaleX unfold the arrow horizontally
            // only.
            arrowImage.transform.localScale = new Vector3(0, 1, 1);
            arrowImage.transform.DOScaleX(1, 0.25f).OnComplete(()=>{
                lockedItem.SetActive(true);
                lockedItem.transform.localScale = new Vector3(0, 1, 1);
                lockedItem.transform.DOScaleX(1, 0.5f).OnComplete(()=>{

                    lockedItem.transform.GetChild(1).gameObject.SetActive(false);
                    unlockItem.SetActive(false);
                    arrowImage.SetActive(false);

                    lockedItemImage.GetComponent<Image>().sprite = Icon_fenlei.GetComponent<Image>().sprite;
                    lockedItem.transform.DOLocalMoveX(-95.5f, 0.5f).OnComplete(()=>{
                       unlockBG.SetActive(true);
                       IconMoveold();
                    });
                });
            });
        });
        
    }



    /// <summary>
    /// Idle state: the animation root and background are hidden and only unlockItem is visible.
    /// Both lockedItem children are re-enabled because IconMove hides child 1 and IconMoveold hides
    /// child 0.
    /// </summary>
    void initUnlockAnimUI(){
        unlockAnim.SetActive(false);
        unlockBG.SetActive(false);
        unlockItem.SetActive(true);
        arrowImage.SetActive(false);
        lockedItem.SetActive(false);
        lockedItem.transform.GetChild(0).gameObject.SetActive(true);
        lockedItem.transform.GetChild(1).gameObject.SetActive(true);
    
    }

    /// <summary>
    /// Hides the target Image, then loads the cached copy in persistentDataPath if it exists, or
    /// else the remote URL. The cache key is only the URL's file name, so two URLs ending in the
    /// same name share one cached file.
    /// </summary>
    public void drawIcon(string imgUrl, GameObject go){
        var locpath = GetLocalImagePath(imgUrl);
            
        var cachedImg = go.GetComponent<Image>();
        cachedImg.enabled=false;

        if (File.Exists(locpath)) {
       
            StartCoroutine(DownloadImage("file:///" + locpath, cachedImg, true));
        } else {
            StartCoroutine(DownloadImage(imgUrl, cachedImg, false));
               
        }

    }
    /// <summary>
    /// Yields until the WWW request ends, then builds a sprite over the whole texture with a pivot
    /// of (0.5, 0.5). Only a remote load with no error writes the cache. The sprite step and the
    /// btnChack activation run whether or not the request reported an error.
    /// </summary>
    IEnumerator DownloadImage(string url, Image image, bool local) {
        WWW www =  new WWW(url);
        yield return www;
        Texture2D tex2d = www.texture;
        
        if (!local && string.IsNullOrEmpty(www.error)) {
            // The texture is always re-encoded as PNG and saved under the URL's file name, which
            // is where drawIcon looks next time.
            string locpath = GetLocalImagePath(url);
            byte[] bytes = tex2d.EncodeToPNG();
            File.WriteAllBytes(locpath, bytes);
        }
        
        
        Sprite m_sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one*0.5f);
        image.sprite = m_sprite;
        image.enabled=true;
        btnChack.SetActive(true);

    }
    
    
    private string GetLocalImagePath(string url) {
        return Path.Combine(Application.persistentDataPath, Path.GetFileName(url));
    }

    
    /// <summary>
    /// The currentResource argument is overwritten at once with MainScript.currentresultResource,
    /// and the JSON must contain info.category_image and info.resource_num. A type of "1" selects
    /// the words label; any other value selects the other label.
    /// </summary>
    public void doPopUpAni(string currentResource,string type){//进入课程弹出动画

        currentResource = Ucamera.GetComponent<MainScript>().currentresultResource;
        JObject json = JsonConvert.DeserializeObject<JObject>(currentResource);
        string ImageIcon = json["info"]["category_image"].Value<string>();
        int resource_num = json["info"]["resource_num"].Value<int>();
        
        if(type=="1"){
            Type.GetComponent<Text>().text = "words"; 
        }else{
            Type.GetComponent<Text>().text = "sencences"; 
        }
        Count.GetComponent<Text>().text = resource_num.ToString();

        //更新图片
        drawIcon(ImageIcon, Icon);
        drawIcon(ImageIcon, unlockItemImage);
        
        popUp.SetActive(true);
        // All five parts start fully transparent. Each DOFade lasts one second and starts when the
        // previous one finishes, so the pop-up takes five seconds to build before PlayerAttack's
        // two-second wait.
        Whiteboard.GetComponent<CanvasGroup>().alpha = 0f;
        Icon.GetComponent<CanvasGroup>().alpha = 0f;
        aw.GetComponent<CanvasGroup>().alpha = 0f;
        Count.GetComponent<CanvasGroup>().alpha = 0f;
        Type.GetComponent<CanvasGroup>().alpha = 0f;


        Whiteboard.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(()=>{
            Icon.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(()=>{
                aw.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(()=>{
                    Count.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(()=>{
                        Type.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(()=>{
                           StartCoroutine(PlayerAttack());
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Returns early unless MainScript.isConnectSuccess is true. Otherwise it calls closeNow and
    /// sends homeQuite to the plugin. It then sets CategoryType to 1 when currentPosition is "2"
    /// and to 0 otherwise, builds the list through PopuLateGrid.Init, and swaps buttonView for the
    /// list views.
    /// </summary>
    public void gotoChack(){
        if (!Ucamera.GetComponent<MainScript>().isConnectSuccess)
        {
            return;  
        }
        Ucamera.GetComponent<MainScript>().closeNow();
        asrClass.CallStatic("homeQuite");

        //获取分类数据
        CategoryType = Ucamera.GetComponent<MainScript>().currentPosition == "2" ? 1 : 0;   // the mode's list (type is the scoring flag)
        content.GetComponent<PopuLateGrid>().Init();

        buttonView.SetActive(false);
        ImageGui.SetActive(true);
        ScrollView.SetActive(true);


    }

    /// <summary>
    /// childCount is read once before the loop. Destroy only takes effect at the end of the frame,
    /// so GetChild(i) still indexes the original children while the loop runs. After clearing, the
    /// method requests the resource at currentCategoryOrder, hides resourceIcon and shows
    /// buttonView again.
    /// </summary>
    public void gotoBack(){
        //close prefab
        int childCount = content.transform.childCount;
        for (int i = 0; i < childCount; i++) {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        if(CategoryType ==0){
            Ucamera.GetComponent<MainScript>().getUnlockedResource(Ucamera.GetComponent<MainScript>().currentCategoryOrder);
        }else{
            Ucamera.GetComponent<MainScript>().getUnlockedResource(Ucamera.GetComponent<MainScript>().currentCategoryOrder);
        }
        Ucamera.GetComponent<MainScript>().resourceIcon.SetActive(false);
        buttonView.SetActive(true);
    
        ImageGui.SetActive(false);
        ScrollView.SetActive(false);

    }

    /// <summary>
    /// Same teardown as gotoBack, but it requests no resource and leaves resourceIcon alone.
    /// </summary>
    public void gotoBack2(){
        //close prefab
        int childCount = content.transform.childCount;
        for (int i = 0; i < childCount; i++) {
            Destroy(content.transform.GetChild(i).gameObject);
        }
        buttonView.SetActive(true);
        ImageGui.SetActive(false);
        ScrollView.SetActive(false);

    }

    /// <summary>
    /// Expects a '|'-separated message and shows its second field; for example "a|85" shows
    /// Score：85. A message with no '|' throws IndexOutOfRangeException.
    /// </summary>
    public void OnSpeechEvent(string str) {
        
        //分数
        scoreText.text = "Score：" + str.Split('|')[1];

       
    }

    /// <summary>
    /// Grows the first bubble from scale 0 to 1 over 0.3 s. OnDisableSearchEvent reverses the scale
    /// and clears wordText only after the shrink finishes.
    /// </summary>
    public void OnSearchEvent(string str) {
        //是否有文字弹框
        duihuaFram1.SetActive(true);

        //显示文字
        wordText.text = str;

        //弹框效果
        duihuaFram1.transform.localScale = new Vector3(0, 0, 0);
        duihuaFram1.transform.DOScale(new Vector3(1,1,1), 0.3f).OnComplete(()=>{
        });



    }

    /// <summary>
    /// Same pop-in for the second bubble. It is paired with OnDisableAnswerEvent, which clears
    /// AnswerText after shrinking; that method's str parameter is not read.
    /// </summary>
    public void OnAnswerEvent(string str) {
        //是否有文字弹框
        AnswerText.text = str;
        duihuaFram2.SetActive(true);

        //弹框效果
        duihuaFram2.transform.localScale = new Vector3(0, 0, 0);
        duihuaFram2.transform.DOScale(new Vector3(1,1,1), 0.3f).OnComplete(()=>{
        });

    }

    public void OnDisableSearchEvent() {
        
        duihuaFram1.transform.DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(()=>{
             wordText.text = string.Empty;
             duihuaFram1.SetActive(false);
        });
    }

     public void OnDisableAnswerEvent(string str) {
        
        duihuaFram2.transform.DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(()=>{
            AnswerText.text = string.Empty;
             duihuaFram2.SetActive(false);
        });
        
    }

    /// <summary>
    /// Shows str in genduText with its textBgFram. It then passes the icon that
    /// MainScript.getIconByName returns for the same string to drawReouceIcon.
    /// </summary>
    public void OnGenduEvent(string str) {


        genduText.text = str;
        textBgFram.SetActive(true);

        //function:进度和icon绑定
        Ucamera.GetComponent<MainScript>().drawReouceIcon(Ucamera.GetComponent<MainScript>().getIconByName(str));
        
    }

    /// <summary>
    /// Started after the last pop-up fade. It keeps the filled pop-up visible for two seconds, then
    /// hides it and starts IconMove.
    /// </summary>
    IEnumerator PlayerAttack() {
		yield return new WaitForSeconds(2);
		popUp.SetActive(false);
        IconMove();
	}

    /// <summary>
    /// Sends stopDDS to the plugin before MethodManager loads the scanner scene.
    /// </summary>
    public void closeAI(){
        asrClass.CallStatic("stopDDS");
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);

    }

  

}
