/*
 * Runs one spell-a-word round. It shows the letters of a word as hidden tiles and the same letters
 * shuffled as buttons, and an optional picture loaded from the book's package folder. Each pick is
 * checked by GetSelectResult against the next letter in order: a right pick reveals that tile, and
 * each pick is reported as a score event and plays a sound. After the last letter, the tiles fly
 * one by one into a box and the word's audio plays. Then the lid closes, the panel is closed and
 * the caller's callback runs. ShowSpellWord must be called first, since it sets up the word, the
 * index and the lazily found child objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class SpellWordView : MonoBehaviour {

    public Action CallBack;
    GameObject SpellShowWord;
    GameObject SpellSelectWord;
    GameObject SpellSelectWord1;
    GameObject SpellSelectWord2;
    Image SpellShowImage;

    GameObject SpellBoxBG;
    GameObject BoxOutObj;
    GameObject BoxBGBottomObj;
    GameObject BoxBGTop;

    Vector3 BoxBGTopInitPos;

    /// <summary>
    /// The word being spelled. CurWordIndex is the position of the next letter the player must
    /// pick, from 0 up to the word length.
    /// </summary>
    string CurWord = string.Empty;
    int CurWordIndex;
    /// <summary>
    /// curWordList is emptied while a shuffled copy of the word's letters is built in tempList.
    /// </summary>
    List<char> curWordList = new List<char>();
    List<char> tempList = new List<char>();

    float FrameWidth = 300;
    float FrameHeight = 300;

    bool IsInit;

    /// <summary>
    /// Finds the child objects only once, because ShowSpellWord may run many times on the same
    /// view. The lid's start position is saved so each new round can put it back.
    /// </summary>
    void Init()
    {
        if (!IsInit)
        {
            SpellShowWord = transform.Find("ShowWord").gameObject;
            SpellSelectWord = transform.Find("SelectWord").gameObject;
            SpellSelectWord1 = transform.Find("SelectWord1").gameObject;
            SpellSelectWord2 = transform.Find("SelectWord2").gameObject;
            SpellShowImage= transform.Find("ShowImage").GetComponent<Image>();
            SpellBoxBG = transform.Find("BoxBG").gameObject;
            BoxOutObj= transform.Find("BoxOut").gameObject;
            BoxBGBottomObj= transform.Find("BoxBGBottom").gameObject;
            BoxBGTop= BoxBGBottomObj.transform.Find("BoxTop").gameObject;
            BoxBGTopInitPos = BoxBGTop.transform.localPosition;

            IsInit = true;
        }

    }

    AudioSource audioSource;

    string wordaudio;

    /// <summary>
    /// Time.time at the start of the round. Each score event reports the seconds since then.
    /// </summary>
    float mScoreStartTime;
    /// <summary>
    /// Order matters here. Init must run before the tiles and buttons are built, and CurWordIndex
    /// is reset so checking starts at the first letter. An image value of "-1" hides the picture;
    /// any other value is treated as a file name under PackagePath/BookId.
    /// </summary>
    public void ShowSpellWord(string word,string audio,string image, Action callback = null)
    {
        mScoreStartTime = Time.time;
        Init();
        CallBack = callback;
        wordaudio = audio;
        CurWord = word;
        CurWordIndex = 0;
        SpellBoxBG.SetActive(true);
        ShowWordData();
        ShowSelectWordData();

        if (image != "-1")
        {
            string AbsolutePath = System.IO.Path.Combine(FileManager.PackagePath, string.Format("{0}/{1}", GlobalVars.BookId, image));
            Debug.Log("path==" + GlobalVars.LOCAL_FILE_STARTWITH + AbsolutePath);
            LoadIcon(GlobalVars.LOCAL_FILE_STARTWITH + AbsolutePath);
        }
        else
        {
            SpellShowImage.gameObject.SetActive(false);
        }
    }

    void LoadIcon(string url)
    {
        Debug.Log("封面地址="+url);

        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(url, SpellShowImage,null, WWWCallBack);
    }

    /// <summary>
    /// Sizes the Image to the texture's pixel size and wraps the texture in a centred-pivot sprite.
    /// It then passes the Image and the 300x300 frame to ImageEffectManager before showing it.
    /// </summary>
    void WWWCallBack(WWW www)
    {
        Debug.Log("加载图片回调");
        Texture2D texture = www.texture;

        SpellShowImage.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        SpellShowImage.sprite = sprite;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(SpellShowImage, FrameWidth, FrameHeight);
        SpellShowImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets everything the previous round's end animation changed: the box objects, the lid
    /// position, and the tile scales that CookEffectDeal shrank to 0.2. It also turns the grid
    /// layout back on, since SpellWordEnd turned it off.
    /// </summary>
    void ShowWordData()
    {


        SpellBoxBG.SetActive(true);
        BoxOutObj.SetActive(false);
        BoxBGBottomObj.SetActive(false);
        SpellShowWord.GetComponent<GridLayoutGroup>().enabled = true;
        BoxBGTop.transform.localPosition = BoxBGTopInitPos;

        for (int i = 0; i < SpellShowWord.transform.childCount; i++)
        {
            SpellShowWord.transform.GetChild(i).gameObject.SetActive(false);
            SpellShowWord.transform.GetChild(i).transform.localScale = Vector3.one;
        }
        char[] wordlist = CurWord.ToCharArray();

        DebugLogManager.DebugInfo(wordlist.Length.ToString());
        // Tiles shrink by a tenth of their base size for each letter past four. For example, a
        // 6-letter word has 2 extra letters and gets cells of 158*0.8 = 126.4 by 192*0.8 = 153.6.
        // The 10.0f keeps the division in floating point.
        if (wordlist.Length > 4)
        {
            int extraLetters = wordlist.Length - 4;

            float GridLayoutX = 158 * (1 - extraLetters / 10.0f);
            float GridLayoutY = 192 * (1 - extraLetters / 10.0f);
            SpellShowWord.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GridLayoutX, GridLayoutY);
        }
        else
        {
            SpellShowWord.GetComponent<GridLayoutGroup>().cellSize = new Vector2(158, 192);
        }


        DebugLogManager.DebugInfo("ShowWordData:" + wordlist.Length);
        // Tiles are filled only when the word fits in the available children. A longer word leaves
        // every tile hidden.
        if (wordlist.Length <= SpellShowWord.transform.childCount)
        {
            for (int i = 0; i < wordlist.Length; i++)
            {
                Transform child = SpellShowWord.transform.GetChild(i);
                child.gameObject.SetActive(true);
                WordCookItem item = child.GetComponent<WordCookItem>();
                if (item == null)
                {
                    item = child.gameObject.AddComponent<WordCookItem>();
                }
                item.SetInfo(wordlist[i], this);
            }
        }
    }

    /// <summary>
    /// Words of up to five letters use the single SelectWord row. Longer words split the shuffled
    /// letters: indexes 0 to 4 go into SelectWord1 and the rest into SelectWord2 at index i - 5.
    /// For example, a 7-letter word puts 5 buttons in the first row and 2 in the second.
    /// </summary>
    void ShowSelectWordData()
    {
        for (int i = 0; i < SpellSelectWord.transform.childCount; i++)
        {
            SpellSelectWord.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < SpellSelectWord1.transform.childCount; i++)
        {
            SpellSelectWord1.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < SpellSelectWord2.transform.childCount; i++)
        {
            SpellSelectWord2.transform.GetChild(i).gameObject.SetActive(false);
        }

        GetWordWordList();
        if (GetWordLength() > 5)
        {
            SpellSelectWord.SetActive(false);
            SpellSelectWord1.SetActive(true);
            SpellSelectWord2.SetActive(true);
            for (int i = 0; i < tempList.Count; i++)
            {
                if (i <= 4)
                {
                    Transform child = SpellSelectWord1.transform.GetChild(i);
                    WordSelectItem item = child.GetComponent<WordSelectItem>();
                    if (item == null)
                    {
                        item = child.gameObject.AddComponent<WordSelectItem>();
                    }
                    item.SetInfo(tempList[i], this);
                    child.gameObject.SetActive(true);
                }
                else
                {
                    Transform child = SpellSelectWord2.transform.GetChild(i - 5);
                    WordSelectItem item = child.GetComponent<WordSelectItem>();
                    if (item == null)
                    {
                        item = child.gameObject.AddComponent<WordSelectItem>();
                    }
                    item.SetInfo(tempList[i], this);
                    child.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            SpellSelectWord.SetActive(true);
            SpellSelectWord1.SetActive(false);
            SpellSelectWord2.SetActive(false);
            for (int i = 0; i < tempList.Count; i++)
            {
                Transform child = SpellSelectWord.transform.GetChild(i);
                WordSelectItem item = child.GetComponent<WordSelectItem>();
                if (item == null)
                {
                    item = child.gameObject.AddComponent<WordSelectItem>();
                }
                item.SetInfo(tempList[i], this);
                child.gameObject.SetActive(true);
            }
        }
    }

    void GetWordWordList()
    {
        curWordList.Clear();
        tempList.Clear();
        for (int i = 0; i < CurWord.ToCharArray().Length; i++)
        {
            curWordList.Add(CurWord.ToCharArray()[i]);
        }

        GetRandom();
    }

    /// <summary>
    /// Builds a random order by moving one randomly chosen letter at a time from curWordList to
    /// tempList until the source is empty, recursing once per letter. Remove drops the first equal
    /// character, so with repeated letters the result still holds every letter exactly once.
    /// </summary>
    void GetRandom()
    {
        if (curWordList.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, curWordList.Count);
            tempList.Add(curWordList[random]);
            curWordList.Remove(curWordList[random]);
            GetRandom();
        }
    }

    public int GetWordLength()
    {
        return CurWord.ToCharArray().Length;
    }

    /// <summary>
    /// A pick is right only if it equals the letter at CurWordIndex. A right pick reveals that tile
    /// and advances the index, and reaching the word length starts SpellWordEnd. Once the index is
    /// at the end, every pick counts as wrong. A score event is sent for every pick, right or
    /// wrong, carrying the elapsed time and the word length as the total.
    /// </summary>
    public bool GetSelectResult(char word)
    {
        bool isright = false;
        bool isend = false;
        char[] wordlist = CurWord.ToCharArray();
        if (CurWordIndex < wordlist.Length)
        {
            if (wordlist[CurWordIndex] == word)
            {
                isright = true;
                GetCookItemState(CurWordIndex);
                CurWordIndex++;
                if (CurWordIndex >= wordlist.Length)
                {
                    DebugLogManager.DebugInfo("当前拼单词完成");
                    isend = true;
                    SpellWordEnd();
                }
            }
            else
            {
                isright = false;
            }
        }

        //字词游戏暂时上传整体分
        float durationTime = Time.time - mScoreStartTime;
        int total_score = wordlist.Length;
        ARReadController.Instance.DispatchScoreEvent(ScoreType.SpellWord.ToString(), durationTime, isright, total_score.ToString());

        StartCoroutine(PlayAudio(word, isright, isend));

        return isright;
    }

    /// <summary>
    /// A right letter plays that letter's clip, found by appending the character to SPELLWORDAUDIO.
    /// When the word is finished, the "right" clip follows after waiting AudioLengh seconds. A
    /// wrong pick plays "wrong".
    /// </summary>
    IEnumerator PlayAudio(char word, bool isRight, bool isend = false)
    {
        if (isRight)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio(GlobalVars.SPELLWORDAUDIO + word);
            yield return new WaitForSeconds(SingletonMonoBehaviour<AudioManager>.Instance.AudioLengh());
            if (isend)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio(GlobalVars.SPELLWORDAUDIO + "right");
                isend = false;
            }
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio(GlobalVars.SPELLWORDAUDIO + "wrong");
        }
    }

    public void GetCookItemState(int index)
    {
        WordCookItem item = SpellShowWord.transform.GetChild(index).GetComponent<WordCookItem>();
        if (item != null)
        {
            item.ShowWord();
        }
    }

    /// <summary>
    /// The grid layout is disabled so it no longer sets the tiles' positions, letting the DOTween
    /// moves in CookEffectDeal take effect.
    /// </summary>
    public void SpellWordEnd()
    {
        SpellBoxBG.SetActive(false);
        BoxOutObj.SetActive(true);
        BoxBGBottomObj.SetActive(true);
        SpellShowWord.GetComponent<GridLayoutGroup>().enabled = false;
        StartCoroutine(CookEffectDeal(0));
    }

    /// <summary>
    /// Starts each tile's half-second move into the box and its shrink, then 0.1 s later starts the
    /// same for the next tile. The tweens overlap: a 4-letter word starts its last tile 0.3 s after
    /// the first. After the last tile starts, the word's audio is played, and the wait uses the
    /// clip length the player returns.
    /// </summary>
    IEnumerator CookEffectDeal(int i)
    {
        Transform t = SpellShowWord.transform.GetChild(i);
        t.DOMove(BoxOutObj.transform.position, 0.5f);//到达点
        t.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);//缩小
        yield return new WaitForSeconds(0.1f);
        i++;
        if (i < GetWordLength())
        {
            StartCoroutine(CookEffectDeal(i));
        }
        else
        {
            //播放语音
            ARPagesController.Instance.PlayAudio(wordaudio, (AudioClip audioClip) =>
            {
                StartCoroutine(WaitAudioEnd(audioClip.length));
            });
        }
    }

    /// <summary>
    /// Waits for the word audio to finish, then tweens the lid onto the box and allows one second
    /// before closing the panel. The callback runs only after the panel is closed.
    /// </summary>
    IEnumerator WaitAudioEnd(float time)
    {
        yield return new WaitForSeconds(time);
        DebugLogManager.DebugInfo("全部装入盒子中----准备进入下一题");
        BoxBGTop.transform.DOMove(BoxOutObj.transform.position, 0.5f);
        BoxBGTop.transform.DORotate(Vector3.zero, 0.5f);

        yield return new WaitForSeconds(1f);
        Singleton<PanelManager>.Instance.ClosePanel(PanelIndex.SpellWordView);
        if (CallBack != null)
        {
            CallBack();
        }
    }
}
