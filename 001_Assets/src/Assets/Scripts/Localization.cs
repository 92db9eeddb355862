using System;

// The app's language: sent to the server with every request, chosen in the family settings.
public class Localization : Singleton<Localization> {

    public const string CHINESE = "cn";
    public const string ENGLISH = "en";

    public string CurrentLanguage {
        get { throw new NotImplementedException("see issue 3"); }
        set { throw new NotImplementedException("see issue 3"); }
    }
}
