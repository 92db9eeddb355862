/*
 * Shows the app marker and version on this object's Text component.
 */
using UnityEngine;
using UnityEngine.UI;
public class MainVersion : MonoBehaviour
{
    Text Version;

    void Awake()
    {
        Version = transform.GetComponent<Text>();
        Version.text = GlobalVars.MARK + GlobalVars.APP_VERSION;
    }
}
