// Stand-in of UnityEngine.UI.Selectable: the interactable flag shared by buttons, toggles, sliders and input fields (CanvasGroups above can switch it off).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        // Interactable, and no enabled CanvasGroup on this object or above (up to one that ignores its parents) forbids it.
        public virtual bool IsInteractable() {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent) {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }
}
