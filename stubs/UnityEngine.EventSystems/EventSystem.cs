// Stand-in for Unity's event system (UnityEngine.EventSystems): the current selection and the pointer handler interfaces, no input routing.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem() { EngineHost.Resetting += () => current = null; }
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        protected virtual void OnEnable() { current = this; }
        /// <summary>
        /// Unity falls back to another enabled EventSystem when the current one is disabled; here
        /// current becomes null.
        /// </summary>
        protected virtual void OnDisable() { if (current == this) current = null; }
    }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}
