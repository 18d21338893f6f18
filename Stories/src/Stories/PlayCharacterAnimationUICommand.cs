/*
 * Plays a named animation on one character and completes when that character reports that same
 * animation finished. Mood, position and the multi-dialog flag are sent as fixed defaults.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
	internal class PlayCharacterAnimationUICommand : StoriesUICommand
	{
		protected ArticyCharacter character;
		protected string animationName; 
		protected IEventDispatcher eventDispatcher;

		public PlayCharacterAnimationUICommand(ArticyCharacter character, string animationName, IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
			this.character = character;
			this.animationName = animationName;
		}

		override public void Execute()
		{
			eventDispatcher.Register(CharacterEvent.CHARACTER_ANIMATION_COMPLETE, OnAnimationComplete);
			eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.PLAY_CHARACTER_ANIMATION, character, Mood.UNDEFINED, false, CharacterPosition.DEFAULT, false, animationName));
		}

		/// <summary>
		/// Both the character reference and animationName must match, so another character's
		/// animation, or a different animation on this character, does not complete the command.
		/// </summary>
		private void OnAnimationComplete(Event e)
		{
			CharacterEvent characterEvent = e as CharacterEvent;
			if(characterEvent.character == character && animationName == characterEvent.animationName)
			{
				Complete();
			}
		}

		public override bool IsValid()
		{
			return character != null && !string.IsNullOrEmpty(animationName);
		}

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_ANIMATION_COMPLETE, OnAnimationComplete);
		}

		public override bool IsTrackedAsScreen ()
		{
			return false;
		}
	}
}
