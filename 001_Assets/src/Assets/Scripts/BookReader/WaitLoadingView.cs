/*
 * Loading overlay that spins its Image child at rotateSpeed degrees per second and shows a message
 * with an optional progress slider. Awake finds the Image, Text and Slider children by name, so
 * all three must exist before SetInfo is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitLoadingView : MonoBehaviour
{
	private RectTransform rectComponent;
	private Text Desc;
	private Slider SliderObj;
	public float rotateSpeed = 200f;

	private void Awake()
	{
		rectComponent = transform.Find("Image").GetComponent<RectTransform>();
		Desc = transform.Find("Text").GetComponent<Text>();
		SliderObj = transform.Find("Slider").GetComponent<Slider>();
	}

	public void SetInfo(string str, bool isShowSlider = false, float process = 0)
    {
		Desc.text = str;
		if (isShowSlider)
        {
			SliderObj.gameObject.SetActive(true);
			SliderObj.value = process;
        }
        else
        {
			SliderObj.gameObject.SetActive(false);
		}
	}

    private void Update()
    {
		rectComponent.Rotate(0,0, rotateSpeed * Time.deltaTime);
    }
}
