/*
 * Fills one recommended-book slot from a JSON entry: SetInfo stores the buy link, thumbnail URL
 * and book id, then downloads the thumbnail through WWWManager, and WWWCallBack turns it into the
 * icon sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class RecommendBookItemInfo : MonoBehaviour
{
    private Image Icon;
    private Button IconButton;
    private bool IsInit;
    private Vector2 InitIconSize;

    private string htmlUrl;   //图书购买地址
    private string IconUrl;  //图标链接
    private string BookId;   //图书id

    /// <summary>
    /// Runs once per object, so repeated SetInfo calls don't add the click listener again, and
    /// InitIconSize keeps the size the icon had before any download.
    /// </summary>
    private void Init()
    {
        if (!IsInit)
        {
            Icon = transform.Find("Icon").GetComponent<Image>();
            IconButton = Icon.GetComponent<Button>();
            InitIconSize = Icon.GetComponent<RectTransform>().sizeDelta;

            IconButton.onClick.AddListener(OnClickIcon);
            IsInit = true;
        }
    }

    public void SetInfo(JObject jObj)
    {
        Init();
        htmlUrl = jObj["buy_url"].Value<string>();
        IconUrl = jObj["thumb"].Value<string>();
        BookId = jObj["book_id"].Value<string>();
        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(IconUrl, WWWCallBack));
    }

    private void OnClickIcon()
    {
    }

    private void WWWCallBack(WWW www)
    {
        Texture2D tex2D = www.texture;
        Icon.rectTransform.sizeDelta = new Vector2(tex2D.width, tex2D.height);
        Sprite sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));  //设置图片
        Icon.sprite = sprite;
        // Passes the size captured in Init, not the texture size set just above.
        SingletonMonoBehaviour<ImageEffectManager>.Instance.GetImageData(Icon, InitIconSize.x, InitIconSize.y);
    }

}
