// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): values kept, nothing played.
namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>
        /// Both play methods do nothing in this stub; Unity plays the clip.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }
}
