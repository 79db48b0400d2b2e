// Stand-in for DOTween's Ease, LoopType and RotateMode enums: the members that the scripts use, plus Unset (the default ease).
namespace DG.Tweening
{
    /// <summary>Ease curves; Unset (a field left at its default) eases as OutQuad, DOTween's default.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InOutSine,
        OutQuad,
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Loops go forward, then back.</summary>
        Yoyo,
    }

    public enum RotateMode
    {
        /// <summary>Each Euler angle turns the shortest way (never more than 180 degrees).</summary>
        Fast,
    }
}
