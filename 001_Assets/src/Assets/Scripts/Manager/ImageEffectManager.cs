using System;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places images by their anchor string (center) and plays the effect strings that reader nodes and views pass.
/// An effect string is one or more parts joined by '&amp;' that play together, each "type,value,seconds":
///   S,x/y/z,s  scales to x/y/z;   P,x/y/z,s  moves to the local position x/y/z;
///   A,alpha,s  fades to alpha (from the other end: a fade in starts transparent, a fade out opaque).
/// A loop ("a|b") is split by its callers, which play each half through EffectDataAnalysis.
/// </summary>
public class ImageEffectManager : SingletonMonoBehaviour<ImageEffectManager> {
    //the effect running last (callers add OnComplete or Kill it); null when the last effect string held no effect
    public Sequence sequence;

    // the image the next effect plays on (GetImage) and the effect kept for the next image (GetImageEffect(string))
    private Image image;
    private string effect;

    /// <summary>
    /// Places rect by its anchor string and the book's x, y (y grows downwards): letters L/R and T/B pick the
    /// side (anchor and pivot), C or a missing letter the middle, e.g. "C" the centre, "LT" the top-left corner.
    /// No string: the top-left corner, x, y being page coordinates.
    /// </summary>
    public void GetCenterData(string center, RectTransform rect, float x = 0, float y = 0) {
        if (rect == null) {
            return;
        }
        Vector2 anchor = new Vector2(0f, 1f);
        if (!string.IsNullOrEmpty(center)) {
            string c = center.ToUpper();
            anchor.x = c.Contains("L") ? 0f : c.Contains("R") ? 1f : 0.5f;
            anchor.y = c.Contains("T") ? 1f : c.Contains("B") ? 0f : 0.5f;
        }
        rect.anchorMin = anchor;
        rect.anchorMax = anchor;
        rect.pivot = anchor;
        rect.anchoredPosition = new Vector2(x, -y);
    }

    /// <summary>
    /// The effect kept for the next image (GetImageEffect(string)).
    /// </summary>
    public string keptEffect {
        get { return effect; }
    }

    /// <summary>
    /// Keeps effect for the next image handed over by GetImageData(Image) or GetImageScaleData.
    /// </summary>
    public void GetImageEffect(string effect) {
        this.effect = effect;
    }

    /// <summary>
    /// Plays effect on image now.
    /// </summary>
    public void GetImageEffect(Image image, string effect) {
        GetImage(image);
        EffectDataAnalysis(effect);
    }

    /// <summary>
    /// Sets the image the next EffectDataAnalysis plays on.
    /// </summary>
    public void GetImage(Image image) {
        this.image = image;
    }

    /// <summary>
    /// Plays the effect kept by GetImageEffect(string) on image.
    /// </summary>
    public void GetImageData(Image image) {
        GetImage(image);
        EffectDataAnalysis(effect);
    }

    /// <summary>
    /// Sizes image to fit inside width x height, keeping the picture's proportions (its sprite's size, else its
    /// current size). A size of 0 stands for the canvas, which the picture then covers (a background).
    /// </summary>
    public void GetImageData(Image image, float width, float height) {
        if (image == null) {
            return;
        }
        float k = FitScale(image, width, height);
        image.rectTransform.sizeDelta = NativeSize(image) * k;
    }

    /// <summary>
    /// Plays the effect kept by GetImageEffect(string) on image, its scales taken relative to the scale that fits
    /// the image inside width x height.
    /// </summary>
    public void GetImageScaleData(Image image, float width, float height) {
        if (image == null) {
            return;
        }
        Vector2 size = image.rectTransform.sizeDelta;
        float k = 1f;
        if (size.x > 0f && size.y > 0f && width > 0f && height > 0f) {
            k = Mathf.Min(width / size.x, height / size.y);
        }
        GetImage(image);
        Play(effect, k);
    }

    /// <summary>
    /// Whether the effect string has a scale part (callers then start the image at scale 0).
    /// </summary>
    public bool IsContainsScale(string effect) {
        if (string.IsNullOrEmpty(effect)) {
            return false;
        }
        foreach (string part in effect.Split('&')) {
            if (part.Trim().StartsWith("S,", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the effect string on the image set by GetImage; sequence is the new effect (null when none).
    /// </summary>
    public void EffectDataAnalysis(string effect) {
        Play(effect, 1f);
    }

    private void Play(string effect, float scaleFactor) {
        sequence = null;
        if (string.IsNullOrEmpty(effect) || image == null) {
            return;
        }
        Sequence s = null;
        foreach (string part in effect.Split('&')) {
            Tween t = PartTween(part.Trim(), scaleFactor);
            if (t == null) {
                continue;
            }
            if (s == null) {
                s = DOTween.Sequence();
                s.Append(t);
            } else {
                s.Join(t);
            }
        }
        sequence = s;
    }

    // one "type,value,seconds" part as a tween on the image; null (and a log) when it cannot be read
    private Tween PartTween(string part, float scaleFactor) {
        string[] data = part.Split(',');
        float seconds;
        if (data.Length < 3 || !TryFloat(data[2], out seconds)) {
            DebugLogManager.DebugInfo("ImageEffect: cannot read \"" + part + "\"");
            return null;
        }
        RectTransform rect = image.rectTransform;
        switch (data[0].Trim().ToUpper()) {
            case "S": {
                Vector3 v;
                if (!TryVector(data[1], out v)) break;
                return rect.DOScale(v * scaleFactor, seconds);
            }
            case "P": {
                Vector3 v;
                if (!TryVector(data[1], out v)) break;
                return rect.DOLocalMove(v, seconds);
            }
            case "A": {
                float alpha;
                if (!TryFloat(data[1], out alpha)) break;
                Color c = image.color;
                c.a = alpha > 0.5f ? 0f : 1f;
                image.color = c;
                return image.DOFade(alpha, seconds);
            }
        }
        DebugLogManager.DebugInfo("ImageEffect: cannot read \"" + part + "\"");
        return null;
    }

    private static bool TryFloat(string s, out float f) {
        return float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f);
    }

    // "x/y/z" (a single number scales all three)
    private static bool TryVector(string s, out Vector3 v) {
        v = Vector3.zero;
        string[] xyz = s.Split('/');
        float[] f = new float[3];
        for (int i = 0; i < 3; i++) {
            if (!TryFloat(xyz[Math.Min(i, xyz.Length - 1)], out f[i])) {
                return false;
            }
        }
        v = new Vector3(f[0], f[1], f[2]);
        return true;
    }

    // the picture's own size: its sprite's, else the size the image has
    private static Vector2 NativeSize(Image image) {
        if (image.sprite != null && image.sprite.rect.width > 0f && image.sprite.rect.height > 0f) {
            return new Vector2(image.sprite.rect.width, image.sprite.rect.height);
        }
        return image.rectTransform.sizeDelta;
    }

    // the factor that fits the picture inside width x height, or covers the canvas when a size is 0
    private static float FitScale(Image image, float width, float height) {
        Vector2 size = NativeSize(image);
        if (size.x <= 0f || size.y <= 0f) {
            return 1f;
        }
        if (width <= 0f || height <= 0f) {
            CanvasSizeManager canvas = SingletonMonoBehaviour<CanvasSizeManager>.Instance;
            return Mathf.Max(canvas.GetCanvasWidth() / size.x, canvas.GetCanvasHeight() / size.y);
        }
        return Mathf.Min(width / size.x, height / size.y);
    }
}
