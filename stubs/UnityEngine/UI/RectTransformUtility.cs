// Stand-in of UnityEngine.RectTransformUtility: maps a screen point onto a RectTransform's plane (Screen Space - Overlay canvas: world units are screen pixels).
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        // The point where the ray through the screen point (looking along +z) meets the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
            worldPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
            Vector3 direction = Vector3.forward;
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(normal, direction);
            if (Mathf.Abs(denom) < 1E-06f) return false;
            float enter = Vector3.Dot(normal, rect.position - origin) / denom;
            if (enter < 0f) return false;
            worldPoint = origin + direction * enter;
            return true;
        }
    }
}
