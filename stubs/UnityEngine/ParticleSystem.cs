// Stand-in for UnityEngine.ParticleSystem: keeps whether it plays; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }
    }
}
