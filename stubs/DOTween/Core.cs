// Stand-in for DOTween's getter and setter delegates (DG.Tweening.Core): how a tween reads and writes the value it moves.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
