using UnityEngine;

// The app's language: sent to the server with every request, chosen in the family settings (kept across starts).
public class Localization : Singleton<Localization> {

    public const string CHINESE = "cn";
    public const string ENGLISH = "en";

    public string CurrentLanguage {
        get { return PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : CHINESE; }
        set { PlayerPrefs.SetString("Language", value); }
    }
}
