// Stand-in for gbFactory.DepthOfField (gbFactory image effect): a camera component the game enables or disables; draws nothing.
namespace gbFactory
{
    public class DepthOfField : UnityEngine.MonoBehaviour { }
}
