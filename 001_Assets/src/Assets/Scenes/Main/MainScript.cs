/*
 * Runs the main scene. At Start it checks for four resource files in persistentDataPath, downloads
 * and unpacks an archive if any is missing, and then asks an Android class held in asrClass to
 * Init. After that, button handlers and public methods post to server endpoints under
 * GlobalVars.BASE_URL and parse the returned card JSON with Newtonsoft. They store the card in
 * shared fields (currentResource, reouceList, currentCategoryOrder, currentPosition and the joined
 * Gendu, KantuShuohua and DuihuauJson strings) and pass those strings to the native side with
 * CallStatic. Scores arrive one by one in score1; setScoreCall turns them into JSON with
 * getScoreJson, submits it through NetManager, then loads the next card by cycling through
 * orderIndexArray, which getOrderIndex fills per position. currentType, type and the
 * isCangendu/isCanduihua flags decide which mode a button press may enter and which native start
 * call is used.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;
using UnityEngine.UI;

using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Object = UnityEngine.Object;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

using System.Net;
using System.Net.Security;
using System.ComponentModel;

public class MainScript : MonoBehaviour
{

    /// <summary>
    /// Handle on the Android plugin class, created in Start. Every native call in this script goes
    /// through CallStatic on it, so none of them may run before Start.
    /// </summary>
    AndroidJavaClass asrClass;

    /// <summary>
    /// Dialogue items of the current card, joined as question:answer pairs separated by commas, for
    /// example "Hi:Hello,Bye:See you". Sent by getDuihuaArr and getFenleiArr.
    /// </summary>
    public string DuihuauJson=string.Empty;
    /// <summary>
    /// word_name values of a card loaded at a position other than "2", joined with commas (for
    /// example "cat,dog"). Sent by getGenduArr.
    /// </summary>
    public string Gendu = string.Empty;
    /// <summary>
    /// The same comma-joined word_name list, filled for position "2" word cards and sent by
    /// getKantuShuohua.
    /// </summary>
    public string KantuShuohua = string.Empty;
    /// <summary>
    /// Position string of the card in use. It is set only by getResourseForIndex, and it is sent as
    /// the position field by getNextResource, getUnlockedResource and the score JSON.
    /// </summary>
    public string currentPosition = string.Empty;


    public Button QuitBtn;
    public Button GenduBtn;   //跟读
    public Button DuihuaBtn;  //对话
    public Button XianliaoBtn;


    public Text GenduText;
    public Text XianliaoText;
    public Text DuihuaText;


    /// <summary>
    /// Scores added by getScore in arrival order. getScoreJson pairs entry i with resource i of the
    /// card, so the list must hold at least resource_num entries when scoring runs.
    /// </summary>
    public List<int> score1 = new List<int>();
    /// <summary>
    /// Raw JSON of the last card loaded. getScoreJson reparses it, and getNextResource hands it to
    /// doPopUpAni.
    /// </summary>
    public string currentResource = string.Empty;
    public string currentresultResource = string.Empty;
    /// <summary>
    /// Summary sentence built by getScoreJson and sent to the native side through
    /// getCurrentResultTTS.
    /// </summary>
    public string currentTTs = string.Empty;
    /// <summary>
    /// Intro sentence built by getNextResource. It is sent only when getCurrentStr1 is called.
    /// </summary>
    public string currentTTs1 = string.Empty;
    public Text wordText1;
    public Text wordText;
    public Text AnswerText;


    public int type;//0是评分模式，1是非评分模式


    public Animation _animation;

    bool isfirstquite;

    public GameObject Canvas;

    public Text genduText;

    /// <summary>
    /// Set by startRecord and null until then. closeScore and closeNow check for null, while
    /// showScore and stopRecord rely on it being set.
    /// </summary>
    VoiceView voiceView;

    public int currentCategoryIndex;   //当前知识卡ID

    /// <summary>
    /// cat_order of the current card; setScoreCall uses it to find the order that follows.
    /// </summary>
    public int currentCategoryOrder;

    /// <summary>
    /// Highest category_id reached through getNextResource; getResourseForIndex resets it to the
    /// card it loads.
    /// </summary>
    public int currenrId;

    /// <summary>
    /// category_id of the last card loaded by any of the three card fetches.
    /// </summary>
    public int currentReadId;

    /// <summary>
    /// cat_type of the current card as a string. Value "1" reads word_name fields and "2" reads
    /// dialogue fields in getScoreJson; startReturn branches on the same values.
    /// </summary>
    public string currentCategoryType;

    /// <summary>
    /// resources array of the current card; getIconByName searches it by word_name.
    /// </summary>
    public JArray reouceList;

    /// <summary>
    /// cat_order values for the current position, in server order; getIndexByOrder walks this list
    /// to pick the next card.
    /// </summary>
    public List<int> orderIndexArray;


    public int currentType=0;  //0闲聊，1跟读，2对话

    /// <summary>
    /// Set true by setConnect; GenduVoid and DuihuaVoid clear it before requesting a new mode.
    /// </summary>
    public bool isConnectSuccess;


    public Text downing;
    /// <summary>
    /// Fraction of the archive received so far, taken from the latest progress event.
    /// </summary>
    private float downloadProgress;
    private int downloadProgressInt;
    public Text extractZipProgress;
    private float unzipProgress;

    public GameObject downImageBG;
    public GameObject downingImage;

    private long zipFileSize;  //压缩包大小

    private int unzipProgressIndex;   //解压文件

    public GameObject resourceIcon; //识图卡

    public GameObject textBgFram;   //普通识图卡

    public int currentOrderIndex;

    public GameObject duihuaFram1;

    public GameObject duihuaFram2;

    /// <summary>
    /// Clears every text and frame, starts the idle clip, sets the certificate rule, creates the
    /// native class handle and then starts the archive check. asrClass must exist before downLodZip
    /// runs, because the cached branch of downLodZip calls Init at once.
    /// </summary>
    void Start()
    {

        voiceView = null;
        DuihuauJson = string.Empty;
        Gendu = string.Empty;
        downing.gameObject.SetActive(false);
        wordText1.text = string.Empty;
        wordText.text = string.Empty;
        AnswerText.text = string.Empty;
        duihuaFram2.SetActive(false);
        duihuaFram1.SetActive(false);
        genduText.text = string.Empty;
        textBgFram.SetActive(false);
        resourceIcon.SetActive(false);
        _animation.Play("idle");
        Debug.Log("Application.streamingAssetsPath == " + Application.persistentDataPath);
        // Accepts a server certificate only when the platform reports no SSL policy errors, so any
        // name, chain or availability error fails the WebClient download.
        ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => errors == SslPolicyErrors.None;
        Debug.Log("99999999999999999999");


        asrClass = new AndroidJavaClass("cn.voidar.plugin.edu.XianShengSDK");
		downLodZip();
    }

    /// <summary>
    /// With true, hides the mode buttons, their labels and the text frame, and empties the progress
    /// bar ahead of a download. With false, hides the download widgets, shows the buttons and
    /// labels, and enlarges XianliaoBtn to mark mode 0 as active.
    /// </summary>
    void isHideUi(bool ishade)
    {



        if (ishade)
        {
            QuitBtn.gameObject.SetActive(false);
            DuihuaBtn.gameObject.SetActive(false);
            GenduBtn.gameObject.SetActive(false);
            XianliaoBtn.gameObject.SetActive(false);
			GenduText.gameObject.SetActive(false);
			textBgFram.SetActive(false);
			XianliaoText.gameObject.SetActive(false);
			DuihuaText.gameObject.SetActive(false);
			downingImage.GetComponent<Image>().fillAmount = 0f;
        }
        else
        {
            
            extractZipProgress.gameObject.SetActive(false);
            downImageBG.SetActive(false);
            downingImage.SetActive(false);
            QuitBtn.gameObject.SetActive(true);
            DuihuaBtn.gameObject.SetActive(true);
            GenduBtn.gameObject.SetActive(true);
            XianliaoBtn.gameObject.SetActive(true);
            GenduText.gameObject.SetActive(true);
			textBgFram.SetActive(false);
			XianliaoText.gameObject.SetActive(true);
			DuihuaText.gameObject.SetActive(true);

			XianliaoBtn.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);

        }
    }

	/// <summary>
	/// The four files checked below mark an earlier unpack. If all of them exist, the download is
	/// skipped and Init is called directly. Otherwise the archive is fetched asynchronously and
	/// client_DownloadFileCompleted continues the work.
	/// </summary>
	private void downLodZip(){

		string zipUrl = "https://downloads.example/resources/ai/app/ddsResources.zip";
		// Removes any archive left in persistentDataPath before the check, so the asynchronous
		// download always writes to a fresh file.
		FileManager.DeleteFile(Path.Combine(Application.persistentDataPath, "ddsResources.zip"));
		if (!File.Exists(Path.Combine(Application.persistentDataPath, "duicore.zip")) || !File.Exists(Path.Combine(Application.persistentDataPath, "duicore.zip.md5sum")) || !File.Exists(Path.Combine(Application.persistentDataPath, "product.zip")) || !File.Exists(Path.Combine(Application.persistentDataPath, "product.zip.md5sum")))
		{
			downing.gameObject.SetActive(true);
			isHideUi(true);
			using (WebClient webClient = new WebClient())
			{
				// Both handlers are attached before DownloadFileAsync starts, so progress and
				// completion events from the start of the transfer reach them.
				webClient.DownloadProgressChanged += client_DownloadProgressChanged;
				webClient.DownloadFileCompleted += client_DownloadFileCompleted;
				webClient.DownloadFileAsync(new Uri(zipUrl), Path.Combine(Application.persistentDataPath, "ddsResources.zip"));
			}
		}
		else
		{
            
            // In the cached branch the buttons stay hidden and only the status text shows;
            // hideDowning brings the buttons back.
            isHideUi(true);
            extractZipProgress.gameObject.SetActive(false);
            downImageBG.SetActive(false);
            downingImage.SetActive(false);
            downing.gameObject.SetActive(true);
            downing.text = "正在初始化。。。";
            Debug.Log("文件已经下载完成");
			// Init is called right away here, without the one-second delay used after an
			// extraction.
			asrClass.CallStatic("Init");
		}
	}

	//展示下载进度
    void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // Example: 2,500,000 of 10,000,000 bytes gives 0.25, so the bar fill is 0.25 and the label
        // reads 25%.
        downloadProgress = (float)e.BytesReceived / e.TotalBytesToReceive;

        Debug.Log("downloadProgress == " + downloadProgress * 100);

        // Truncates toward zero, so 0.999 shows as 99% until the last bytes arrive.
        downloadProgressInt = (int)(downloadProgress * 100);

        

        downingImage.GetComponent<Image>().fillAmount = downloadProgress;//下载进度条


        extractZipProgress.text = downloadProgressInt + "%";

        zipFileSize = e.TotalBytesToReceive;

    }

    //下载完成函数，在这里启动解压等等
    void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // On error or cancel nothing is extracted and only QuitBtn is shown. The marker files are
        // still missing, so the next Start of this scene tries the download again.
        if (e.Error != null || e.Cancelled)
        {
            Debug.Log("下载失败..." + e.Error);
            downing.text = "下载失败，请检查网络后重新进入";
            QuitBtn.gameObject.SetActive(true);
            return;
        }

        Debug.Log("下载完成..." + Application.persistentDataPath);
        extractZipProgress.text = string.Empty;
        downing.text = "正在解压，请稍后。。。"; 
        downImageBG.SetActive(false);
        downingImage.SetActive(false);
        // Unpacks into persistentDataPath. The callback may run more than once, and its calls are
        // counted in unzipProgressIndex.
        FileManager.ExtractZip(Path.Combine(Application.persistentDataPath, "ddsResources.zip"), Application.persistentDataPath, false, (long fileSize) =>
        {
            Debug.Log("解压完成");
            unzipProgressIndex++;

            // Only the fourth callback finishes setup: it deletes the archive and starts initSDK.
            // The counter is never reset, so this happens once per scene instance.
            if (unzipProgressIndex == 4)
            {
				FileManager.DeleteFile(Path.Combine(Application.persistentDataPath, "ddsResources.zip"));
                Debug.Log("最终解压完成");

                downing.text = "正在初始化。。。";
                StartCoroutine(initSDK());
            }

        });

    }

    /// <summary>
    /// Hides the status text and restores the mode buttons through isHideUi(false), undoing the
    /// isHideUi(true) calls made in downLodZip.
    /// </summary>
    public void hideDowning(){
		downing.gameObject.SetActive(false);
		isHideUi(false);

	}

	/// <summary>
	/// Waits one second after extraction, then calls Init through initYYSDK.
	/// </summary>
	IEnumerator initSDK()
	{
		yield return new WaitForSeconds(1.0f);
		initYYSDK();
	}


    public void initYYSDK()
    {

        asrClass.CallStatic("Init");
    }
    /// <summary>
    /// Marks the connection as made; GenduVoid and DuihuaVoid reset the flag to false when they
    /// request new content.
    /// </summary>
    public void setConnect()
    {

        isConnectSuccess = true;


    }

    /// <summary>
    /// Ends any score view still showing, opens the VoiceUI panel through PanelManager, then caches
    /// its VoiceView and starts recording. Later calls on voiceView depend on this method having
    /// run first.
    /// </summary>
    public void startRecord()
    {
        closeScore();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.VoiceUI, false, false, false);
        voiceView = ResManager.GetInstance().GetCompentForID<VoiceView>((int)ModuleID.VoiceUI);
        voiceView.StartRecord();

    }

    /// <summary>
    /// Convert.ToSingle parses the text with the current culture, so decimal text such as "85.5" is
    /// accepted. scoreCallBack closes the view when VoiceView reports back.
    /// </summary>
    public void showScore(string score)
    {
        voiceView.ShowScore(Convert.ToSingle(score), scoreCallBack);
    }

    public void stopRecord()
    {
        voiceView.StopRecord();
    }

    /// <summary>
    /// Does nothing while voiceView is null, that is, before the first startRecord.
    /// </summary>
    public void closeScore()
    {
        if (voiceView == null)
        {
            return;
        }
        voiceView.End();
    }

    /// <summary>
    /// Like closeScore but calls EndNow. GenduVoid, DuihuaVoid, XianLiaoVoid and
    /// getResourseForIndex use this version.
    /// </summary>
    public void closeNow()
    {
        if (voiceView == null)
        {
            return;
        }
        voiceView.EndNow();
    }

    /// <summary>
    /// The reported score is ignored; the callback only ends the score view.
    /// </summary>
    private void scoreCallBack(int score)
    {
        closeScore();
    }

    /// <summary>
    /// int.Parse throws FormatException on non-integer text such as "85.5", unlike showScore, which
    /// accepts decimals.
    /// </summary>
    public void getScore(string score)
    {
        score1.Add(int.Parse(score));
    }

    /// <summary>
    /// Empties score1. Indices line up with the card's resources only if the list is emptied before
    /// the new card's scores arrive.
    /// </summary>
    public void clearScore()
    {
        score1.Clear();
    }

    /// <summary>
    /// Builds the submission from currentResource and score1. It makes one JsonScore per resource,
    /// holding its resource_id, the score at the same index and a content field, and wraps them in
    /// a ScoreResult with position, category_id and type. Before returning, it also builds the
    /// spoken summary and sends it to the native side. Example: resource_num 3 and score1 [80, 90,
    /// 70] give three entries that pair the first three resource_ids with 80, 90 and 70.
    /// </summary>
    public string getScoreJson()
    {
        JObject parsedObject = (JObject)JsonConvert.DeserializeObject(currentResource);
        int resourceCount = parsedObject["info"]["resource_num"].Value<int>();
        JArray resourceList = parsedObject["info"]["resources"].Value<JArray>();
        List<JsonScore> jsonArr = new List<JsonScore>();
        // Loops to resource_num, not to the array length. A resource_num larger than the resources
        // array or than score1 throws ArgumentOutOfRangeException.
        for (int i = 0; i < resourceCount; i++)
        {

            JsonScore itemScore = new JsonScore();

            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(resourceList[i].ToString());

            itemScore.resource_id = resouceItem["resource_id"].Value<int>();


            itemScore.score = score1[i];
			// Default content, kept only when currentCategoryType is neither "1" nor "2".
			itemScore.content="uuu";

            if (currentCategoryType == "1")
            {
                itemScore.content = resouceItem["word_name"].Value<string>();
            }
            else if (currentCategoryType == "2")
            {
                itemScore.content = resouceItem["dialogue_answer"].Value<string>();
            }


            jsonArr.Add(itemScore);
        }

        ScoreResult parsedScore = new ScoreResult();

        parsedScore.position = currentPosition;
        parsedScore.category_id = parsedObject["info"]["category_id"].Value<int>();
        // type stays "word" unless the category type is "1" or "2", in which case it carries that
        // value.
        parsedScore.type = "word";

        if (currentCategoryType == "2")
        {
            parsedScore.type = "2";
        }
        else if (currentCategoryType == "1")
        {
            parsedScore.type = "1";
        }
        parsedScore.info = jsonArr;

        string jsonStr = JsonConvert.SerializeObject(parsedScore);

        // The summary counts resource_num items. It uses the word wording by default and is
        // replaced with the dialogue wording for type "2".
        currentTTs = "在" + parsedObject["info"]["category_name"].Value<string>() + "分类中你学会了" + resourceCount + "个单词！";

        if (currentCategoryType == "2")
        {
            currentTTs = "在" + parsedObject["info"]["category_name"].Value<string>() + "分类中你学会了" + resourceCount + "组对话哦！";
        }

        // Keeps a copy of the card that was just scored, because currentResource is overwritten
        // when the next card loads.
        currentresultResource = currentResource;
        asrClass.CallStatic("getCurrentResultTTS", currentTTs);
        Debug.Log("打分的json数据" + jsonStr);

        return jsonStr;
    }

    //加载下载图片
    public void drawReouceIcon(string url)
    {

        string filePath = GetLocalImagePath(url);

        var image = resourceIcon.GetComponent<UnityEngine.UI.Image>();

        // The image stays hidden until the coroutine assigns the new sprite, so the previous
        // picture does not show in between.
        image.enabled = false;
        if (File.Exists(filePath))
        {
            StartCoroutine(DownloadImage("file:///" + filePath, image, true));
        }
        else
        {
            StartCoroutine(DownloadImage(url, image, false));
        }
    }

    IEnumerator DownloadImage(string url, Image image, bool local)
    {
        WWW www = new WWW(url);
        yield return www;

        Texture2D tex2d = www.texture;

        // Only a successful remote fetch is written back; local loads are not rewritten. The
        // texture is re-encoded as PNG whatever the source format was.
        if (!local && string.IsNullOrEmpty(www.error))
        {
            string filePath = GetLocalImagePath(url);

            byte[] bytes = tex2d.EncodeToPNG();

            File.WriteAllBytes(filePath, bytes);
        }

        // Uses the full texture as the sprite rectangle, with the pivot at the centre.
        image.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));

        image.enabled = true;

		resourceIcon.SetActive(true);
    }

    /// <summary>
    /// Path.GetFileName keeps the last path segment, so ".../img/cat.png" maps to
    /// persistentDataPath/cat.png.
    /// </summary>
    string GetLocalImagePath(string url)
    {
        return Path.Combine(Application.persistentDataPath, Path.GetFileName(url));
    }

    //开始评分
    public void startEvaluat()
    {
        asrClass.CallStatic("startEvaluat");
    }

    /// <summary>
    /// Forwards to the native PlayPCM call; no state in this script changes.
    /// </summary>
    public void Stopdiago()
    {
        asrClass.CallStatic("PlayPCM");
    }

    public void playAni(string name)
    {
        _animation.CrossFade(name, 0.5f);
    }
    public void playIdle()
    {
        _animation.CrossFade("idle", 0.5f);
    }

    /// <summary>
    /// Blends into the clip over 0.5 s and, after the clip's length, blends back to idle. For
    /// example, a 2 s clip returns to idle 2 s after the call. Unlike playAni, it does not stay on
    /// the clip.
    /// </summary>
    public void playAnimation(string name)
    {
        _animation.CrossFade(name, 0.5f);
        StartCoroutine(WaitForAnimationPlayOver(name));
    }

    IEnumerator WaitForAnimationPlayOver(string animationName)
    {
        // animationName must be a clip on _animation, or the indexer yields no state to read a
        // length from.
        yield return new WaitForSeconds(_animation[animationName].length);
        _animation.CrossFade("idle", 0.5f);
    }


    /// <summary>
    /// Requests mode 1 content. It ends any score view first, does nothing if mode 1 is already
    /// active, and otherwise asks for position "1" only while isCangendu is true. It closes the
    /// other gate, isCanduihua, so the dialogue request is ignored until setDuihuaGEndu("duihua")
    /// reopens it.
    /// </summary>
    public void GenduVoid()
    {
        closeNow();
        Debug.Log("isCangendu ==== " + isCangendu);

        if (currentType == 1) return;

        if (isCangendu)
        {
            isCanduihua = false;
            isConnectSuccess = false;
            getResourseForIndex("1");
        }
        
    }

    /// <summary>
    /// Restarts the native session that fits the current card. Type "1" cards at position "2" use
    /// startKantu, other type "1" cards use stopDiago, and type "2" cards use startDuihua; any
    /// other type makes no call.
    /// </summary>
    public void startReturn()
    {
        if (currentCategoryType == "1")//跟读
        {

            if (currentPosition == "2")
            {
                asrClass.CallStatic("startKantu");
            }
            else
            {
                asrClass.CallStatic("stopDiago");
            }
        }
        else if (currentCategoryType == "2")//对话
        {
            asrClass.CallStatic("startDuihua"); //开始对话
        }

    }

    //下一步向服务器提交答案，拿到下一张卡片信息
    public void setScoreCall()
    {

        SingletonMonoBehaviour<NetManager>.Instance.setScore(getScoreJson(), (str =>
        {

            SetScoreCodeCallBack(str);
        }));
    }

    /// <summary>
    /// If ToJObject returns null, the current card stays in place. Otherwise the order after
    /// currentCategoryOrder is fetched.
    /// </summary>
    void SetScoreCodeCallBack(string str)
    {
        Debug.Log("str ====== " + str);
        JObject result = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (result != null)
        {

            getNextResource( getIndexByOrder(currentCategoryOrder));
        }
    }
    //获取资源

    public void getUnlockedResource(int id)
    {
        WWWManager wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;

        string url = GlobalVars.BASE_URL + "api/V3/ai/getNextResource2";

        NameValueCollection nameValues = new NameValueCollection();

        nameValues.Add("position", currentPosition);
        nameValues.Add("cat_order", id + "");

        wwwManager.Post(url, nameValues, (response) =>
        {
            var jsonStr = response.getData<string>();
            Debug.Log("jsonStr == " + jsonStr);

            JObject resultCode = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (resultCode != null)
            {

                currentResource = jsonStr;

                JObject parsedObject = (JObject)JsonConvert.DeserializeObject(jsonStr);

                string category_image = parsedObject["info"]["category_image"].Value<string>();

                currentReadId = parsedObject["info"]["category_id"].Value<int>();
                Debug.Log("currentReadId ==== " + currentReadId);

                wordText.text = string.Empty;
                AnswerText.text = string.Empty;
                duihuaFram2.SetActive(false);
                duihuaFram1.SetActive(false);

                // cat_type is read as a string here. "1" selects word lists, and any other value
                // takes the dialogue branch.
                currentCategoryType = parsedObject["info"]["cat_type"].Value<string>();

                if (currentCategoryType == "1")
                {
                    if (currentPosition == "2")
                    {


                        // Same parsing as getNextResource, but this path also calls fadeIcon and
                        // gotoBack2 and starts the native session right away.
                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;
                        currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                        currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>(); ;

                        Debug.Log("listStr == " + arr.Count);

                        KantuShuohua = string.Empty;

                        // Joins word_name values with commas and no trailing comma: three words a,
                        // b, c give "a,b,c". An empty array leaves the string empty.
                        for (int i = 0; i < arr.Count; i++)
                        {

                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                KantuShuohua = KantuShuohua + resouceItem["word_name"].Value<string>();
                            }
                            else
                            {
                                KantuShuohua = KantuShuohua + resouceItem["word_name"].Value<string>() + ",";
                            }

                        }

                        getKantuShuohua();

                        fadeIcon();

                        // btnChack receives the category image here; getNextResource uses
                        // Icon_fenlei instead.
                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().btnChack);
                        Canvas.GetComponent<MainScoreResult>().gotoBack2();

                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);

                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
						genduText.text = string.Empty;
						textBgFram.SetActive(false);
						resourceIcon.SetActive(false);

						asrClass.CallStatic("startKantu");
                    }
                    else
                    {

                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;
                        currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                        currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>(); ;

                        Debug.Log("listStr == " + arr.Count);

                        Gendu = string.Empty;

                        for (int i = 0; i < arr.Count; i++)
                        {

                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                Gendu = Gendu + resouceItem["word_name"].Value<string>();
                            }
                            else
                            {
                                Gendu = Gendu + resouceItem["word_name"].Value<string>() + ",";
                            }

                        }

                        getGenduArr();

                        fadeIcon();

                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().btnChack);
                        Canvas.GetComponent<MainScoreResult>().gotoBack2();

                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);

                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        genduText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
						textBgFram.SetActive(false);
						resourceIcon.SetActive(false);

                        // Positions other than "2" start with stopDiago, the same choice
                        // startReturn makes for type "1" cards.
                        asrClass.CallStatic("stopDiago");
                    }
                }
                else
                {
                    JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                    reouceList = arr;
                    currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                    currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>(); ;

                    DuihuauJson = string.Empty;

                    for (int i = 0; i < arr.Count; i++)
                    {

                        JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                        if (i == arr.Count - 1)
                        {
                            DuihuauJson = DuihuauJson + resouceItem["dialogue_question"].Value<string>() + ":" + resouceItem["dialogue_answer"].Value<string>();
                        }
                        else
                        {
                            DuihuauJson = DuihuauJson + resouceItem["dialogue_question"].Value<string>() + ":" + resouceItem["dialogue_answer"].Value<string>() + ",";
                        }

                        getDuihuaArr();
                    }
                    Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().btnChack);
                    Canvas.GetComponent<MainScoreResult>().gotoBack2();

                    QuitBtn.gameObject.SetActive(true);
                    DuihuaBtn.gameObject.SetActive(true);
                    GenduBtn.gameObject.SetActive(true);
                    GenduText.gameObject.SetActive(true);
					XianliaoText.gameObject.SetActive(true);
					DuihuaText.gameObject.SetActive(true);

                    wordText1.text = string.Empty;
                    wordText.text = string.Empty;
                    genduText.text = string.Empty;
                    AnswerText.text = string.Empty;
                    duihuaFram2.SetActive(false);
                    duihuaFram1.SetActive(false);
					textBgFram.SetActive(false);
					resourceIcon.SetActive(false);
                    // Dialogue cards start with startDuihua whatever the position.
                    asrClass.CallStatic("startDuihua");
                }
            }
        }, true);
    }

    /// <summary>
    /// Replaces orderIndexArray with the cat_order of each category returned for a position, in
    /// server order, which getIndexByOrder relies on. A reply that ToJObject rejects leaves the old
    /// list untouched.
    /// </summary>
    public void getOrderIndex(string type)
    {
        WWWManager wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;

        string url = GlobalVars.BASE_URL + "api/V3/ai/getCategoryList2";

        NameValueCollection nameValues = new NameValueCollection();

        nameValues.Add("position", type);

        wwwManager.Post(url, nameValues, (response) =>
        {
            var jsonStr = response.getData<string>();
            Debug.Log("jsonStr == " + jsonStr);

            JObject resultCode = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (resultCode != null)
            {

                JObject parsedObject = (JObject)JsonConvert.DeserializeObject(jsonStr);

                // Here info is the category array itself, not an object holding resources.
                JArray arr = parsedObject["info"].Value<JArray>();
                orderIndexArray.Clear();   // this mode's order only

                for (int i = 0; i < arr.Count; i++)
                {

                    JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                    orderIndexArray.Add(resouceItem["cat_order"].Value<int>());
                }
            }
        }, true);
    }

    /// <summary>
    /// Returns the order after the given one and wraps to the first. With [3, 5, 8], 5 gives 8, 8
    /// gives 3, and 4 (absent) gives 3. The list needs at least one entry, because index 0 is read
    /// on both the wrap and the fallback paths.
    /// </summary>
    public int getIndexByOrder(int order)
    {

        for (int i = 0; i < orderIndexArray.Count; i++)
        {
            if (orderIndexArray[i] == order)
            {
                if (i == orderIndexArray.Count - 1)
                {
                    return orderIndexArray[0];
                }
                else
                {
                    return orderIndexArray[i + 1];
                }
            }
        }

        return orderIndexArray[0];
    }

    /// <summary>
    /// Fetches the card with the given cat_order for currentPosition, stores it as the current card
    /// and refreshes the shared strings and UI. It then leaves the start to
    /// MainScoreResult.doPopUpAni, passing the raw JSON and the type. It also sets currentTTs1,
    /// which getCurrentStr1 sends later.
    /// </summary>
    public void getNextResource(int order)
    {

        WWWManager wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;

        string url = GlobalVars.BASE_URL + "api/V3/ai/getNextResource2";

        NameValueCollection nameValues = new NameValueCollection();
        nameValues.Add("position", currentPosition);
        nameValues.Add("cat_order", order + "");

        wwwManager.Post(url, nameValues, (response) =>
        {
            var jsonStr = response.getData<string>();
            Debug.Log("jsonStr === " + jsonStr);

            JObject resultCode = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);

            if (resultCode != null)
            {

                currentResource = jsonStr;

                JObject parsedObject = (JObject)JsonConvert.DeserializeObject(jsonStr);

                string category_image = parsedObject["info"]["category_image"].Value<string>();

                currentReadId = parsedObject["info"]["category_id"].Value<int>();
                Debug.Log("currentReadId ==== " + currentReadId);

                // Keeps currenrId at the highest category_id seen, so wrapping back to a lower
                // card does not lower it.
                if (currenrId < parsedObject["info"]["category_id"].Value<int>())
                {
                    currenrId = parsedObject["info"]["category_id"].Value<int>();
                }


                currentCategoryType = parsedObject["info"]["cat_type"].Value<string>();

                if (currentCategoryType == "1")
                {
                    //获取到下一个知识卡资源是单词类卡片的时候
                    if (currentPosition == "2")
                    {
                        //获取到下一个知识卡资源是识图类卡片的时候
                        currentTTs1 = "让我们进行" + parsedObject["info"]["category_name"].Value<string>() + "分类单词的阅读吧";

                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;
                        //解析识图的单词片段
                        currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                        currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>(); ;

                        KantuShuohua = string.Empty;

                        for (int i = 0; i < arr.Count; i++)
                        {

                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                KantuShuohua = KantuShuohua + resouceItem["word_name"].Value<string>();
                            }
                            else
                            {
                                KantuShuohua = KantuShuohua + resouceItem["word_name"].Value<string>() + ",";
                            }
                        }
                        // Word cards at position "2" send KantuShuohua; other positions send Gendu
                        // in the branch below.
                        getKantuShuohua();

                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);

                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        genduText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
						textBgFram.SetActive(false);
						resourceIcon.SetActive(false);
                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().Icon_fenlei);
                        Canvas.GetComponent<MainScoreResult>().doPopUpAni(currentResource, currentCategoryType);
                    }
                    else
                    {
                        currentTTs1 = "让我们进行" + parsedObject["info"]["category_name"].Value<string>() + "分类单词的阅读吧";
                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;
                        currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                        currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>(); ;

                        Gendu = string.Empty;

                        for (int i = 0; i < arr.Count; i++)
                        {

                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                Gendu = Gendu + resouceItem["word_name"].Value<string>();
                            }
                            else
                            {
                                Gendu = Gendu + resouceItem["word_name"].Value<string>() + ",";
                            }

                        }

                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);

                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        genduText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
						textBgFram.SetActive(false);
						resourceIcon.SetActive(false);
                        getGenduArr();

                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().Icon_fenlei);
                        Canvas.GetComponent<MainScoreResult>().doPopUpAni(currentResource, currentCategoryType);

                    }
                }
                else
                {
                    JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                    reouceList = arr;
                    currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                    currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>(); ;

                    DuihuauJson = string.Empty;
                    currentTTs1 = "让我们进行" + parsedObject["info"]["category_name"].Value<string>() + "分类的对话练习吧";

                    for (int i = 0; i < arr.Count; i++)
                    {

                        JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                        if (i == arr.Count - 1)
                        {
                            DuihuauJson = DuihuauJson + resouceItem["dialogue_question"].Value<string>() + ":" + resouceItem["dialogue_answer"].Value<string>();
                        }
                        else
                        {
                            DuihuauJson = DuihuauJson + resouceItem["dialogue_question"].Value<string>() + ":" + resouceItem["dialogue_answer"].Value<string>() + ",";
                        }
                        getDuihuaArr();
                    }

                    QuitBtn.gameObject.SetActive(true);
                    DuihuaBtn.gameObject.SetActive(true);
                    GenduBtn.gameObject.SetActive(true);
                    GenduText.gameObject.SetActive(true);
					XianliaoText.gameObject.SetActive(true);
					DuihuaText.gameObject.SetActive(true);

                    wordText1.text = string.Empty;
                    wordText.text = string.Empty;
                    genduText.text = string.Empty;
                    AnswerText.text = string.Empty;
                    duihuaFram2.SetActive(false);
                    duihuaFram1.SetActive(false);
					textBgFram.SetActive(false);
					resourceIcon.SetActive(false);

                    Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().Icon_fenlei);
                    Canvas.GetComponent<MainScoreResult>().doPopUpAni(currentResource, currentCategoryType);
                }

            }
        }, true);
    }

    /// <summary>
    /// Sends the intro sentence from the last completed getNextResource; it is empty until one has
    /// completed.
    /// </summary>
    public void getCurrentStr1()
    {
        asrClass.CallStatic("setTTS", currentTTs1);
    }

    /// <summary>
    /// Reopens one mode gate. "duihua" sets isCanduihua; any other value, including null, sets
    /// isCangendu.
    /// </summary>
    public void setDuihuaGEndu(string type)
    {
        if (type == "duihua")
        {
            isCanduihua = true;
        }
        else
        {
            isCangendu = true;
        }
    }

    /// <summary>
    /// Gates checked by GenduVoid and DuihuaVoid. Each method closes the other's gate when it
    /// requests content, and both gates start open.
    /// </summary>
    public bool isCangendu = true;
    public bool isCanduihua = true;


    //跳转资源
    public void getResourseForIndex(string str)
    {
        WWWManager wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;

        string url = GlobalVars.BASE_URL + "api/V3/ai/getResourseForIndex2";

        NameValueCollection nameValues = new NameValueCollection();

        nameValues.Add("position", str);

        wwwManager.Post(url, nameValues, (response) =>
        {
            #region getResourseForIndex交互成功

            var jsonStr = response.getData<string>();
            Debug.Log("jsonStr ==================== " + jsonStr);

            JObject resultCode = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (resultCode != null)
            {

                //有知识卡资源返回回来
                closeNow();
                // Set only after a usable reply, so a failed request keeps the previous card for
                // getScoreJson.
                currentResource = jsonStr;

                JObject parsedObject = (JObject)JsonConvert.DeserializeObject(jsonStr);

                string category_image = parsedObject["info"]["category_image"].Value<string>();

                Debug.Log("当前阅读进度" + parsedObject["info"]["category_id"].Value<int>());

                currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>();
                currenrId = parsedObject["info"]["category_id"].Value<int>();
                currentReadId = parsedObject["info"]["category_id"].Value<int>();
                Debug.Log("currentReadId ==== " + currentReadId);

                currentCategoryType = parsedObject["info"]["cat_type"].Value<string>();


                // currentPosition changes only here, so later getNextResource and
                // getUnlockedResource calls stay on this position.
                currentPosition = str;

                #region 小栗子 位置 1  处理知识卡的跟读资源

                if (str == "1")
                {

                    // cat_type is compared as an int here; value 1 means a word list.
                    if (parsedObject["info"]["cat_type"].Value<int>() == 1)
                    {
                        #region 小栗子 位置 1  知识卡的跟读资源  知识卡内数据是单词组成的知识卡资源-----做语音跟读识别


                        currentCategoryType = "1";  //如果是单词类卡片，当前分类类型为1

                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;
                        Gendu = string.Empty;
                        for (int i = 0; i < arr.Count; i++)
                        {

                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                Gendu = Gendu + resouceItem["word_name"].Value<string>();
                            }
                            else
                            {
                                Gendu = Gendu + resouceItem["word_name"].Value<string>() + ",";
                            }

                        }



                        getGenduArr();   //下一个知识卡资源传给native代开发

                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().btnChack);

                        isfirstquite = true;
                        // Word cards use type 0, so StartBtnVoid sends startEvaluat.
                        type = 0;
                        currentType = 1;

                        GenduBtn.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                        XianliaoBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        DuihuaBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        #region 显示ui
                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);
                        #endregion
                        #region 清空UI

                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        genduText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
                        textBgFram.SetActive(false);
                        resourceIcon.SetActive(false);
                        #endregion

                        asrClass.CallStatic("stopDiago");

                        #endregion

                    }
                    else
                    {
                        #region 小栗子 位置 1  知识卡的跟读资源  知识卡内数据是对话的知识卡资源-----自由聊天

                        // The type is forced to "2" for any cat_type other than 1, so getScoreJson
                        // and startReturn treat the card as dialogue.
                        currentCategoryType = "2";
                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;

                        currentCategoryIndex = parsedObject["info"]["category_id"].Value<int>();
                        currentCategoryOrder = parsedObject["info"]["cat_order"].Value<int>();
                        currenrId = parsedObject["info"]["category_id"].Value<int>();
                        currentReadId = parsedObject["info"]["category_id"].Value<int>();
                        Debug.Log("currentReadId ==== " + currentReadId);

                        DuihuauJson = string.Empty;

                        for (int i = 0; i < arr.Count; i++)
                        {


                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                DuihuauJson = DuihuauJson + resouceItem["dialogue_question"].Value<string>() + ":" + resouceItem["dialogue_answer"].Value<string>();
                            }
                            else
                            {
                                DuihuauJson = DuihuauJson + resouceItem["dialogue_question"].Value<string>() + ":" + resouceItem["dialogue_answer"].Value<string>() + ",";
                            }

                            getDuihuaArr();
                        }

                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().btnChack);

                        // GenduBtn is enlarged here too, because the highlighted button follows
                        // the position, not the card type.
                        GenduBtn.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                        XianliaoBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        DuihuaBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);



                        isfirstquite = true;
                        // Dialogue cards use type 1, so StartBtnVoid sends startEvent. currentType
                        // stays 1 because the request was for position "1".
                        type = 1;
                        currentType = 1;

                        #region 显示UI
                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);
                        #endregion

                        #region 清空UI
                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        genduText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
                        textBgFram.SetActive(false);
                        resourceIcon.SetActive(false);
                        #endregion

                        asrClass.CallStatic("startDuihua");

                        #endregion
                    }
                }
                #endregion

                #region 小栗子 位置 2 处理知识卡的对话资源

                else if (str == "2")
                {
                    // At position "2" only word cards are handled. Any other cat_type leaves the
                    // UI, type and currentType as they were, although the card fields above are
                    // already updated.
                    if (parsedObject["info"]["cat_type"].Value<int>() == 1)
                    {
                        JArray arr = parsedObject["info"]["resources"].Value<JArray>();
                        reouceList = arr;
                        KantuShuohua = string.Empty;
                        for (int i = 0; i < arr.Count; i++)
                        {

                            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(arr[i].ToString());

                            if (i == arr.Count - 1)
                            {
                                KantuShuohua = KantuShuohua + resouceItem["word_name"].Value<string>();
                            }
                            else
                            {
                                KantuShuohua = KantuShuohua + resouceItem["word_name"].Value<string>() + ",";
                            }

                        }


                        getKantuShuohua();

                        Canvas.GetComponent<MainScoreResult>().drawIcon(category_image, Canvas.GetComponent<MainScoreResult>().btnChack);

                        isfirstquite = true;
                        type = 0;
                        // Position "2" maps to currentType 2, so DuihuaBtn is the enlarged button.
                        currentType = 2;

                        GenduBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        XianliaoBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        DuihuaBtn.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);

                        #region 显示UI
                        QuitBtn.gameObject.SetActive(true);
                        DuihuaBtn.gameObject.SetActive(true);
                        GenduBtn.gameObject.SetActive(true);
                        GenduText.gameObject.SetActive(true);
						XianliaoText.gameObject.SetActive(true);
						DuihuaText.gameObject.SetActive(true);

                        #endregion

                        #region 清空UI
                        wordText1.text = string.Empty;
                        wordText.text = string.Empty;
                        genduText.text = string.Empty;
                        AnswerText.text = string.Empty;
                        duihuaFram2.SetActive(false);
                        duihuaFram1.SetActive(false);
                        textBgFram.SetActive(false);
                        resourceIcon.SetActive(false);

                        #endregion


                        asrClass.CallStatic("startKantu");
                    }
                }
                #endregion


            }
            #endregion



            // This call sits outside the success check, so the order list is requested even when
            // the card reply is rejected.
            getOrderIndex(str);
        }, true);
    }

    /// <summary>
    /// Mirror of GenduVoid for position "2". It is skipped when mode 2 is active or isCanduihua is
    /// false, and it closes isCangendu before requesting.
    /// </summary>
    public void DuihuaVoid()
    {
        closeNow();

        if (currentType == 2) return;

        if (isCanduihua)
        {

            isConnectSuccess = false;
            isCangendu = false;
            getResourseForIndex("2");


        }

    }

    /// <summary>
    /// Picks the native start call from type as set by getResourseForIndex: 0 gives startEvaluat,
    /// and any other value gives startEvent.
    /// </summary>
    public void StartBtnVoid()
    {
        if (type == 0)
        {
            asrClass.CallStatic("startEvaluat");
        }
        else
        {
            asrClass.CallStatic("startEvent");
        }
    }



    /// <summary>
    /// Sends DuihuauJson under a different native method name than getDuihuaArr uses.
    /// </summary>
    public void getFenleiArr()
    {
        asrClass.CallStatic("getFenleiString", DuihuauJson);
    }

    public void getDuihuaArr()
    {
        asrClass.CallStatic("setJsonStr", DuihuauJson);
    }

    public void getGenduArr()
    {
        asrClass.CallStatic("getGenduStr", Gendu);
    }

    public void getKantuShuohua()
    {
        asrClass.CallStatic("getKantuShuohua", KantuShuohua);
    }


    /// <summary>
    /// Switches to mode 0. It plays the idle clip first, then returns early if mode 0 is already
    /// active. Otherwise it hides btnChack, resizes the buttons, asks the native side to reset,
    /// clears the card UI and ends any score view. OnApplicationFocus also calls it whenever the
    /// app regains focus.
    /// </summary>
    public void XianLiaoVoid()
    {
        playAni("idle");

        if (currentType == 0)
        {
            return;
        }

        currentType = 0;
        Canvas.GetComponent<MainScoreResult>().btnChack.SetActive(false);

        XianliaoBtn.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        DuihuaBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        GenduBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        #region 显示UI
        QuitBtn.gameObject.SetActive(true);
        DuihuaBtn.gameObject.SetActive(true);
        GenduBtn.gameObject.SetActive(true);
        GenduText.gameObject.SetActive(true);
		XianliaoText.gameObject.SetActive(true);
		DuihuaText.gameObject.SetActive(true);
        #endregion

        // The native reset happens before the UI is cleared and the score view is closed.
        asrClass.CallStatic("reset");


        #region 清空UI
        wordText1.text = string.Empty;
        wordText.text = string.Empty;
        genduText.text = string.Empty;
        AnswerText.text = string.Empty;
        duihuaFram2.SetActive(false);
        duihuaFram1.SetActive(false);
        textBgFram.SetActive(false);
        resourceIcon.SetActive(false);
        #endregion
        // closeNow does nothing before the first startRecord, because voiceView is still null.
        closeNow();

    }
    /// <summary>
    /// Clears the card texts and hides both dialogue frames, the text frame and the resource icon,
    /// without touching the buttons or native state.
    /// </summary>
    public void fadeIcon()
    {

        wordText1.text = string.Empty;
        wordText.text = string.Empty;
        genduText.text = string.Empty;
        AnswerText.text = string.Empty;
        duihuaFram2.SetActive(false);
        duihuaFram1.SetActive(false);
        textBgFram.SetActive(false);
        resourceIcon.SetActive(false);


    }

    /// <summary>
    /// Same visual reset and native reset as XianLiaoVoid, but it does not change currentType, hide
    /// btnChack, end the score view or hide resourceIcon; it also clears isfirstquite.
    /// </summary>
    public void XianLiaoVoidS()
    {

        XianliaoBtn.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        DuihuaBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        GenduBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        #region 显示UI
        QuitBtn.gameObject.SetActive(true);
        DuihuaBtn.gameObject.SetActive(true);
        GenduBtn.gameObject.SetActive(true);
        GenduText.gameObject.SetActive(true);
		XianliaoText.gameObject.SetActive(true);
		DuihuaText.gameObject.SetActive(true);
        #endregion

        asrClass.CallStatic("reset");


        #region 清空UI
        wordText1.text = string.Empty;
        wordText.text = string.Empty;
        AnswerText.text = string.Empty;
        duihuaFram2.SetActive(false);
        duihuaFram1.SetActive(false);
        isfirstquite = false;
        genduText.text = string.Empty;
        textBgFram.SetActive(false);
        #endregion

    }

    /// <summary>
    /// Linear search of reouceList for an exact, case-sensitive word_name match. Returns that
    /// item's word_image, or an empty string when nothing matches. reouceList must already have
    /// been set by a card load.
    /// </summary>
    public string getIconByName(string str)
    {
        string imageURL = string.Empty;

        for (int i = 0; i < reouceList.Count; i++)
        {
            JObject resouceItem = (JObject)JsonConvert.DeserializeObject(reouceList[i].ToString());

            if (resouceItem["word_name"].Value<string>() == str)
            {
                imageURL = resouceItem["word_image"].Value<string>();
                return imageURL;
            }
        }

        return imageURL;
    }


    //切换文字 单词
    public void OnGenduEvent(string str)
    {
        genduText.text = str;
    }



    /// <summary>
    /// Calls Release on the native class first, then loads GlobalVars.SCANNER_SCENE through
    /// MethodManager.
    /// </summary>
    public void QuitBtnVoid()
    {
        asrClass.CallStatic("Release");

		SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true);
    }

    /// <summary>
    /// Regaining focus always returns to mode 0 through XianLiaoVoid; losing focus calls homeQuite
    /// on the native side.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            XianLiaoVoid();
        }
        else
        {
            asrClass.CallStatic("homeQuite");
        }
    }



    public void getResourseForIndex2(string type)
    {
        WWWManager wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;

        string url = GlobalVars.BASE_URL + "api/V3/ai/getResourseForIndex2";

        NameValueCollection nameValues = new NameValueCollection();

        nameValues.Add("position", type);

        wwwManager.Post(url, nameValues, (response) =>
        {
            var jsonStr = response.getData<string>();
            Debug.Log("jsonStr == " + jsonStr);

            JObject resultCode = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (resultCode != null)
            {
                JObject parsedObject = (JObject)JsonConvert.DeserializeObject(jsonStr);
            }
        }, true);
    }

    /// <summary>
    /// cat_order is passed through as the given string, whereas getNextResource formats an int.
    /// </summary>
    public void getNextResource2(string type, string cat_order)
    {
        WWWManager wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;

        string url = GlobalVars.BASE_URL + "api/V3/ai/getNextResource2";

        NameValueCollection nameValues = new NameValueCollection();

        nameValues.Add("position", type);
        nameValues.Add("cat_order", cat_order);

        wwwManager.Post(url, nameValues, (response) =>
        {
            var jsonStr = response.getData<string>();
            Debug.Log("jsonStr == " + jsonStr);

            JObject resultCode = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
            if (resultCode != null)
            { 
                JObject parsedObject = (JObject)JsonConvert.DeserializeObject(jsonStr);
            }
        }, true);

    }

}
