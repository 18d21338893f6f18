/*
 * Stops a gameplay sound by id through an event and completes at once.
 */
using GarraVel;

namespace Stories
{
	public class StopSoundCommand : StoriesUICommand
	{
		protected string soundId;
		protected IEventDispatcher eventDispatcher;

		public StopSoundCommand(string soundId, IEventDispatcher eventDispatcher)
		{
			this.soundId = soundId;
			this.eventDispatcher = eventDispatcher;
		}
		public override void CleanListeners()
		{
		}

		public override void Execute()
		{
			eventDispatcher.Dispatch(new GameplaySoundEvent("STOP_GAMEPLAY_SOUND", soundId));
			// Completion is immediate and nothing is registered, so CleanListeners has nothing to
			// remove.
			Complete();
		}

		public override bool IsTrackedAsScreen()
		{
			return false;
		}

		public override bool IsValid()
		{
			// A null or empty id marks the command as invalid.
			return !string.IsNullOrEmpty(soundId);
		}
	}
}
