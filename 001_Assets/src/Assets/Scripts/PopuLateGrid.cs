/*
 * Fills this object with one entry per category fetched from the server. Init reads CategoryType
 * from the MainScoreResult on Canvas and posts position "1" or "2". The response's info array is
 * stored, and Populate instantiates prefab once per entry. For each entry it toggles child objects
 * for the current-read marker and the lock state, sets both names, and loads the image from a
 * cache in persistentDataPath or from its URL. It also wires a click handler, which relies on the
 * Android class created in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class PopuLateGrid: MonoBehaviour
{

    //生成数量设定.
    public GameObject prefab;
    public int numberToCreate;    // Number of objects to create. Set in inspector.
    /// <summary>
    /// Set from the response's "info" field; stays null until a parsed response arrives, and
    /// Populate reads it.
    /// </summary>
    JArray CategoryList;

    public int CategoryType;
    public GameObject Canvas;

    public GameObject Ucamera;


    //安卓对象
    AndroidJavaClass asrClass;
    public int indexid;

    // Use this for initialization
    void Start()
    {
        // Click handlers call setTTS on this class, so Start must have run before any entry is
        // clicked.
        asrClass = new AndroidJavaClass("cn.voidar.plugin.edu.XianShengSDK");
    }

    public void Init()
    {
        CategoryType = Canvas.GetComponent<MainScoreResult>().CategoryType;
        // Only types 0 and 1 send a request; any other value builds nothing.
        if (CategoryType == 0)
        {
            getCategoryList("1");
        }
        else if (CategoryType == 1)
        {
            getCategoryList("2");
        }

    }



    public void getCategoryList(string str)
    {
        WWWManager.Instance.Post(GlobalVars.BASE_URL + "api/V3/ai/getCategoryList2", new System.Collections.Specialized.NameValueCollection() {
            { "position", str}
        }, (WWWResponse response) =>
        {
            string json = response.getData<string>();
            Debug.Log("jsonStr === " + json);
            var scoreResult = MethodManager.Instance.ToJObject(json, null);
            // When parsing yields null, no entries are built.
            if (scoreResult != null)
            {
                CategoryList = scoreResult["info"].Value<JArray>();
                Populate();
            }

        }, true);

    }

    void Update()
    {
    }

    void Populate()
    {
        int indexMax = Ucamera.GetComponent<MainScript>().currenrId;
        if (Ucamera.GetComponent<MainScript>().currentCategoryIndex > indexMax)
        {
            indexMax = Ucamera.GetComponent<MainScript>().currentCategoryIndex;
        }

        for (int i = 0; i < CategoryList.Count; i++)
        {
            // Each call appends one child per entry; existing children are not removed here.
            GameObject popuObject = Instantiate(prefab, transform);
          
            // Child 4 marks the current category: hidden by default, shown only when category_id
            // equals MainScript.currentReadId.
            popuObject.transform.GetChild(4).gameObject.SetActive(false);

            popuObject.AddComponent<Button>();


            JObject cur_score_info = JsonConvert.DeserializeObject<JObject>(CategoryList[i].ToString());
            int cat_order = cur_score_info["cat_order"].Value<int>();
            int cat_type = cur_score_info["cat_type"].Value<int>();
            int cat_id = cur_score_info["cat_order"].Value<int>();
            if (cur_score_info["category_id"].Value<int>() == Ucamera.GetComponent<MainScript>().currentReadId)
            {
                popuObject.transform.GetChild(4).gameObject.SetActive(true);
            }


            // is_unlocked 1 hides children 2 and 3; any other value shows them.
            if (cur_score_info["is_unlocked"].Value<int>() == 1)
            {
                popuObject.transform.GetChild(2).gameObject.SetActive(false);
                popuObject.transform.GetChild(3).gameObject.SetActive(false);
            }
            else
            {
                popuObject.transform.GetChild(2).gameObject.SetActive(true);
                popuObject.transform.GetChild(3).gameObject.SetActive(true);
            }

            //Txt
            popuObject.transform.GetChild(5).GetComponent<Text>().text = cur_score_info["cat_name_cn"].Value<string>();
            popuObject.transform.GetChild(6).GetComponent<Text>().text = cur_score_info["cat_name_en"].Value<string>();

            //Img
            string fileUrl = cur_score_info["category_image"].Value<string>();
            // Two URLs ending in the same file name map to the same cached file.
            string imagePath = GetLocalImagePath(fileUrl);
            var imgStage = popuObject.transform.GetChild(1).GetComponent<Image>();
            // Stays hidden until DownloadImage assigns the sprite.
            imgStage.enabled = false;
      
            if (File.Exists(imagePath))
            {
                StartCoroutine(DownloadImage("file:///" + imagePath, imgStage, true));
            }
            else
            {
                StartCoroutine(DownloadImage(fileUrl, imgStage, false));
            }

            // The index, id and unlock flag are passed by value, so each listener keeps its own
            // entry's values.
            btnEvent(popuObject, i, cat_id, cur_score_info["is_unlocked"].Value<int>());
           

        }

    }

    IEnumerator DownloadImage(string url, Image image, bool local)
    {


        Debug.Log("downloading new image:" + url);
        var www = new WWW(url);
        yield return www;

        Texture2D tex2d = www.texture;

        if (!local && string.IsNullOrEmpty(www.error))
        {


            var filePath = GetLocalImagePath(url);


            //编码PNG
            var  bytes = tex2d.EncodeToPNG();

            File.WriteAllBytes(filePath, bytes);
        }
        //创建Sprite
        Sprite m_sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(.5f, .5f));
        image.sprite = m_sprite;
        image.enabled = true;
    }

    string GetLocalImagePath(string url)
    {
        return Path.Combine(Application.persistentDataPath, Path.GetFileName(url));
    }

    //按钮event
    void btnEvent(GameObject go, int index, int id,int isUnlocked)
    {

        go.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // A locked entry speaks a fixed prompt through the Android class and returns; an
            // unlocked one asks MainScript to load resource id.
            if (isUnlocked == 0)
            {
                var words = "不要着急哦，还没有学到这里呢";
               asrClass.CallStatic("setTTS", words);
                return;
            }
            Ucamera.GetComponent<MainScript>().getUnlockedResource(id);
        });

    }


    /// <summary>
    /// Hides child 3 of every entry, one of the two children Populate shows for locked entries.
    /// </summary>
    void viewReset()
    {

        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).GetChild(3).gameObject.SetActive(false);

        }
    }

}
