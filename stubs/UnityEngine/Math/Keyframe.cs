// Stand-in for UnityEngine.Keyframe (Unity engine): a curve key (named only as a generic argument).
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }
}
