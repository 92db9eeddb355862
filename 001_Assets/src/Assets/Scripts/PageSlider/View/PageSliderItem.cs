/*
 * Thumbnail button for one page in the page slider: it builds a local file path to the page image,
 * asks LoadIconManager to load it, and turns the loaded texture into the icon sprite. Clicking it
 * opens that page unless it is already the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
public class PageSliderItem : MonoBehaviour
{
    private Image FrameIcon;
    private Image Icon;
    private bool IsInit = false;
    private int PageIndex;
    private Button PageItemBtn;
    private string IconURL;

    void Init()
    {
        if (!IsInit)
        {
            FrameIcon = transform.GetComponent<Image>();
            Icon = transform.Find("Icon").GetComponent<Image>();
            PageItemBtn = transform.GetComponent<Button>();
            PageItemBtn.onClick.AddListener(OnClickPageItem);
            IsInit = true;
        }
    }

    public void SetInfo(int pageIndex)
    {
        Init();
        PageIndex = pageIndex;
        string imagename = GlobalVars.currReadBook.GetPageImageName(PageIndex);
        // The path is the package folder followed by bookID/imagename; the local-file prefix is
        // added only when missing.
        IconURL = Path.Combine(FileManager.PackagePath, string.Format("{0}/{1}", GlobalVars.currReadBook.bookID, imagename));
        if (!IconURL.StartsWith(GlobalVars.LOCAL_FILE_STARTWITH)) IconURL = GlobalVars.LOCAL_FILE_STARTWITH + IconURL;
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(IconURL, Icon, FrameIcon, WWWCallBack);
    }

    

    //触发Item的点击事件
    private void OnClickPageItem()
    {
        // Clicking the page already shown does nothing.
        if (ARPagesController.Instance.currPageIndex != PageIndex)
        {
            ARPagesController.Instance.ReadPage(PageIndex, true);
        }

    }

    private void WWWCallBack(WWW www)
    {
        Texture2D tex2d;
        tex2d = www.texture;
        // The icon is first sized to the texture's pixel size and then passed to
        // ImageEffectManager along with the frame's size.
        Icon.rectTransform.sizeDelta = new Vector2(tex2d.width, tex2d.height);
        Sprite sp = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
        Icon.sprite = sp;
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, FrameIcon.rectTransform.sizeDelta.x, FrameIcon.rectTransform.sizeDelta.y);
        Icon.gameObject.SetActive(true);
    }
}
