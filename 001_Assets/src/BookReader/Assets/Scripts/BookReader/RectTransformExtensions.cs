using UnityEngine;

namespace BookReader {
    /// <summary>
    /// Size and anchoring helpers for RectTransform.
    /// </summary>
    public static class RectTransformExtensions {
        // The size becomes newSize, the pivot staying where it is.
        public static void SetSize(this RectTransform trans, Vector2 newSize) {
            Vector2 oldSize = trans.rect.size;
            Vector2 delta = newSize - oldSize;
            trans.offsetMin = trans.offsetMin - new Vector2(delta.x * trans.pivot.x, delta.y * trans.pivot.y);
            trans.offsetMax = trans.offsetMax + new Vector2(delta.x * (1f - trans.pivot.x), delta.y * (1f - trans.pivot.y));
        }

        // The width becomes newWidth, the pivot staying where it is.
        public static void SetWidth(this RectTransform trans, float newWidth) {
            float delta = newWidth - trans.rect.width;
            trans.offsetMin = trans.offsetMin - new Vector2(delta * trans.pivot.x, 0f);
            trans.offsetMax = trans.offsetMax + new Vector2(delta * (1f - trans.pivot.x), 0f);
        }

        // The height becomes newHeight, the pivot staying where it is.
        public static void SetHeight(this RectTransform trans, float newHeight) {
            float delta = newHeight - trans.rect.height;
            trans.offsetMin = trans.offsetMin - new Vector2(0f, delta * trans.pivot.y);
            trans.offsetMax = trans.offsetMax + new Vector2(0f, delta * (1f - trans.pivot.y));
        }

        // Pivot and both anchors at aVec (normalized): e.g. (0, 1) places the rect from its parent's top-left corner.
        public static void SetPivotAndAnchors(this RectTransform trans, Vector2 aVec) {
            trans.pivot = aVec;
            trans.anchorMin = aVec;
            trans.anchorMax = aVec;
        }

        // The pivot goes to newPos in the parent's space.
        public static void SetPositionOfPivot(this RectTransform trans, Vector2 newPos) {
            trans.localPosition = new Vector3(newPos.x, newPos.y, trans.localPosition.z);
        }
    }
}
