/*
 * Runs one character movement (enter, exit, zoom in or zoom out) by dispatching the matching
 * request and waiting for its matching completion event. Execute registers only the one completion
 * event the movement type needs, while CleanListeners unregisters all four, so cleanup does not
 * depend on which branch ran.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
	internal class MoveCharacterUICommand : StoriesUICommand
	{
		protected ArticyCharacter character;
		protected MovementType movementType;
		protected IEventDispatcher eventDispatcher;
		protected Mood characterMood;
		protected bool angleMood;
		protected bool ignoreMulitDialog;
		protected CharacterPosition characterPosition;

		public MoveCharacterUICommand(ArticyCharacter character, Mood mood, bool angleMood, MovementType movementType, CharacterPosition characterPosition, bool ignoreMulitDialog, IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
			this.character = character;
			this.movementType = movementType;
			this.characterMood = mood;
			this.angleMood = angleMood;
			this.ignoreMulitDialog = ignoreMulitDialog;
			this.characterPosition = characterPosition;
		}

		/// <summary>
		/// Only enter passes ignoreMulitDialog, and the zooms send just character and mood; a NONE
		/// type registers and dispatches nothing, which IsValid reports as invalid.
		/// </summary>
		override public void Execute()
		{
			if(movementType == MovementType.ENTER )
			{
				eventDispatcher.Register(CharacterEvent.CHARACTER_ENTER_COMPLETE, OnAnimationComplete);
				eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.ENTER_CHARACTER, character, characterMood, angleMood, characterPosition, ignoreMulitDialog));
			}
			else if(movementType == MovementType.EXIT)
			{
				eventDispatcher.Register(CharacterEvent.CHARACTER_EXIT_COMPLETE, OnAnimationComplete);
				eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.EXIT_CHARACTER, character, characterMood,angleMood, characterPosition));
			}
			else if(movementType == MovementType.ZOOM_IN)
			{
				eventDispatcher.Register(CharacterEvent.CHARACTER_ZOOM_IN_COMPLETE, OnAnimationComplete);
				eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.ZOOM_IN_CHARACTER, character, characterMood));
			}
			else if(movementType == MovementType.ZOOM_OUT)
			{
				eventDispatcher.Register(CharacterEvent.CHARACTER_ZOOM_OUT_COMPLETE, OnAnimationComplete);
				eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.ZOOM_OUT_CHARACTER, character, characterMood));
			}
		}

		/// <summary>
		/// The character reference is compared, so a completion raised for a different character
		/// does not finish this command.
		/// </summary>
		private void OnAnimationComplete(Event e)
		{
			CharacterEvent characterEvent = e as CharacterEvent;
			if(characterEvent.character == character)
			{
				Complete();
			}
		}

		/// <summary>
		/// Mood, position and the other flags are not checked.
		/// </summary>
		public override bool IsValid()
		{
			return character != null &&
					movementType != MovementType.NONE;
		}

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_ENTER_COMPLETE, OnAnimationComplete);
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_EXIT_COMPLETE, OnAnimationComplete);
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_ZOOM_IN_COMPLETE, OnAnimationComplete);
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_ZOOM_OUT_COMPLETE, OnAnimationComplete);
		}

		public override bool IsTrackedAsScreen ()
		{
			return false;
		}
	}
}
