/*
 * Describes a card picture: OnInit loads the sprite from src through a callback, and Create builds
 * a new FallCard with its own UI image sized to the sprite texture and pivoted and anchored at
 * zero.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;

namespace BookReader {
public class FallCard : Node {
	public string src;
	public Sprite sprite;
	public Image image = null;
	public string audio;

	public override void OnInit () {
		ARReadController.Instance.LoadSprite (src, true, delegate (Sprite spr) {
			DebugLogManager.DebugInfo ("FallCard load image success " + tag);
			sprite = spr;
		});
	}

	/// <summary>
	/// Reads sprite and its texture size, so OnInit's load callback must have run first.
	/// </summary>
	public FallCard Create () {
		FallCard target = new FallCard ();
		target.tag = tag;
		target.image = ARReadController.Instance.CreateUIImage ();
		target.image.sprite = sprite;
		target.audio = audio;
		RectTransform rect = target.image.GetComponent<RectTransform> ();
		rect.localScale = Vector3.one;
		rect.sizeDelta = new Vector2 (sprite.texture.width, sprite.texture.height);
		rect.SetPivotAndAnchors(Vector2.zero);
		return target;
	}

}
}
