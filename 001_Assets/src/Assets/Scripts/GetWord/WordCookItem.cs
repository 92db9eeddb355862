/*
 * One letter slot in a spelling exercise: SetInfo shows the letter's background sprite, and
 * ShowWord swaps in the letter sprite. Both sprites are loaded from Resources by the char itself.
 * The slot size depends on the word length of the owning SpellWordView.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordCookItem : MonoBehaviour
{
	private Image image;
	private Image showImage;
	private char Words;
	private bool IsInit = false;
	private Vector2 NeedWordInitSize;
	private Vector2 ShowWordInitSize;
	private SpellWordView View;


	/// <summary>
	/// Caches the children and their starting sizes once, so later resizes start from the prefab
	/// sizes.
	/// </summary>
	private void Init()
	{
		if (!IsInit)
		{
			image = transform.Find("NeedWord").GetComponent<Image>();
			showImage = transform.Find("ShowWord").GetComponent<Image>();
			NeedWordInitSize = image.rectTransform.sizeDelta;
			ShowWordInitSize = showImage.rectTransform.sizeDelta;
			IsInit = true;
		}
	}

	public void SetInfo(char word, SpellWordView view)
	{
		Init();
		Words = word;
		View = view;
		image.gameObject.SetActive(true);
		showImage.gameObject.SetActive(false);
		Sprite sprite = (Sprite)Resources.Load("UIImage/LetterBG/" + word, typeof(Sprite));
		image.sprite = sprite;
		ScaleState();
	}

	public void ShowWord()
	{
		Sprite sprite = (Sprite)Resources.Load("UIImage/Letter/" + Words, typeof(Sprite));
		showImage.sprite = sprite;
		image.gameObject.SetActive(false);
		showImage.gameObject.SetActive(true);
	}

	private void  ScaleState()
    {
		// Resetting to the cached sizes first keeps repeated SetInfo calls from shrinking the slot
		// again and again.
		image.rectTransform.sizeDelta = NeedWordInitSize;
		showImage.rectTransform.sizeDelta = ShowWordInitSize;
		if (View.GetWordLength() > 4)
		{
			int count = View.GetWordLength() - 4;
			// Each letter past four removes a tenth of the size: a six-letter word gives count 2
			// and factor 0.8, so a 100-wide slot becomes 80.
			float needWidth = image.rectTransform.sizeDelta.x * (1 - count / 10f);
			float needHeight = image.rectTransform.sizeDelta.y * (1 - count / 10f);

			float showWidth = showImage.rectTransform.sizeDelta.x * (1 - count / 10f);
			float showHeight = showImage.rectTransform.sizeDelta.y * (1 - count / 10f);


			image.rectTransform.sizeDelta = new Vector2(needWidth, needHeight);  

			showImage.rectTransform.sizeDelta = new Vector2(showWidth, showHeight);
		}
		else
		{
			image.rectTransform.sizeDelta = new Vector2(117, 115);
			showImage.rectTransform.sizeDelta = new Vector2(122, 137);
		}
	}
}
