/*
 * Closes the current popup when its shadow is clicked, but only if it is a StoriesBasePopup with
 * closeOnShadowClick set; a missing manager or popup does nothing.
 */
using GarraVel;
using SpilGames.Unity.Base;
using UnityEngine;
using UnityEngine.Events;

namespace Stories
{
	public class UIStoriesPopupShadow : MonoBehaviour
	{
		public PopupManager popupManager;
		
		public void OnClick()
		{
			if(popupManager != null && popupManager.CurrentPopup != null && popupManager.CurrentPopup is StoriesBasePopup && (popupManager.CurrentPopup as StoriesBasePopup).closeOnShadowClick) {
				popupManager.CurrentPopup.Close();
			}
		}
		
	}
}
