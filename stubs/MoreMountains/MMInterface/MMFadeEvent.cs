// Stand-in for the platformer kit's fade event: asks the screen fader to fade out over a duration; nothing is drawn.
namespace MoreMountains.MMInterface
{
    public struct MMFadeOutEvent
    {
        public float Duration;

        public MMFadeOutEvent(float duration)
        {
            Duration = duration;
        }
    }
}
