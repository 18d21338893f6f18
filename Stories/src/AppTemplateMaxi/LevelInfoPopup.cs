/*
 * Looks up the event dispatcher and session data from the shared container in Awake and wires the
 * two buttons only while the popup is enabled. The close button hands off to the Popup base Close.
 */
using AppTemplateMaxi.Events;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace AppTemplateMaxi
{
    /// <summary>
    /// Level-info popup with close and play buttons; play raises LEVEL_SELECTED for levelIndex
    /// without closing the popup.
    /// </summary>
    public class LevelInfoPopup : Popup
    {
        public ComponentsProvider componentsProvider;
        public Button closeButton;
        public Button playButton;
        public Text levelNumberText;
        public int levelIndex;

        private IEventDispatcher _eventDispatcher;
        private SessionData _sessionData;

        protected override void Awake()
        {
            base.Awake();

            _eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
            _sessionData = componentsProvider.components.Get<SessionData>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Unity's bool conversion skips buttons that are unassigned or destroyed, so either
            // button may be left empty in the inspector.
            if (closeButton)
                closeButton.onClick.AddListener(OnCloseClick);

            if (playButton)
                playButton.onClick.AddListener(OnPlayClick);
        }

        protected override void OnDisable()
        {
            // Listeners are removed before base.OnDisable, mirroring OnEnable, so re-enabling the
            // popup does not stack duplicate listeners.
            if (closeButton)
                closeButton.onClick.RemoveListener(OnCloseClick);

            if (playButton)
                playButton.onClick.RemoveListener(OnPlayClick);

            base.OnDisable();
        }

        private void OnCloseClick()
        {
            Close();
        }

        private void OnPlayClick()
        {
            // levelIndex is read at click time, so it may be set after the popup is shown.
            _eventDispatcher.Dispatch(new LevelSelectorEvent(LevelSelectorEvent.LEVEL_SELECTED, levelIndex));
        }
    }
}
