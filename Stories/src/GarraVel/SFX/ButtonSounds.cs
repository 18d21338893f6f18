/*
 * Adds a click sound to a UI element by hooking PlaySound into the first Button, Toggle or
 * EventTrigger found on the same GameObject. With manualConnect set nothing is hooked, and
 * PlaySound has to be called from elsewhere, for example from an event wired in the inspector. If
 * no hook succeeds, the component logs an error and removes itself.
 */
namespace GarraVel.SFX
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class ButtonSounds : MonoBehaviour
    {
        [SoundIDEnum]
        public string clickSound = SFXUtils.EnumToString(SoundID.NONE);
        public bool manualConnect = false;
        public bool onPressDown = false;

        private void Awake()
        {
            // The && chain stops at the first hook that succeeds, so a GameObject with both a
            // Button and a Toggle gets only the Button listener.
            if (!manualConnect && !TryAttachForButton() && !TryAttachForToggle() && !TryAttachToTrigger())
            {
                Debug.LogError("This game object has none of " + typeof(Button).Name + " or " + typeof(Toggle).Name + " component. Destroying \"" + transform.GetNamePathWithComponentName() + "\" .");
                Destroy(this);
            }
        }

        private bool TryAttachForButton()
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(PlaySound);
                return true;
            }
            return false;
        }

        private bool TryAttachForToggle()
        {
            Toggle toggle = GetComponent<Toggle>();
            if (toggle)
            {
                toggle.onValueChanged.AddListener((bool selected) =>
                {
                    // Plays only when the toggle turns on, not when it turns off.
                    if (selected == true)
                    {
                        PlaySound();
                    }
                });
                return true;
            }
            return false;
        }

        private bool TryAttachToTrigger()
        {
            EventTrigger eventTrigger = GetComponent<EventTrigger>();
            if (eventTrigger)
            {
                // Reuses an existing PointerClick entry so its other listeners keep running;
                // otherwise adds a new PointerClick entry.
                if (eventTrigger.triggers.Exists(t => t.eventID == EventTriggerType.PointerClick))
                {
                    eventTrigger.triggers.Find(t => t.eventID == EventTriggerType.PointerClick).callback.AddListener((BaseEventData data) =>
                    {
                        PlaySound();

                    });
                }
                else
                {
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = EventTriggerType.PointerClick;
                    entry.callback.AddListener((BaseEventData data) =>
                    {
                        PlaySound();
                    });
                    eventTrigger.triggers.Add(entry);
                }
                return true;
            }
            return false;
        }

        public void PlaySound()
        {
            // SoundID.NONE, the default, means silent. It is compared through its
            // SFXUtils.EnumToString form because clickSound holds that string.
            if (clickSound != SFXUtils.EnumToString(SoundID.NONE))
            {
                SoundManager.instance.PlaySound(clickSound);
            }
        }
    }
}
