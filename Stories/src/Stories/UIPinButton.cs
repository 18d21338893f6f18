/*
 * Plays a click sound and forwards taps through onClicked. SetPinned drives the animator's pinIn
 * bool.
 */
using System;
using UnityEngine;

using UnityEngine.EventSystems;

using GarraVel.SFX;
using GarraVel;

namespace Stories {

    public class UIPinButton : MonoBehaviour, IPointerClickHandler
    {
        public Action onClicked;
        public Animator animator;

        public void SetPinned(bool value, bool animate)
        {
            animator.SetBool("pinIn", value);
            if (!animate)
            {
                // Without animation, the end state is played at once instead of waiting for the
                // bool-driven transition.
                animator.Play(value ? "PinIn" : "PinOut");
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
			MonoSingleton<SoundManager>.instance.PlaySound(StoriesSounds.BUTTON_GENERAL); // generic story button

            if (onClicked != null) {
                onClicked();
            }

        }
    }
}
