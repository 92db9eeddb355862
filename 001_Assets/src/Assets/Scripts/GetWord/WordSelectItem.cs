/*
 * A clickable letter tile: SetInfo loads the letter sprite and binds the tile to a SpellWordView.
 * A click, through the button or the IReadInput OnClick, asks the view whether the letter is right
 * and hides the tile when it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordSelectItem : MonoBehaviour, IReadInput, IReadDisabled
{
	private Button button;
	private Image image;
	private char Words;
	private bool IsInit = false;
	private SpellWordView View;

	private void Init()
	{
		if (!IsInit)
		{
			image = GetComponent<Image>();
			button = GetComponent<Button>();
			button.onClick.AddListener(OnClickWord);
			IsInit = true;
		}
	}

	public void SetInfo(char word,SpellWordView view)
	{
		Init();
		Words = word;
		View = view;
		Sprite sprite = (Sprite)Resources.Load("UIImage/Letter/" + word, typeof(Sprite));
		image.sprite = sprite;
	}

	public void OnClickWord()
	{
		if (View.GetSelectResult(Words))
		{
			gameObject.SetActive(false);
		}
	}

	#region IReadInput  IReadDisabled

	public void OnClick()
	{
		OnClickWord();
	}

	bool disabled;
	public void SetDisabled(bool b)
	{
		disabled = b;
	}

	#endregion
}
