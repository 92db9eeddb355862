using UnityEngine;

/// <summary>
/// The UI canvas's size in canvas units, for views that lay themselves out by it: the screen's size divided by
/// the canvas's scale factor (what a screen-space canvas measures), read again by each Init.
/// </summary>
public class CanvasSizeManager : SingletonMonoBehaviour<CanvasSizeManager> {

    private float width;
    private float height;
    private bool isInit;

    public void Init() {
        Canvas canvas = FindObjectOfType<Canvas>();
        float scale = canvas != null && canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f;
        width = Screen.width / scale;
        height = Screen.height / scale;
        isInit = true;
    }

    public float GetCanvasWidth() {
        if (!isInit) {
            Init();
        }
        return width;
    }

    public float GetCanvasHeight() {
        if (!isInit) {
            Init();
        }
        return height;
    }
}
