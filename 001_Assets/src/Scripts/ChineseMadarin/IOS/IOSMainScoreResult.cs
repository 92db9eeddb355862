/*
 * Shows the result popup for a scored attempt and then plays an unlock animation that hands the
 * category icon to a check button. doPopUpAni or doPopUpAni2 reads the current result JSON from
 * the IOSMainScript on Ucamera and fills the count and type labels. It loads the category image
 * from a disk cache or the network, then fades the popup parts in one after another. After a short
 * wait, PlayerAttack hides the popup and calls IconMove, which runs the tween chain and speaks a
 * TTS line. The check button opens a scrolling grid, and the back buttons destroy that grid's
 * children.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class IOSMainScoreResult : MonoBehaviour
{
    public GameObject unlockAnim;
    public GameObject unlockBG;
    public GameObject unlockItem;
    public GameObject unlockItemImage;
    public GameObject arrowImage;
    public GameObject lockedItem;
    public GameObject lockedItemImage;

    public GameObject btnCheck;
    public GameObject buttonView;
    public GameObject Ucamera;
    public GameObject Quite;
    public GameObject Icon_fenlei;
    public Text scoreText1;
    public GameObject ImageGui;
    public GameObject btnBack;
    public GameObject ScrollView;

    public GameObject content;
    public GameObject popUp;
    public GameObject Whiteboard;
    public GameObject Icon;
    public GameObject aw;
    public GameObject Count;
    public GameObject Type;
    /// <summary>
    /// Copied from IOSMainScript.type each time the check button opens the grid.
    /// </summary>
    public int CategoryType = 0;

    VoiceView voiceView;

    /// <summary>
    /// World positions taken in Start before any tween runs; the animation callbacks move the
    /// objects back to these spots when they finish.
    /// </summary>
    Vector3 chackPos;
    Vector3 unlockItemPos;
    Vector3 arrowImagePos;
    Vector3 lockedItemPos;
    

    private void Start()
    {
        scoreText1.text = string.Empty;
        Icon_fenlei.SetActive(false);
        buttonView.SetActive(true);
        ImageGui.SetActive(false);
        ScrollView.SetActive(false);

        initUnlockAnimUI();
        

        // Positions must be captured after initUnlockAnimUI and before any tween, otherwise the
        // reset would restore a mid-animation position.
        chackPos = new Vector3(Icon_fenlei.transform.position.x, Icon_fenlei.transform.position.y,
            Icon_fenlei.transform.position.z);
        unlockItemPos = new Vector3(unlockItem.transform.position.x, unlockItem.transform.position.y, unlockItem.transform.position.z);
        arrowImagePos = new Vector3(arrowImage.transform.position.x, arrowImage.transform.position.y, arrowImage.transform.position.z);
        lockedItemPos = new Vector3(lockedItem.transform.position.x, lockedItem.transform.position.y, lockedItem.transform.position.z);
        btnCheck.GetComponent<Button>().onClick.AddListener(delegate { gotoCheck(); });
        btnBack.GetComponent<Button>().onClick.AddListener(delegate { gotoBack(); });
        btnCheck.SetActive(false);
    }

    /// <summary>
    /// Clears isOtherTTSEnd at once, then waits until XSOther reports no speech before starting the
    /// new text, so two TTS lines never overlap; the Storytelling clip starts together with the
    /// speech.
    /// </summary>
    IEnumerator startTTSWithStr(string str)
    {
        Ucamera.GetComponent<IOSMainScript>().isOtherTTSEnd = false;
        Debug.Log("IOSMainScoreResult startTTSWithStr:");
        yield return new WaitUntil(() => !XSOther.IsSpeeking());
        XSOther.StartTTSWithStr(str);
        Ucamera.GetComponent<IOSMainScript>()._animation.Play("Storytelling");

    }
    /// <summary>
    /// Stopping by name only reaches coroutines started by name, which is why the callers pass the
    /// string "startTTSWithStr" to StartCoroutine.
    /// </summary>
    public void stopCorountineTTS()
    {
        Debug.Log("stopCorountineTTS");
        StopCoroutine("startTTSWithStr");
    }

    /// <summary>
    /// A shorter variant of IconMove: it speaks the same TTS line and flies the icon for 3.5 s onto
    /// the check button, then copies its sprite and snaps it back, without the unlock sequence.
    /// </summary>
    public void IconMove1()
    {
        Icon_fenlei.SetActive(true);
        var tts = Ucamera.GetComponent<IOSMainScript>().currentTTs1;
        StartCoroutine("startTTSWithStr", tts);
        Icon_fenlei.transform.DOMove(new Vector3(btnCheck.transform.position.x, btnCheck.transform.position.y, btnCheck.transform.position.z), 3.5f).OnComplete(() =>
        {
            btnCheck.GetComponent<Image>().sprite = Icon_fenlei.GetComponent<Image>().sprite;
            Icon_fenlei.SetActive(false);
            Icon_fenlei.transform.position = chackPos;
        });
    }

    /// <summary>
    /// Returns the unlock widgets to their idle state; both children of lockedItem are switched
    /// back on because IconMove hides them during the sequence.
    /// </summary>
    private void initUnlockAnimUI()
    {
        unlockAnim.SetActive(false);
        unlockBG.SetActive(false);
        unlockItem.SetActive(true);
        arrowImage.SetActive(false);
        lockedItem.SetActive(false);
        lockedItem.transform.GetChild(0).gameObject.SetActive(true);
        lockedItem.transform.GetChild(1).gameObject.SetActive(true);
    }

    /// <summary>
    /// Each tween starts from the previous one's OnComplete, so the steps run strictly in order:
    /// slide 0.5 s, arrow grow 0.25 s, lock grow 0.5 s, slide 0.5 s, then the icon flight 3.5 s.
    /// That is 5.25 s in total before the positions are restored and initUnlockAnimUI resets the
    /// widgets.
    /// </summary>
    public void IconMove()
    {
        var tts = Ucamera.GetComponent<IOSMainScript>().currentTTs1;
        StartCoroutine("startTTSWithStr", tts);

        unlockAnim.SetActive(true);
        unlockItem.transform.DOLocalMoveX(-140f, 0.5f).OnComplete(() =>
        {
            arrowImage.SetActive(true);
            // A zero X scale makes the arrow appear to grow from nothing as DOScaleX tweens it
            // back to 1.
            arrowImage.transform.localScale = new Vector3(0, 1, 1);
            arrowImage.transform.DOScaleX(1, 0.25f).OnComplete(() =>
            {
                lockedItem.SetActive(true);
                lockedItem.transform.localScale = new Vector3(0, 1, 1);
                lockedItem.transform.DOScaleX(1, 0.5f).OnComplete(() =>
                {
                    lockedItem.transform.GetChild(1).gameObject.SetActive(false);
                    unlockItem.SetActive(false);
                    arrowImage.SetActive(false);
                    lockedItem.transform.DOLocalMoveX(-95.5f, 0.5f).OnComplete(() =>
                    {
                        unlockBG.SetActive(true);
                        Icon_fenlei.SetActive(true);
                        Icon_fenlei.transform.DOMove(new Vector3(btnCheck.transform.position.x, btnCheck.transform.position.y, btnCheck.transform.position.z), 3.5f).OnComplete(() =>
                        {
                            lockedItem.transform.GetChild(0).gameObject.SetActive(false);

                            btnCheck.GetComponent<Image>().sprite = Icon_fenlei.GetComponent<Image>().sprite;
                            Icon_fenlei.SetActive(false);
                            Icon_fenlei.transform.position = chackPos;
                            unlockItem.transform.position = unlockItemPos;
                            arrowImage.transform.position = arrowImagePos;
                            lockedItem.transform.position = lockedItemPos;
                            // Runs only after the positions are restored, so the next IconMove
                            // starts from the original layout.
                            initUnlockAnimUI();
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Plays the same first four steps as IconMove but stops with unlockBG shown, without TTS, icon
    /// flight or reset.
    /// </summary>
    private void unLockAnimation()
    {
        unlockItem.transform.DOLocalMoveX(-140f, 0.5f).OnComplete(() =>
        {
            arrowImage.SetActive(true);
            arrowImage.transform.localScale = new Vector3(0, 1, 1);
            arrowImage.transform.DOScaleX(1, 0.25f).OnComplete(() =>
            {
                lockedItem.SetActive(true);
                lockedItem.transform.localScale = new Vector3(0, 1, 1);
                lockedItem.transform.DOScaleX(1, 0.5f).OnComplete(() =>
                {
                    lockedItem.transform.GetChild(1).gameObject.SetActive(false);
                    unlockItem.SetActive(false);
                    arrowImage.SetActive(false);
                    lockedItem.transform.DOLocalMoveX(-95.5f, 0.5f).OnComplete(() =>
                    {
                        unlockBG.SetActive(true);
                    });
                });
            });
        });
    }

    /// <summary>
    /// The image stays hidden until DownloadImage assigns the sprite. A cached file is read through
    /// a file URL; otherwise the remote URL is fetched and then written to the cache.
    /// </summary>
    public void drawIcon(string imgUrl, GameObject go)
    {
        string path = GetLocalImagePath(imgUrl);
        Image iconImage = go.GetComponent<Image>();

        //从指定路径搜索是否已经有图的缓存 
        iconImage.enabled = false;
        if (System.IO.File.Exists(path))
        {
            StartCoroutine(DownloadImage("file:///" + path, iconImage, true));
        }
        else
        {
            //从网站上下载图片 
            StartCoroutine(DownloadImage(imgUrl, iconImage, false));
        }
    }

    IEnumerator DownloadImage(string url, Image image, bool local)
    {
        WWW www = new WWW(url);
        yield return www;
        var tex2d = www.texture;

        if (!local && string.IsNullOrEmpty(www.error))
        {
            string path = GetLocalImagePath(url);
            byte[] bytes = tex2d.EncodeToPNG();
            //将图片保存至缓存路径 
            File.WriteAllBytes(path, bytes);
        }

        //将图片赋值给对应的图片控件 
        Sprite m_sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
        image.sprite = m_sprite;
        image.enabled = true;
        btnCheck.SetActive(true);
    }

    /// <summary>
    /// Only the last segment of the URL is kept, so a URL ending in cat.png is cached as cat.png in
    /// persistentDataPath, and different URLs with the same file name share one cache file.
    /// </summary>
    string GetLocalImagePath(string url)
    {
        return Path.Combine(Application.persistentDataPath, Path.GetFileName(url)); // 这里将图片缓存到了unity的持久化目录下 
    }



    /// <summary>
    /// The JSON is read from IOSMainScript.currentresultResource and type from its cat_type,
    /// replacing both arguments. With five one-second fades plus the two-second wait in
    /// PlayerAttack, IconMove starts about 7 s after the call.
    /// </summary>
    public void doPopUpAni(string currentResource, string type)
    {
        currentResource = Ucamera.GetComponent<IOSMainScript>().currentresultResource;
        var jo = JsonConvert.DeserializeObject<JObject>(currentResource);

        string IconImageUrl = jo["info"]["category_image"].Value<string>();
        int count = jo["info"]["resource_num"].Value<int>();
        type = jo["info"]["cat_type"].Value<string>();
        // Any cat_type other than "1" gets the second label.
        if (type == "1")
        {
            Type.GetComponent<Text>().text = "words";
        }
        else
        {
            Type.GetComponent<Text>().text = "sencences";
        }
        Count.GetComponent<Text>().text = count.ToString();

        drawIcon(IconImageUrl, Icon);
        // The same image is also loaded into the unlock widget that IconMove animates.
        drawIcon(IconImageUrl, this.unlockItemImage);
        popUp.SetActive(true);
        // All alphas are zeroed before the first fade, so each part stays invisible until its own
        // fade begins.
        Whiteboard.GetComponent<CanvasGroup>().alpha = 0;
        Icon.GetComponent<CanvasGroup>().alpha = 0;
        aw.GetComponent<CanvasGroup>().alpha = 0;
        Count.GetComponent<CanvasGroup>().alpha = 0;
        Type.GetComponent<CanvasGroup>().alpha = 0;
        Whiteboard.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
        {
            Icon.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
            {
                aw.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
                {
                    Count.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
                    {
                        Type.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
                        {
                            StartCoroutine(PlayerAttack());
                        });
                    });
                });
            });
        });
    }


    /// <summary>
    /// Unlike doPopUpAni, the label follows the caller's type argument, and only Icon gets the
    /// image.
    /// </summary>
    public void doPopUpAni2(string currentResource, string type)
    {
        currentResource = Ucamera.GetComponent<IOSMainScript>().currentresultResource;
        var jo = JsonConvert.DeserializeObject<JObject>(currentResource);

        string IconImageUrl = jo["info"]["category_image"].Value<string>();
        int count = jo["info"]["resource_num"].Value<int>();
        if (type == "1")
        {
            Type.GetComponent<Text>().text = "words";
        }
        else
        {
            Type.GetComponent<Text>().text = "sencences";
        }
        Count.GetComponent<Text>().text = count.ToString();

        drawIcon(IconImageUrl, Icon);
        popUp.SetActive(true);
        Whiteboard.GetComponent<CanvasGroup>().alpha = 0;
        Icon.GetComponent<CanvasGroup>().alpha = 0;
        aw.GetComponent<CanvasGroup>().alpha = 0;
        Count.GetComponent<CanvasGroup>().alpha = 0;
        Type.GetComponent<CanvasGroup>().alpha = 0;
        Whiteboard.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
        {
            Icon.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
            {
                aw.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
                {
                    Count.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
                    {
                        Type.GetComponent<CanvasGroup>().DOFade(1, 1).OnComplete(() =>
                        {
                            StartCoroutine(PlayerAttack());
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// AllClose runs before the grid is built, and CategoryType is refreshed before
    /// IOSPopuLateGrid.Init.
    /// </summary>
    public void gotoCheck()
    {
        Ucamera.GetComponent<IOSMainScript>().AllClose();
        CategoryType = Ucamera.GetComponent<IOSMainScript>().type;
        content.GetComponent<IOSPopuLateGrid>().Init();
        buttonView.SetActive(false);
        ImageGui.SetActive(true);
        ScrollView.SetActive(true);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children keep their indices while this
    /// loop runs and GetChild(j) reaches each one. The method then reloads unlocked resources for
    /// IOSMainScript.currentOrder and hides its resourceIcon.
    /// </summary>
    public void gotoBack()
    {
        int childCount = content.transform.childCount;
        for (int j = 0; j < childCount; j++)
        {
            GameObject.Destroy(content.transform.GetChild(j).gameObject);
        }
        Ucamera.GetComponent<IOSMainScript>().getUnlockedResource(Ucamera.GetComponent<IOSMainScript>().currentOrder);
        Ucamera.GetComponent<IOSMainScript>().resourceIcon.SetActive(false);
        buttonView.SetActive(true);
        ImageGui.SetActive(false);
        ScrollView.SetActive(false);
    }

    /// <summary>
    /// Clears the grid and restores the button view like gotoBack, but does not reload resources or
    /// touch resourceIcon.
    /// </summary>
    public void gotoBack2()
    {
        int childCount = content.transform.childCount;
        for (int j = 0; j < childCount; j++)
        {
            GameObject.Destroy(content.transform.GetChild(j).gameObject);
        }
        buttonView.SetActive(true);
        ImageGui.SetActive(false);
        ScrollView.SetActive(false);
    }

    /// <summary>
    /// Gives the fully faded popup two seconds on screen before the unlock animation takes over.
    /// </summary>
    IEnumerator PlayerAttack()
    {
        yield return new WaitForSeconds(2);
        popUp.SetActive(false);
        IconMove();
    }

    public void closeAI()
    {
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }

    /// <summary>
    /// Expects "code|payload". For example, "0|85" passes "85" to showScore, while any non-zero
    /// code logs the string and passes "-1". int.Parse throws if the first segment is not an
    /// integer.
    /// </summary>
    public void OnSpeechEvent(string str)
    {
        #region 强制弹框
        // The audio permission request runs on every event, before the string is parsed.
        XSOther.GetAudioPermission();
        #endregion

        var strArr = str.Split('|');
        int code = int.Parse(strArr[0]);
        Debug.Log("code === " + code);
        if (code == 0)
        {
            Ucamera.GetComponent<IOSMainScript>().showScore(str.Split('|')[1]);
        }
        else
        {
            DebugLogManager.DebugErrorInfo("OnError = " + str);
            Ucamera.GetComponent<IOSMainScript>().showScore("-1");
        }
    }
}
