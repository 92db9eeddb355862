/*
 * Fills one row of the passed-books grid from entry i of MapModel.Instance.PassInfo. It shows the
 * book name through TextManager and the page count, hiding the page label when page_no is 0. It
 * then starts a thumbnail download. The download result is applied only if the row still wants the
 * same thumb, so a reused row never shows an earlier row's image.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
public class MapPassItemInfo : UILoopGridItem
{
	private Image Icon;
	private Text Name;
	private Text Page;
	private bool IsInit;
	int Index;
	string Thumb;

    TextManager textManager;

	/// <summary>
	/// Looks up the child widgets by name once. Both UpdateItem and UpdateData call it, since
	/// either may run first.
	/// </summary>
	void Init()
	{
		if(!IsInit)
		{
			Icon = transform.Find("Icon").GetComponent<Image>();
			Name = transform.Find("Name").GetComponent<Text>();
            Page = transform.Find("Page").GetComponent<Text>();
			textManager = Name.GetComponent<TextManager> ();
			IsInit = true;
		}
	}

    public override void UpdateItem(int _index, GameObject _item)
    {
        Init();
        Index = _index;
        UpdateData(_index);
    }

	public void UpdateData(int i)
	{
		Init ();
		JObject json = (JObject)MapModel.Instance.PassInfo[i];
        textManager.SetInfo(json["book_name"].Value<string>());
		string thumb = json["thumb"].Value<string>();
		Thumb = thumb;
        if (json["page_no"].Value<int>() == 0)
        {
            Page.gameObject.SetActive(false);
        }
        else
        {
            Page.gameObject.SetActive(true);
            Page.text = json["page_no"].Value<string>()+"页";
        }
		// The lambda compares the captured URL with the field Thumb, which a later UpdateData may
		// have changed.
		StartCoroutine(WWWManager.Instance.FastWWW (thumb,www => { if (thumb == Thumb) WWWCallBack(www); }));

	}

	void WWWCallBack(WWW www)
	{
		Texture2D texturePic = www.texture;
		// The icon takes the texture's pixel size, not a fixed box.
		Icon.rectTransform.sizeDelta = new Vector2(texturePic.width,texturePic.height);
		Sprite sprite = Sprite.Create (texturePic, new Rect (0, 0, texturePic.width, texturePic.height), new Vector2(0.5f, 0.5f));
		Icon.sprite = sprite;
	}


}
