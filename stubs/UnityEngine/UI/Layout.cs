// Stand-in for UnityEngine.RectTransform, CanvasGroup, RectOffset and UI LayoutGroup/HorizontalLayoutGroup (Unity uGUI): values kept, no layout.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        // With the anchors at the parent's pivot (the usual case here), the anchored position is the local x,y.
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class RectOffset
    {
        public int left { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class HorizontalLayoutGroup : LayoutGroup { }
}
