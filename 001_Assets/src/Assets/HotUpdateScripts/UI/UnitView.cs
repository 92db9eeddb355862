/*
 * Shows the chapter and lesson titles for a page and keeps the most recently awakened view as a
 * static Instance for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitView : MonoBehaviour
{

    private Text ChapterText;
    private Text LessonText;
    public static UnitView Instance;     //单例
    public bool IsCurChapterLast;

    public string CurChapter;
    private void Awake()
    {
        Instance = this;
        ChapterText = transform.FindChild("ChapterText").GetComponent<Text>();
        LessonText = transform.FindChild("LessonText").GetComponent<Text>();
    }

    public void UpdateInfo(int index)
    {
        // The chapter string is split as "chapter|lesson|flag". Fewer than three parts throws, and
        // bool.Parse throws unless the flag reads True or False. Only the chapter part has &nbsp;
        // turned into spaces.
        string chapter = GlobalVars.currReadBook.GetPageChapter(index);
        string[] splits = chapter.Split('|');
        //修改Chapter显示
        if (splits[0].Contains("&nbsp;")==true)
        {

            //替换所有的&nbsp；为空格
           
            splits[0] = splits[0].Replace("&nbsp;"," ");
        }

        ChapterText.text = splits[0];
        LessonText.text = splits[1];
        IsCurChapterLast = bool.Parse(splits[2]);
        CurChapter = splits[0];
    }
}
