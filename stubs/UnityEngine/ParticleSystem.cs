// Stand-in for UnityEngine.ParticleSystem: keeps its playback time and whether it emits; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float time;

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Clear()
        {
        }

        protected bool emissionEnabled = true;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        /// <summary>A handle on the system's emission: a copy still switches the system's own.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }
    }
}
