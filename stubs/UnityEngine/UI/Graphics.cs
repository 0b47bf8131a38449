// Stand-in for UnityEngine.UI Graphic, Image, Text (Unity uGUI): values kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        // The canvas renderer's alpha, apart from color as in Unity; the fade completes at once.
        internal float crossFadeAlpha = 1f;

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// Not clamped to 0..1 here, unlike Unity's Image, which clamps fillAmount.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }
}
