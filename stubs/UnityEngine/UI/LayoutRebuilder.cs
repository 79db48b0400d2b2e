// Stand-in for UnityEngine.UI.LayoutRebuilder. The stand-in has no layout groups or size fitters: UI objects keep the
// positions set on them, so a rebuild has nothing to recompute.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
