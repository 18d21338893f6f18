/*
 * Asks for the characters to spread out and completes only when the SPREAD_OUT_CHARACTERS_COMPLETE
 * event comes back.
 */
using GarraVel;
using DG.Tweening;

namespace Stories
{
    internal class SpreadOutCharactersUICommand : StoriesUICommand
    {
        protected IEventDispatcher eventDispatcher;

        public SpreadOutCharactersUICommand( IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        public override void Execute()
        {
            // The listener is registered before dispatching, so the command is listening before
            // SPREAD_OUT_CHARACTERS is sent.
            eventDispatcher.Register("SPREAD_OUT_CHARACTERS_COMPLETE", OnAnimationComplete);
            eventDispatcher.Dispatch(new CharacterEvent("SPREAD_OUT_CHARACTERS"));
        }

        void OnAnimationComplete(Event e)
        {
            Complete();
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void CleanListeners()
        {
            eventDispatcher.Unregister("SPREAD_OUT_CHARACTERS_COMPLETE", OnAnimationComplete);
        }

        public override bool IsTrackedAsScreen() {
            return false;
        }
    }
}
