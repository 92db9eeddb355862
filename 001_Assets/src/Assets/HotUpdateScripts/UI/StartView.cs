using System;
using UnityEngine;

// The start scene's view: version check, then the user's login state.
public class StartView : SingletonMonoBehaviour<StartView> {

    public void CheckUserInfo() {
        throw new NotImplementedException("see issue 5");
    }
}
