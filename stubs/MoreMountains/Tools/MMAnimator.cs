// Stand-in for the platformer kit's animator helpers: setting an animator parameter.
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMAnimator
    {
        public static void UpdateAnimatorBool(Animator animator, string parameterName, bool value)
        {
            animator.SetBool(parameterName, value);
        }
    }
}
