// Stand-in for UnityEngine.EventSystems (Unity engine): UIBehaviour and the EventSystem's pointer-over-UI test.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    // Taps given to Player.Tap land on the world; only a click given to Player.Click is over the UI, while it runs.
    public class EventSystem : UIBehaviour
    {
        internal static bool pointerOverUI;

        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() { return pointerOverUI; }
        /// <summary>
        /// The pointer id is ignored here, unlike Unity, which answers for that pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }
    }
}
