/*
 * Shows one item icon from the NoPassInfo entry at a given index, downloading the image from its
 * prop_icon URL.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BoxEquItemInfo : MonoBehaviour
{
    private Image Icon;
    private bool IsInit = false;

    void Init()
    {
        if (!IsInit)
        {
            Icon = transform.GetComponent<Image>();
            IsInit = true;
        }
    }

    public void SetInfo(int _index)
    {
        Init();
        JObject obj = (JObject)Singleton<MapModel>.Instance.NoPassInfo[_index];
        string iconUrl = obj["prop_icon"].Value<string>();
        // The object is activated before the coroutine starts, because Unity cannot start a
        // coroutine on an inactive GameObject.
        gameObject.SetActive(true);

        StartCoroutine(SingletonMonoBehaviour<WWWManager>.Instance.FastWWW(iconUrl, WWWCallBack));
    }

    void WWWCallBack(WWW www)
    {
        // The icon rect takes the texture's pixel size, so a 64x64 image gives a 64x64 icon.
        Texture2D tex = www.texture;
        this.Icon.rectTransform.sizeDelta = new Vector2(tex.width, tex.height);
        this.Icon.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

    }
}
