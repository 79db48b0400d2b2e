// Stand-in for the platformer kit's PickableItem and ButtonActivated: an item is picked (effects, pick, then turned off) when a player
// character's collider enters it; a zone prompts the character that enters and is activated by its interact button (or at once).
using System.Collections;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class PickableItem : MonoBehaviour
    {
        public AudioClip PickSfx;
        public GameObject Effect;
        public float pitchLow = 1f;
        public float pitchHigh = 1f;

        protected Character _character;

        protected virtual void OnTriggerEnter2D(Collider2D collider)
        {
            Character character = collider.GetComponent<Character>();
            if (character == null || character.CharacterType != Character.CharacterTypes.Player)
            {
                return;
            }
            _character = character;
            Effects();
            Pick();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Empty in this stub, so PickSfx and Effect are never used; the Corgi Engine's Effects
        /// plays the sound and spawns the effect.
        /// </summary>
        protected virtual void Effects()
        {
        }

        protected virtual void Pick()
        {
        }
    }

    public class ButtonActivated : MonoBehaviour
    {
        public bool AutoActivation;
        public bool UnlimitedActivations = true;
        public int MaxNumberOfActivations;
        public bool ShouldUpdateState = true;
        public GameObject PromptGameobjectOverride;
        public bool ShowPromptWhenColliding = true;

        protected int _numberOfActivationsLeft;
        protected bool _promptHiddenForever;
        protected Collider2D _collider;
        protected CharacterButtonActivation _characterButtonActivation;

        protected virtual void OnEnable()
        {
            Initialization();
        }

        public virtual void Initialization()
        {
            _collider = GetComponent<Collider2D>();
            _numberOfActivationsLeft = MaxNumberOfActivations;
            _promptHiddenForever = false;
        }

        public virtual void TriggerButtonAction()
        {
            if (CheckNumberOfUses())
            {
                ZoneActivated();
            }
        }

        public virtual bool CheckNumberOfUses()
        {
            return UnlimitedActivations || _numberOfActivationsLeft > 0;
        }

        /// <summary>Uses one activation; with none left the prompt is hidden for good.</summary>
        public virtual void ZoneActivated()
        {
            if (UnlimitedActivations)
            {
                return;
            }
            _numberOfActivationsLeft--;
            if (_numberOfActivationsLeft <= 0)
            {
                _promptHiddenForever = true;
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(HidePrompt());
                }
            }
        }

        public virtual void ShowPrompt()
        {
        }

        public virtual IEnumerator HidePrompt()
        {
            yield break;
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider)
        {
            _characterButtonActivation = collider.GetComponent<CharacterButtonActivation>();
            if (_characterButtonActivation == null)
            {
                return;
            }
            if (ShouldUpdateState)
            {
                _characterButtonActivation.InButtonActivatedZone = true;
                _characterButtonActivation.ButtonActivatedZone = this;
            }
            if (AutoActivation)
            {
                TriggerButtonAction();
            }
            else if (ShowPromptWhenColliding)
            {
                ShowPrompt();
            }
        }

        /// <summary>
        /// Empty here, so a character that leaves still has InButtonActivatedZone set and can still
        /// activate the zone; the Corgi Engine clears it and hides the prompt.
        /// </summary>
        protected virtual void OnTriggerExit2D(Collider2D collider)
        {
        }
    }
}
