/*
 * Counts down calls to DeductCount; when the count hits exactly zero, it invokes the callback,
 * plays an optional sound at the object's position, then deactivates the object.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;



	public class ObjectDestroyCounter : MonoBehaviour
	{
		public int count = 1;
		public AudioClip destroySfx;

		public VoidDelegate onCountEmpty;
		public void DeductCount()
		{
			count--;

			// Exact match: a count starting at 0 or below never fires, and later calls past zero
			// don't refire.
			if(count == 0)
            {
				OnCountEmpty();
            }
		}

		public void OnCountEmpty()
        {
			if (onCountEmpty != null)
			{
				onCountEmpty();
			}

			if (destroySfx != null)
            {
				GameObject sfxObject = new GameObject();
				sfxObject.transform.position = this.transform.position;
				SoundManager.Instance.PlaySound(destroySfx, sfxObject.transform, false, 1f, true);
			}
			this.gameObject.SetActive(false);
        }



}
