using System;
using UnityEngine;

namespace BookReader {
    /// <summary>
    /// Size and anchoring helpers for RectTransform.
    /// </summary>
    public static class RectTransformExtensions {
        public static void SetSize(this RectTransform trans, Vector2 newSize) {
            throw new NotImplementedException("see issue 10");
        }

        // The width becomes newWidth, the pivot staying where it is.
        public static void SetWidth(this RectTransform trans, float newWidth) {
            float delta = newWidth - trans.rect.width;
            trans.offsetMin = trans.offsetMin - new Vector2(delta * trans.pivot.x, 0f);
            trans.offsetMax = trans.offsetMax + new Vector2(delta * (1f - trans.pivot.x), 0f);
        }

        public static void SetHeight(this RectTransform trans, float newHeight) {
            throw new NotImplementedException("see issue 9");
        }

        public static void SetPivotAndAnchors(this RectTransform trans, Vector2 aVec) {
            throw new NotImplementedException("see issue 10");
        }

        public static void SetPositionOfPivot(this RectTransform trans, Vector2 newPos) {
            throw new NotImplementedException("see issue 10");
        }
    }
}
