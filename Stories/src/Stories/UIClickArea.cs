/*
 * Turns taps on the gameplay area into onClick callbacks, throttled by the config's click delay.
 * It also offers a lock that the first caller in a frame can claim. In debug builds with
 * auto-forward enabled, holding a touch keeps firing OnClick while no popup is showing. GameConfig
 * and PopupManager are looked up in Awake, and Update retries the lookup until they are found.
 */
using AppTemplateMaxi;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class UIClickArea : MonoBehaviour
    {
        public System.Action onClick;

        public ComponentsProvider componentsProvider;

        /// <summary>
        /// Time.time of the last accepted click. Rejected clicks leave it unchanged.
        /// </summary>
        protected float lastClick;
        /// <summary>
        /// Time.time when the lock was last claimed. Time.time stays the same within a frame, so
        /// the lock lasts until the next frame.
        /// </summary>
        protected float lockTimestamp;

        protected float lastAutoForwardClick;
        protected bool autoForward;

        protected GameConfig gameConfig;
        
        protected PopupManager popupManager;
        
        private void Awake()
        {
            gameConfig = componentsProvider.components.TryGet<GameConfig>();
            popupManager = componentsProvider.components.TryGet<PopupManager>();
        }

        protected float GetClickDelay()
        {
            // Without a config there is no delay, so every click passes.
            if (gameConfig==null)
            {
                return 0f;
            }
            return gameConfig.CLICK_DELAY;
        }

        public void OnClick()
        {
            if (enabled && onClick != null)
            {
                // Example: with a delay of 0.5, clicks at 10.0, 10.3 and 10.6 fire at 10.0 and
                // 10.6, because 10.3 is within 0.5 of the accepted click.
                if (Time.time - lastClick >= GetClickDelay())
                {
                    lastClick = Time.time;
                    onClick();
                }
            }
        }

        public bool IsLock()
        {
            return lockTimestamp == Time.time;
        }

        /// <summary>
        /// Returns true to the first caller in a frame and false to every later caller in that same
        /// frame.
        /// </summary>
        public bool CheckAndClaimLock()
        {
            if (!IsLock())
            {
                lockTimestamp = Time.time;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static float AUTO_FORWARD_DELAY = 1f;
        
        private void Update()
        {
            if (gameConfig == null)
            {
                gameConfig = componentsProvider.components.TryGet<GameConfig>();
            }

            if (popupManager == null)
            {
                popupManager = componentsProvider.components.TryGet<PopupManager>();
            }
            
            if (gameConfig == null)
            {
                return;
            }

            if (Debug.isDebugBuild)
            {
                if (gameConfig.AUTO_FORWARD_ENABLED)
                { 
                    if (Time.time - lastAutoForwardClick >= AUTO_FORWARD_DELAY && !popupManager.AnyPopupIsShowed)
                    {
                        // The first pass stamps the time and sets the flag. The stamp is refreshed
                        // only on release, so while a touch is held the delay check stays true and
                        // OnClick runs every frame, still throttled by CLICK_DELAY.
                        if (!autoForward)
                        {
                            lastAutoForwardClick = Time.time;
                            autoForward = true;
                        }

                        if (Input.touchCount > 0)
                        {
                            var touch = Input.GetTouch(0);
                            if (touch.phase == TouchPhase.Stationary
                                || touch.phase == TouchPhase.Moved)
                            {
                                OnClick();
                            }

                            // Releasing the touch restarts the wait, so holding fires again only
                            // after AUTO_FORWARD_DELAY seconds.
                            if (touch.phase == TouchPhase.Ended
                                || touch.phase == TouchPhase.Canceled)
                            {
                                lastAutoForwardClick = Time.time;
                                autoForward = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
