using System;
using UnityEngine;

// The UI canvas's size, for views that lay themselves out by it.
public class CanvasSizeManager : SingletonMonoBehaviour<CanvasSizeManager> {

    public void Init() {
        throw new NotImplementedException("see issue 3");
    }

    public float GetCanvasWidth() {
        throw new NotImplementedException("see issue 3");
    }

    public float GetCanvasHeight() {
        throw new NotImplementedException("see issue 3");
    }
}
