// Stands in for Unity's EventSystem and the UnityEngine.UI namespace; not Unity itself.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        // The enabled EventSystem on an active object; null when the scene has none.
        public static EventSystem current => Object.FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled);

        // Whether the mouse lies on an active UI panel.
        public bool IsPointerOverGameObject() => Host.OverPanel(Input.mousePosition);

        // Whether the touch with this finger lies on an active UI panel.
        public bool IsPointerOverGameObject(int pointerId) =>
            Input.touches.Any(t => t.fingerId == pointerId && Host.OverPanel(t.position));
    }
}

namespace UnityEngine.UI
{
    // The namespace only: ClickInteractor names it and uses none of it.
    internal static class Namespace
    {
    }
}
