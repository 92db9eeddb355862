/*
 * Loading screen view that shows the cover of the book being downloaded, a progress bar with a
 * text label, and an arrow that turns with progress. The cover comes from one of three sources:
 * the sprite kept in DownloadModel when the view is enabled with more than one book listed, a
 * server URL, or the local cover of GlobalVars.BookId. The last two both finish in WWWCallBack.
 * Disabling hides the cover and turns the arrow back to its start angle.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DownLoadView : MonoBehaviour
{
    private Image BookIcon;//封面 
    private Text Desc;//介绍
    private Image ProcessIcon;//进度条
    private Text ProcessText;//进度
    private Image DirctionIcon;//箭头 


    private float FrameWidth = 400;
    private float FrameHeight = 400;
    /// <summary>
    /// Arrow angle in degrees at zero progress.
    /// </summary>
    private float InitDirctionZ = 40.5f;
    private void Awake()
    {
        BookIcon = transform.Find("BookIcon").GetComponent<Image>();
        Desc = transform.Find("Desc").GetComponent<Text>();
        ProcessIcon = transform.Find("ProcessBG/ProcessIcon").GetComponent<Image>();
        ProcessText = transform.Find("ProcessBG/Process").GetComponent<Text>();
        DirctionIcon = transform.Find("ProcessBG/DirectionIcon").GetComponent<Image>();
    }

    private void OnEnable()
    {
        // With one book or fewer, no stored cover is shown here, and the cover must come through
        // LoadIcon(string) or LoadLocalIcon.
        if (GlobalVars.bookList.Count > 1)
        {
            LoadIcon(Singleton<DownloadModel>.Instance.CurDownloadIcon);
        }
    }

    private void OnDisable()
    {
        BookIcon.gameObject.SetActive(false);
        GetDirection(0);
    }

    /// <summary>
    /// 进度信息
    /// </summary>
    /// <param name="msg"></param>
    public void ShowProgressMsg(string msg)
    {
        ProcessText.text = msg;
    }

    /// <summary>
    /// 进度条
    /// </summary>
    /// <param name="progress"></param>
    public void ShowProgress(float progress)
    {
        ProcessIcon.fillAmount = progress;
        // Reads fillAmount back, so the arrow follows the value actually applied to the bar.
        GetDirection(ProcessIcon.fillAmount);
    }

    /// <summary>
    /// 显示介绍
    /// </summary>
    /// <param name="msg"></param>
    public void ShowDescInfo(string msg)
    {
        Desc.text = msg;
    }


    /// <summary>
    /// 显示当前下载的封面
    /// </summary>
    /// <param name="sprite"></param>
    private void LoadIcon(Sprite sprite)
    {
        BookIcon.sprite = sprite;
        // Sizes the image from the texture size stored in DownloadModel before fitting it into the
        // 400 by 400 frame.
        BookIcon.rectTransform.sizeDelta = Singleton<DownloadModel>.Instance.TextureSize;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BookIcon, FrameWidth, FrameHeight);
        BookIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// 加载服务器的课程封面
    /// </summary>
    /// <param name="url"></param>
    public void LoadIcon(string url)
    {
        Debug.Log("封面地址="+url);
        Debug.Log("加载服务器书封面==========="+url);
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(url,BookIcon,null, WWWCallBack);
    }
    /// <summary>
    /// 加载本地封面图
    /// </summary>
    public void LoadLocalIcon()
    {
        Debug.Log("加载本地书封面==========="+GlobalVars.BookId);
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetLoacalCover(GlobalVars.BookId, BookIcon, null, WWWCallBack);
    }



    private void WWWCallBack(WWW www)
    {
        var texture = www.texture;
        BookIcon.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        BookIcon.sprite = sprite;

        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(BookIcon, FrameWidth, FrameHeight);
        BookIcon.gameObject.SetActive(true);
        // Publishes the loaded cover image to LoadingModel.
        Singleton<LoadingModel>.Instance.BookIcon = BookIcon;
    }

    private void GetDirection(float value)
    {
        // The Z angle is 40.5 minus progress times 360: 0 gives 40.5, 0.5 gives -139.5 and 1 gives
        // -319.5, one full turn over the bar.
        DirctionIcon.rectTransform.localRotation = Quaternion.Euler(DirctionIcon.rectTransform.localRotation.x, DirctionIcon.rectTransform.localRotation.y, InitDirctionZ - value * 360);
    }
}
