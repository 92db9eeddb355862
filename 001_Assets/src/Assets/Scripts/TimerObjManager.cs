using System;
using UnityEngine;

// The app-wide timer object; remembers whether the network-error panel is showing.
public class TimerObjManager : MonoBehaviour {

    public bool IsShowNetError;

    public static TimerObjManager Instance {
        get { throw new NotImplementedException("see issue 3"); }
    }
}
