// Stand-in for the platformer kit's managers: input (buttons and axes read each frame), the game (pause, points of entry), the
// level (start and end events, respawning the dead player, going to another level), sound (volumes, the background music and its fade-out; sources are kept, nothing is heard), the GUI (the HUD and
// the pause screen), the loading scene manager and the camera.
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{
    public class InputManager : Singleton<InputManager>
    {
        public bool InputDetectionActive = true;
        public string _axisHorizontal = "Horizontal";
        public string _axisVertical = "Vertical";

        public MMInput.IMButton JumpButton { get; protected set; } = new MMInput.IMButton("Jump");
        public MMInput.IMButton ShootButton { get; protected set; } = new MMInput.IMButton("Shoot");
        public MMInput.IMButton SpecialAttackButton { get; protected set; } = new MMInput.IMButton("SpecialAttack");
        public MMInput.IMButton InteractButton { get; protected set; } = new MMInput.IMButton("Interact");
        public MMInput.IMButton PauseButton { get; protected set; } = new MMInput.IMButton("Pause");
        public MMInput.IMButton CancelWindowButton { get; protected set; } = new MMInput.IMButton("Cancel");
        public Vector2 PrimaryMovement { get; protected set; }

        protected virtual void Update()
        {
            if (!InputDetectionActive)
            {
                JumpButton.Settle();
                ShootButton.Settle();
                SpecialAttackButton.Settle();
                InteractButton.Settle();
                return;
            }
            PrimaryMovement = new Vector2(Input.GetAxis(_axisHorizontal), Input.GetAxis(_axisVertical));
            JumpButton.Read();
            ShootButton.Read();
            SpecialAttackButton.Read();
            InteractButton.Read();
            PauseButton.Read();
            CancelWindowButton.Read();
        }

        public virtual void SetMovement(Vector2 movement)
        {
            PrimaryMovement = movement;
        }
    }

    public class PointsOfEntryStorage
    {
        public string LevelName;
        public int PointOfEntryIndex;
        public Character.FacingDirections FacingDirection;
    }

    public class GameManager : PersistentSingleton<GameManager>, MMEventListener<CorgiEngineEvent>
    {
        public bool Paused { get; protected set; }
        public List<PointsOfEntryStorage> PointsOfEntry = new List<PointsOfEntryStorage>();

        /// <summary>Keeps one point of entry per level, where the player comes back in.</summary>
        public virtual void StorePointsOfEntry(string levelName, int entryIndex, Character.FacingDirections facingDirection)
        {
            PointsOfEntry.RemoveAll(p => p.LevelName == levelName);
            PointsOfEntry.Add(new PointsOfEntryStorage { LevelName = levelName, PointOfEntryIndex = entryIndex, FacingDirection = facingDirection });
        }

        public virtual void ClearAllPointsOfEntry()
        {
            PointsOfEntry.Clear();
        }

        /// <summary>The Pause event toggles the pause; UnPause ends it. Pause stops scaled time and shows the GUI manager's pause
        /// screen; unpause brings both back.</summary>
        public virtual void OnMMEvent(CorgiEngineEvent engineEvent)
        {
            if (engineEvent.EventType == CorgiEngineEventTypes.Pause || engineEvent.EventType == CorgiEngineEventTypes.UnPause)
            {
                Paused = engineEvent.EventType == CorgiEngineEventTypes.Pause && !Paused;
                Time.timeScale = Paused ? 0f : 1f;
                GUIManager.Instance.SetPause(Paused);
            }
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<CorgiEngineEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<CorgiEngineEvent>();
        }
    }

    public class LevelManager : Singleton<LevelManager>
    {
        public float IntroFadeDuration = 1f;
        /// <summary>Where the player comes back in; GameManager's stored point of entry for this level picks one.</summary>
        public List<Transform> PointsOfEntry = new List<Transform>();
        public Character PlayerCharacter;

        /// <summary>At the level's start: the player goes to its stored point of entry, then the "Load" game event and LevelStart.</summary>
        protected virtual void Start()
        {
            PointsOfEntryStorage entry = StoredPointOfEntry();
            if (entry != null)
            {
                PutPlayerAt(entry);
            }
            MMEventManager.TriggerEvent(new MMGameEvent("Load"));
            MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.LevelStart));
        }

        /// <summary>Brings the dead player back whole and in control, at the level's stored point of entry, or at its first
        /// one.</summary>
        public virtual void RespawnPlayer()
        {
            PlayerCharacter.gameObject.SetActive(true);
            PlayerCharacter.GetComponent<Health>().Revive();
            PlayerCharacter.GetComponent<CorgiController>().SetForce(Vector2.zero);
            PutPlayerAt(StoredPointOfEntry() ?? new PointsOfEntryStorage { FacingDirection = Character.FacingDirections.Right });
        }

        protected virtual PointsOfEntryStorage StoredPointOfEntry()
        {
            string levelName = SceneManager.GetActiveScene().name;
            return GameManager.Instance.PointsOfEntry.Find(p => p.LevelName == levelName);
        }

        protected virtual void PutPlayerAt(PointsOfEntryStorage entry)
        {
            if (PlayerCharacter != null && entry.PointOfEntryIndex < PointsOfEntry.Count)
            {
                PlayerCharacter.transform.position = PointsOfEntry[entry.PointOfEntryIndex].position;
                if (PlayerCharacter.IsFacingRight != (entry.FacingDirection == Character.FacingDirections.Right))
                {
                    PlayerCharacter.Flip();
                }
            }
        }

        /// <summary>Ends the level (LevelEnd, then the "Save" game event) and loads the next one.</summary>
        public virtual void GotoLevel(string levelName)
        {
            MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.LevelEnd));
            MMEventManager.TriggerEvent(new MMGameEvent("Save"));
            SceneManager.LoadScene(levelName);
        }
    }

    public class SoundManager : PersistentSingleton<SoundManager>
    {
        public float MusicVolume = 1f;
        public float SfxVolume = 1f;
        protected List<AudioSource> _loopingSounds = new List<AudioSource>();

        public virtual void AdjustSfxVolume(float newVolume)
        {
            SfxVolume = newVolume;
            _loopingSounds.RemoveAll(s => s == null);
            foreach (AudioSource source in _loopingSounds)
            {
                source.volume = newVolume;
            }
        }

        /// <summary>The music volume is remembered for the next music played.</summary>
        public virtual void AdjustMusicVolume(float newVolume)
        {
            MusicVolume = newVolume;
        }

        protected AudioSource _backgroundMusic;

        /// <summary>Stops the music that plays and plays the source instead, at the music volume.</summary>
        public virtual void PlayBackgroundMusic(AudioSource musicAudioSource)
        {
            if (_backgroundMusic != null)
            {
                _backgroundMusic.Stop();
            }
            _backgroundMusic = musicAudioSource;
            _backgroundMusic.volume = MusicVolume;
            _backgroundMusic.Play();
        }

        /// <summary>Plays a clip at the parent's position on a new source; a one-shot source goes when the clip ends.</summary>
        public virtual AudioSource PlaySound(AudioClip sfx, Transform parent, bool loop = false, float pitch = 1f, bool followParent = false)
        {
            if (sfx == null)
            {
                return null;
            }
            var host = new GameObject("TempAudio");
            host.transform.position = parent.position;
            if (followParent)
            {
                host.transform.SetParent(parent);
            }
            AudioSource source = host.AddComponent<AudioSource>();
            source.clip = sfx;
            source.loop = loop;
            source.pitch = pitch;
            source.volume = SfxVolume;
            source.Play();
            if (!loop)
            {
                Destroy(host, sfx.length);
            }
            return source;
        }

        /// <summary>Stops a looping sound and removes its source; with no source there is nothing to stop.</summary>
        public virtual void StopLoopingSound(AudioSource source)
        {
            if (source != null)
            {
                source.Stop();
                Destroy(source.gameObject);
            }
        }

        /// <summary>Keeps the scene's looping sources, which play at the sound volume.</summary>
        public virtual void RegisterLoopingSounds(AudioSource[] sounds)
        {
            _loopingSounds.RemoveAll(s => s == null);
            foreach (AudioSource source in sounds)
            {
                if (source.loop && !_loopingSounds.Contains(source))
                {
                    _loopingSounds.Add(source);
                    source.volume = SfxVolume;
                }
            }
        }

        /// <summary>Fades the music that plays out over fadeDuration seconds and stops it; 0 stops it at once.</summary>
        public virtual void StopCurrentLoop(float fadeDuration)
        {
            if (_backgroundMusic != null)
            {
                StartCoroutine(FadeOutMusic(_backgroundMusic, fadeDuration));
            }
        }

        protected virtual IEnumerator FadeOutMusic(AudioSource music, float fadeDuration)
        {
            float startVolume = music.volume;
            for (float t = 0f; t < fadeDuration && music != null; t += Time.deltaTime)
            {
                music.volume = startVolume * (1f - t / fadeDuration);
                yield return null;
            }
            if (music != null)
            {
                music.Stop();
            }
        }
    }

    public class GUIManager : Singleton<GUIManager>
    {
        public GameObject HUD;
        public GameObject PauseScreen;

        public virtual void SetPause(bool state)
        {
            if (PauseScreen != null)
            {
                PauseScreen.SetActive(state);
            }
        }
    }

    public static class LoadingSceneManager
    {
        public static void LoadScene(string sceneToLoad)
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }

    public class CameraController : MonoBehaviour
    {
    }
}
