/*
 * Provides shortcuts that open the settings and channel panels, and loads the user's avatar from
 * GlobalVars.UserDatas.Avatar into a given Image and an optional CircleImage. ShowHeadIcon stores
 * both targets in fields that WWWCallBack reads later, so the callback writes into whichever
 * targets the latest ShowHeadIcon call stored. IsMain selects the 135 or 150 frame size.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System.IO;
using LitJson;

public class FamilySetModel : Singleton<FamilySetModel>
{
    public int ProtectEyeModel;
    public float CacheSize;
    public bool MagicState;

    private Image Img;
    private CircleImage CImg;
    public bool IsMainEnter = true;
    private float FrameWidth = 150;
    private float FrameHeight = 150;

    private float MainFrameWidth = 135;
    private float MainFrameHeight = 135;

    public bool IsMain;

    public Sprite CurServerHead;


    public void OpenNetworkSet()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPanelID.FamilySetView);
        FamilySetView _FamilySetView = ResManager.GetInstance().GetCompentForID<FamilySetView>((int)UIPanelID.FamilySetView);
        _FamilySetView.OnClickDownloadSet();
    }

    /// <summary>
    /// The optional callback is passed, together with true, to SetEnter on the channel view.
    /// </summary>
    public void OpenChannelSet(System.Action call = null)
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPanelID.FamilyChannelView);
        FamilyChannelView _FamilyChannelView = ResManager.GetInstance().GetCompentForID<FamilyChannelView>((int)UIPanelID.FamilyChannelView);
        _FamilyChannelView.SetEnter(true,call);
    }


    /// <summary>
    /// An empty avatar string clears CurServerHead and returns null without loading anything.
    /// DubbingModel.UserIcon receives whatever sprite Img holds when that assignment runs.
    /// </summary>
    public Image ShowHeadIcon(Image img, CircleImage cimg = null)
    {
        CImg = cimg;
        Img = img;
        Debug.Log("当前头像URL=="+GlobalVars.UserDatas.Avatar);
        if (string.IsNullOrEmpty(GlobalVars.UserDatas.Avatar))
        {
            CurServerHead = null;
            return null;
        }
        LoadIcon(GlobalVars.UserDatas.Avatar);
        Singleton<DubbingModel>.Instance.UserIcon = Img.sprite;
        return Img;
    }

    private void LoadIcon(string url)
    {
        Debug.Log("封面地址=" + url);
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(url, Img,null,WWWCallBack);
    }

    /// <summary>
    /// Resizes Img to the texture, wraps the texture in a centre-pivot sprite that is kept as
    /// CurServerHead, then passes Img to ImageEffectManager with the frame size and hides it. When
    /// a CircleImage was given, that image receives the sprite and is shown at the same frame size
    /// instead.
    /// </summary>
    private void WWWCallBack(WWW www)
    {
        Texture2D _texture = www.texture;
        Img.rectTransform.sizeDelta = new Vector2(_texture.width, _texture.height);
        Sprite _sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
        Img.sprite = _sprite;
        CurServerHead = _sprite;

        if (IsMain)
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Img, MainFrameWidth, MainFrameHeight);
        }
        else
        {
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Img, FrameWidth, FrameHeight);
        }

        Img.gameObject.SetActive(false);

        if (CImg != null)
        {
            CImg.sprite = Img.sprite;
        }
        // Without a CircleImage, the method ends here and Img stays hidden.
        if (CImg == null)
        {
            return;
        }
        CImg.gameObject.SetActive(true);

        if (IsMain)
        {
            CImg.rectTransform.sizeDelta = new Vector2(MainFrameWidth, MainFrameHeight);
        }
        else
        {
            CImg.rectTransform.sizeDelta = new Vector2(FrameWidth, FrameHeight);
        }
    }


    public void EnterCustomer()
    {
        WebPageController.Instance.OpenURL(GlobalVars.CUSTOMERSERVICEURL);
    }

}
