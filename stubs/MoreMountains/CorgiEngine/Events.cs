// Stand-in for the platformer kit's engine events: level start and end, pause, and the damage a health takes.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// There are only four event types here; the Corgi Engine's enum has many more, such as
    /// PlayerDeath and Respawn.
    /// </summary>
    public enum CorgiEngineEventTypes
    {
        LevelStart,
        LevelEnd,
        Pause,
        UnPause,
    }

    public struct CorgiEngineEvent
    {
        public CorgiEngineEventTypes EventType;

        public CorgiEngineEvent(CorgiEngineEventTypes eventType)
        {
            EventType = eventType;
        }
    }

    public struct MMDamageTakenEvent
    {
        public Character AffectedCharacter;
        public GameObject Instigator;
        public float CurrentHealth;
        public float DamageCaused;

        public MMDamageTakenEvent(Character affectedCharacter, GameObject instigator, float currentHealth, float damageCaused)
        {
            AffectedCharacter = affectedCharacter;
            Instigator = instigator;
            CurrentHealth = currentHealth;
            DamageCaused = damageCaused;
        }
    }
}
