/*
 * Fills a scroll list of categories. Init reads CategoryType from IOSMainScoreResult on the Canvas
 * object. Only for 1 or 2, it posts that value as position to the getCategoryList2 endpoint. The
 * response's info array drives Populate, which creates one prefab instance per entry, marks the
 * current category, shows lock overlays and loads each image through a persistentDataPath cache.
 * Each button either speaks a fixed message through XSOther or asks IOSMainScript for the unlocked
 * resource.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using UnityEngine.SceneManagement;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class IOSPopuLateGrid : MonoBehaviour
{
    public GameObject prefab;
    public GameObject Canvas;
    public GameObject Ucamera;
    public int numberToCreate;
    
    JArray CategoryList;
    public int CategoryType;

    public int indexid;

    void Start()
    {
        XSOther.InitTTS();
    }

    /// <summary>
    /// Any CategoryType other than 1 or 2 sends no request and leaves the list as it is.
    /// </summary>
    public void Init()
    {
        CategoryType = Canvas.GetComponent<IOSMainScoreResult>().CategoryType;
        if (CategoryType == 1)
        {
            getCategoryList("1");
        }else if(CategoryType == 2)
        {
            getCategoryList("2");
        }
        

    }

    public void getCategoryList(String str)
    {
        WWWManager.Instance.Post(GlobalVars.BASE_URL + "api/V3/ai/getCategoryList2",
                               new NameValueCollection {
                                   { "position", str }
                               },
                               (WWWResponse response) =>
                               {
                                string jsonStr = response.getData<string>();
                                Debug.Log("jsonStr === " + jsonStr);  //打印测试
                                JObject resultJObj = MethodManager.Instance.ToJObject(jsonStr);
                                    // A null result from ToJObject skips Populate, so no items are
                                    // added for that response.
                                    if (resultJObj != null)
                                    {
                                        CategoryList = resultJObj["info"].Value<JArray>();
                                        Populate();
                                    }


                               }
                               );
    }


     // Update is called once per frame
    void Update()
    {
       

    }

    /// <summary>
    /// Prefab children are used by index: 1 holds the image, 2 and 3 are shown only for locked
    /// entries, 4 marks the entry whose category_id equals currentId, and 5 and 6 take cat_name_cn
    /// and cat_name_en. Items are appended; existing children are not removed here.
    /// </summary>
    private void Populate()
    {
        int currentID = Ucamera.GetComponent<IOSMainScript>().currentId;
        for (int i = 0; i < CategoryList.Count; i++)
        {
            GameObject newButton = Instantiate(prefab, transform);
            newButton.transform.GetChild(4).gameObject.SetActive(false);
            newButton.AddComponent<Button>();
            JObject job = JsonConvert.DeserializeObject<JObject>(CategoryList[i].ToString());
            int cat_order = job["cat_order"].Value<int>();
            int cat_type = job["cat_type"].Value<int>();
            int index = job["cat_order"].Value<int>();
            int category_id = job["category_id"].Value<int>();
            if(category_id == Ucamera.GetComponent<IOSMainScript>().currentId)
            {
                newButton.transform.GetChild(4).gameObject.SetActive(true);
            }
           
            int is_unlocked = job["is_unlocked"].Value<int>();
            if(is_unlocked == 1)
            {
                newButton.transform.GetChild(2).gameObject.SetActive(false);
                newButton.transform.GetChild(3).gameObject.SetActive(false);
            }else{
                newButton.transform.GetChild(2).gameObject.SetActive(true);
                newButton.transform.GetChild(3).gameObject.SetActive(true);
            }



            newButton.transform.GetChild(5).GetComponent<Text>().text = job["cat_name_cn"].Value<string>();
            newButton.transform.GetChild(6).GetComponent<Text>().text = job["cat_name_en"].Value<string>();
            string imgUrl = job["category_image"].Value<string>();
            var locpath = GetLocalImagePath(imgUrl);
            
            var cachedImg = newButton.transform.GetChild(1).GetComponent<Image>();
            cachedImg.enabled=false;

            if (File.Exists(locpath)) {
       
                StartCoroutine(DownloadImage("file:///" + locpath, cachedImg, true));
            } else {
                StartCoroutine(DownloadImage(imgUrl, cachedImg, false));
               
            }

            // cat_order, not category_id, is the id the button later passes to
            // getUnlockedResource.
            btnEvent(newButton, i,cat_order, job["is_unlocked"].Value<int>());
        }
    }

    IEnumerator DownloadImage(string url, Image image, bool local) {
        Debug.Log("downloading new image:" + url);
        WWW www =  new WWW(url);
        yield return www;
        Texture2D tex2d = www.texture;
        
        if (!local && string.IsNullOrEmpty(www.error)) {
            string locpath = GetLocalImagePath(url);
            byte[] bytes = tex2d.EncodeToPNG();
            File.WriteAllBytes(locpath, bytes);
        }
        
        
        Sprite m_sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one*0.5f);
        image.sprite = m_sprite;
        image.enabled=true;

    }
    
    
    private string GetLocalImagePath(string url) {
        return Path.Combine(Application.persistentDataPath, Path.GetFileName(url));
    }
    
    /// <summary>
    /// isUnlocked is captured per button when it is created. A value of 0 speaks a fixed reminder
    /// through XSOther; any other value requests resource id from IOSMainScript.
    /// </summary>
    void btnEvent(GameObject go, int index, int id, int isUnlocked)
    {
        go.GetComponent<Button>().onClick.AddListener(
            delegate () {
                if(isUnlocked ==0){
                   XSOther.StartTTSWithStr("不要着急哦，还没有学到这里呢");
                }else{
                    Ucamera.GetComponent<IOSMainScript>().getUnlockedResource(id);
                }
               
               
            }
        );
    }
    
    /// <summary>
    /// Hides the current-category marker, child 4, on every list item.
    /// </summary>
    void viewReset() {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).GetChild(4).gameObject.SetActive(false);
        }
    }

}
