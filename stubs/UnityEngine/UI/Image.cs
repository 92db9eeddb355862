// Stand-in of UnityEngine.UI.Image: a sprite shown on the UI, with fill settings (state only).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private bool m_PreserveAspect;
        [System.NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        /// <summary>
        /// Always false here, while Unity reports true when the sprite has a nonzero border.
        /// </summary>
        public bool hasBorder { get { return false; } }

        public override Texture mainTexture {
            get {
                Sprite s = overrideSprite;
                return s != null ? s.texture : null;
            }
        }

        // Sizes the rectangle to the sprite's pixel size.
        public override void SetNativeSize() {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            // Uses the sprite's rect size as it is, while Unity first divides it by the sprite's
            // pixels per unit over the canvas's reference pixels per unit.
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }
}
