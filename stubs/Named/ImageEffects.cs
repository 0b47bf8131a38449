// Stand-in for UnityStandardAssets.ImageEffects (Unity Standard Assets): camera effects the game enables or disables; draw nothing.
namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour { }
    public class ColorCorrectionLookup : UnityEngine.MonoBehaviour { }
}
