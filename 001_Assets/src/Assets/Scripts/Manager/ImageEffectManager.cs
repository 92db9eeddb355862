using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places images by their anchor string (center) and plays the effect strings that reader nodes and views pass.
/// </summary>
public class ImageEffectManager : SingletonMonoBehaviour<ImageEffectManager> {
    //the effect running last (callers add OnComplete or Kill it)
    public Sequence sequence;

    public void GetCenterData(string center, RectTransform rect, float x = 0, float y = 0) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetImageEffect(string effect) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetImageEffect(Image image, string effect) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetImage(Image image) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetImageData(Image image) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetImageData(Image image, float width, float height) {
        throw new NotImplementedException("see issue 3");
    }

    public void GetImageScaleData(Image image, float width, float height) {
        throw new NotImplementedException("see issue 3");
    }

    public bool IsContainsScale(string effect) {
        throw new NotImplementedException("see issue 3");
    }

    public void EffectDataAnalysis(string effect) {
        throw new NotImplementedException("see issue 3");
    }
}
