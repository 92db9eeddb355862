using System;
using UnityEngine;
using UnityEngine.UI;

// Loads cover images from the server or the local cache into an Image.
public class LoadIconManager : SingletonMonoBehaviour<LoadIconManager> {

    public void GetServerCover(string url, Image icon, Image frame, Action<WWW> onLoaded) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetLoacalCover(string path, Image icon, Image frame, Action<WWW> onLoaded) {
        throw new NotImplementedException("see issue 3");
    }
}
