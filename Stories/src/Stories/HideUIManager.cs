using GarraVel;

namespace Stories
{
    /// <summary>
    /// Hides and shows the gameplay UI when the hide button is pressed. While the UI is hidden, taps
    /// on the reading area do not advance the story.
    /// </summary>
    public class HideUIManager
    {
        protected IEventDispatcher eventDispatcher;
        protected float hideDuration;

        public bool isUIHidden { get; protected set; }

        public HideUIManager(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        /// <summary>
        /// Starts with the UI shown; the fade time comes from the config.
        /// </summary>
        public void Init(GameConfig gameConfig)
        {
            hideDuration = gameConfig != null ? gameConfig.UI_HIDE_DURATION : 0f;
            isUIHidden = false;
            eventDispatcher.Register(HideUIEvent.HIDE_UI_BUTTON_CLICK, OnHideUIButtonClick);
        }

        public void Clean()
        {
            eventDispatcher.Unregister(HideUIEvent.HIDE_UI_BUTTON_CLICK, OnHideUIButtonClick);
            isUIHidden = false;
        }

        private void OnHideUIButtonClick(Event e)
        {
            isUIHidden = !isUIHidden;
            eventDispatcher.Dispatch(new HideUIEvent(HideUIEvent.HIDE_UI_TOGGLE, isUIHidden, hideDuration));
        }
    }
}
