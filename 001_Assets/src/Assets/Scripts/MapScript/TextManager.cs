using System;
using UnityEngine;

/// <summary>
/// Sets the Text on its object.
/// </summary>
public class TextManager : MonoBehaviour {
    public void SetInfo(string text) {
        throw new NotImplementedException("see issue 13");
    }
}
