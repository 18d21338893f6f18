/*
 * Toggles two objects so that one of the locked and unlocked images is visible.
 */
using UnityEngine;

namespace Stories 
{
	public class UICharacterTokenImage : MonoBehaviour 
	{
		public GameObject lockedImage;
		public GameObject unlockedImage;

		public void SetLocked(bool value)
		{
			lockedImage.SetActive(value);
			unlockedImage.SetActive(!value);
		}
	}
}
