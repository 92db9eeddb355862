/*
 * Fills one row of the English achievement list from the entry at its index in
 * EnglishAchievementModel.MsgInfoList. It shows the book name, time and score, picks a rotating
 * background sprite, and turns the entry's word and sentence arrays into text. Init must run
 * before SetItemData, because SetItemData writes to the components that Init looks up.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class EnglishAchievementItem : MonoBehaviour
{

    Image BG;
    GameObject Content;
    Text Title;
    Text Time;
    Text Score;
    Text Word;
    Text Sentence;

    JObject MsgData;
    /// <summary>
    /// Stays -1 until SetItemData assigns the row's position in the model list.
    /// </summary>
    public int mItemDataIndex = -1;
    public void Init()
    {
        Content = transform.FindChild("Content").gameObject;
        BG = Content.transform.FindChild("BG").GetComponent<Image>();
        Title = Content.transform.FindChild("Title").GetComponent<Text>();
        Time = Content.transform.FindChild("Time").GetComponent<Text>();
        Score = Content.transform.FindChild("Score").GetComponent<Text>();
        Word = Content.transform.FindChild("Word").GetComponent<Text>();
        Sentence = Content.transform.FindChild("Sentence").GetComponent<Text>();
    }
    public void SetItemData(ItemData itemData, int itemIndex)
    {
        mItemDataIndex = itemIndex;
        // The index must be below MsgInfoList.Count, because the entry is read straight from the
        // list.
        MsgData = Singleton<EnglishAchievementModel>.Instance.MsgInfoList[mItemDataIndex];

        Title.text = MsgData["book_name"].Value<string>();
        Time.text = MsgData["time"].Value<string>();
        Score.text = MsgData["score"].Value<string>();

        // Backgrounds cycle through three sprites named 1, 2, 0: item 0 loads "1", item 1 loads
        // "2", and item 2 loads "0".
        int index = (itemIndex + 1) % 3;
        BG.sprite = Resources.Load("UIImage/Achievement/" + index, typeof(Sprite)) as Sprite;

        JArray wordArray = MsgData["word"].Value<JArray>();
        JArray sentenceArray = MsgData["sentence"].Value<JArray>();

        // Both texts are cleared first, because the row can be reused and the loops below append
        // to them.
        Word.text = string.Empty;
        Sentence.text = string.Empty;

        for (int i = 0; i < wordArray.Count; i++)
        {
            // Words are joined with spaces and leave a trailing space; sentences get one line
            // each.
            Word.text += wordArray[i].Value<string>() + " ";
        }
        for (int i = 0; i < sentenceArray.Count; i++)
        {
            Sentence.text += sentenceArray[i].Value<string>() + "\n";
        }
    }
}
