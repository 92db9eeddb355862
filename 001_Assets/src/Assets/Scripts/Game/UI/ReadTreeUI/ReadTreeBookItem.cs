using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// A leaf of the read tree (panel 47): one book read, shown by its cover ("Icon"), which stays hidden until
/// the cover has loaded. The read-tree reply's book fields: book_id, book_cover.
/// </summary>
public class ReadTreeBookItem : MonoBehaviour {

    private Image BookIcon;
    private bool IsInit = false;

    private void Init() {
        if (!IsInit) {
            BookIcon = transform.Find("Icon").GetComponent<Image>();
            IsInit = true;
        }
    }

    /// <summary>
    /// Shows the book (from the read-tree reply) as a leaf of the tree.
    /// </summary>
    public void SetInfo(JObject book, ReadTreeView view) {
        Init();
        BookIcon.sprite = null;
        BookIcon.gameObject.SetActive(false);
        SingletonMonoBehaviour<LoadIconManager>.Instance.GetServerCover(book.Value<string>("book_cover"), BookIcon, null, WWWCallBack);
    }

    private void WWWCallBack(WWW www) {
        Texture2D texture = www.texture;
        BookIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        BookIcon.gameObject.SetActive(true);
    }
}
