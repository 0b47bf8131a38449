// Stand-in for PaperPlaneTools Rate Box: the rating prompt only logs that it would show.
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBox
    {
        static readonly RateBox instance = new RateBox();
        public static RateBox Instance { get { return instance; } }

        public void Show() { Debug.Log("RateBox: would show the rating prompt"); }
    }
}
