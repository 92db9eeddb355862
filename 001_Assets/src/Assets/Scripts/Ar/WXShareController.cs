using System;

// WeChat sharing through the Android side.
public class WXShareController {

    private static WXShareController instance;

    public static WXShareController Instance {
        get {
            if (instance == null) {
                instance = new WXShareController();
            }
            return instance;
        }
    }

    // Shares the page at url (scene: 0 a chat).
    public void ShareURL(string url, int scene) {
        throw new NotImplementedException("see issue 11");
    }
}
