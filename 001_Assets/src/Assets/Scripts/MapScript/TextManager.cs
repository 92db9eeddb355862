using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the Text on its object.
/// </summary>
public class TextManager : MonoBehaviour {
    private Text text;

    public void SetInfo(string info) {
        if (text == null) {
            text = GetComponent<Text>();
        }
        text.text = info;
    }
}
