// Stand-in of UnityEngine.EventSystems.UIBehaviour and EventSystem (EventSystem.current is the last enabled one; it keeps the selected object).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_Selected;

        public static EventSystem current { get => s_Current != null ? s_Current : null; set => s_Current = value; }
        public GameObject currentSelectedGameObject => m_Selected != null ? m_Selected : null;
        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);
        /// <summary>
        /// This stub only stores the object. Unity also sends deselect and select events to the old
        /// and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            alreadySelecting = true;
            m_Selected = selected;
            alreadySelecting = false;
        }

        protected override void OnEnable() { base.OnEnable(); s_Current = this; }
        protected override void OnDisable() { if (s_Current == this) s_Current = null; base.OnDisable(); }

        internal static void Reset() => s_Current = null;
    }
}
