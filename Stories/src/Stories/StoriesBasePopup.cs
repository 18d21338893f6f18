/*
 * Base for the game's popups that plays a sound around the inherited show and close. The overloads
 * let a caller pick the sound, with the popup open and close sounds as defaults.
 */
using DG.Tweening;
using UnityEngine;
using GarraVel;
using GarraVel.SFX;
using UnityEngine.UI;

namespace Stories
{
    public class StoriesBasePopup : Popup
    {
        public bool closeOnShadowClick =  true;

        public override void Show(PopupManager popupManager, Popup parentPopup = null)
        {
            PlayShowSound();
            base.Show(popupManager, parentPopup);
        }

        /// <summary>
        /// Calls on a StoriesBasePopup or subclass reference bind to this overload, because C#
        /// overload resolution prefers methods newly declared in the derived class over overrides;
        /// both paths play the same default sound.
        /// </summary>
        public void Show(PopupManager popupManager, Popup parentPopup = null, StoriesSounds sound = StoriesSounds.POPUP_OPEN)
        {
            PlayShowSound(sound);
            base.Show(popupManager, parentPopup);
        }

        [ContextMenu("Close")]
        public override void Close()
        {
            PlayCloseSound();
            base.Close();
        }

        [ContextMenu("Close")]
        public void Close(StoriesSounds sound = StoriesSounds.POPUP_CLOSE)
        {
            PlayCloseSound(sound);
            base.Close();
        }

        private void PlayShowSound(StoriesSounds sound = StoriesSounds.POPUP_OPEN)
        {
            SoundManager.instance.PlaySound<StoriesSounds>(sound);
        }

        private void PlayCloseSound(StoriesSounds sound = StoriesSounds.POPUP_CLOSE)
        {
            SoundManager.instance.PlaySound<StoriesSounds>(sound);
        }
    }
}
