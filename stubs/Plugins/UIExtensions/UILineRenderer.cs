// Stand-in of Unity UI Extensions' UILineRenderer: a UI graphic drawing a line through its points (kept as state; nothing is drawn).
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];
        [SerializeField] private float lineThickness = 2f;

        /// <summary>The line's points, in the graphic's local space.</summary>
        public Vector2[] Points {
            get { return m_points; }
            set { m_points = value ?? new Vector2[0]; }
        }

        public float LineThickness {
            get { return lineThickness; }
            set { lineThickness = value; }
        }
    }
}
