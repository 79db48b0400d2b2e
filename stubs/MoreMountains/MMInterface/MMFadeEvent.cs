// Stand-in for the platformer kit's fade events: ask the screen fader to fade in or out over a duration; nothing is drawn.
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

    public struct MMFadeInEvent
    {
        public float Duration;

        public MMFadeInEvent(float duration)
        {
            Duration = duration;
        }
    }
}
