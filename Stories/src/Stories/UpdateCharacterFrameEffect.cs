/*
 * Turns a frame effect on or off for the left and/or right character by dispatching one event,
 * then completes immediately without waiting for any reply.
 */
using UnityEngine;
using GarraVel;

namespace Stories
{
	public class UpdateCharacterFrameEffect : StoriesUICommand
	{
		public bool isEffectOn;
		private bool affectLeftCharacter;
		private bool affectRightCharacter;
		protected IEventDispatcher eventDispatcher;
		
		public UpdateCharacterFrameEffect(bool isEffectOn, bool affectLeftCharacter, bool affectRightCharacter, IEventDispatcher eventDispatcher) : base()
		{
			this.isEffectOn = isEffectOn; 
			this.eventDispatcher = eventDispatcher;
			this.affectLeftCharacter = affectLeftCharacter;
			this.affectRightCharacter = affectRightCharacter;
		}
		
		/// <summary>
		/// Nothing is registered, so there is nothing to remove.
		/// </summary>
		public override void CleanListeners ()
		{
		}
		
		public override void Execute ()
		{
			eventDispatcher.Dispatch(new FramedCharacterEffectEvent((isEffectOn?"ENABLE_FRAME_EFFECT":"DISABLE_FRAME_EFFECT"),
																			affectLeftCharacter, affectRightCharacter));
			// Completion happens inside Execute, so an enclosing multi command can see this child
			// finish while its own Execute loop is still running.
			Complete();
		}
		
		public override bool IsValid ()
		{
			return true;
		}
		
		
		public override bool IsTrackedAsScreen()
		{
			return false;
		}
	}
}
