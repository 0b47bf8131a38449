// Stand-in for UnityEngine.Events (Unity engine): UnityAction and UnityEvent with runtime listeners.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // An immutable delegate chain: an event copied along with its component never shares later changes.
        protected UnityAction calls;

        public void RemoveAllListeners() { calls = null; }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls += call; }
        public void Invoke() { if (calls != null) calls(); }
    }
}
