/*
 * Parses a character animation node that can drive two characters at once. Each slot has its own
 * target, animation name, loop flag, movement type and screen position. A ForceLeftSide flag
 * raises a position that is still at its zero enum value to FORCE_LEFT. The Get methods expose
 * each slot's values through ICharacterAnimation.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyCharacterAnimation : ArticyFlowObject, ICharacterAnimation
    {
        public string animationTargetId;
        public string animationName;
        public bool animationLooped;
        public MovementType movement;
        public CharacterPosition movementCharacterPosition;
        /// <summary>
        /// Only read during parsing; its effect is folded into movementCharacterPosition.
        /// </summary>
        protected bool movementForceLeftSide;

        public string animationTargetId_2;
        public string animationName_2;
        public bool animationLooped_2;
        public MovementType movement_2;
        public CharacterPosition movementCharacterPosition_2;
        protected bool movementForceLeftSide_2;

        public ArticyCharacterAnimation(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }
		
        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("CharacterAnimation");
            animationName = templateData.SafeGetString("AnimationName", string.Empty);
            animationLooped = templateData.SafeGetBoolean("Looped", false);
            animationTargetId = templateData.SafeGetString("Character");
            movement = bookData.GetEnumValue<MovementType>("Movement", templateData.SafeGetInt("Movement", 0));
            // The position index is resolved through the book's "Character_Position" enum table;
            // slot 2 uses the same table.
            movementCharacterPosition = bookData.GetEnumValue<CharacterPosition>("Character_Position", templateData.SafeGetInt("CharacterPosition", 0));
            movementForceLeftSide = templateData.SafeGetBoolean("ForceLeftSide", false);

            // The force flag only applies when no position was chosen, so with ForceLeftSide set
            // and position 0 the result is FORCE_LEFT, while an explicit position wins over the
            // flag.
            if (movementForceLeftSide && movementCharacterPosition == 0)
            {
                movementCharacterPosition = CharacterPosition.FORCE_LEFT;
            }

            // The second slot repeats the same reads with "_2" keys; movement_2 is resolved
            // through its own "Movement_2" table.
            animationName_2 = templateData.SafeGetString("AnimationName_2", string.Empty);
            animationLooped_2 = templateData.SafeGetBoolean("Looped_2", false);
            animationTargetId_2 = templateData.SafeGetString("Character_2");
            movement_2 = bookData.GetEnumValue<MovementType>("Movement_2", templateData.SafeGetInt("Movement_2", 0));
            movementCharacterPosition_2 = bookData.GetEnumValue<CharacterPosition>("Character_Position", templateData.SafeGetInt("CharacterPosition_2", 0));
            movementForceLeftSide_2 = templateData.SafeGetBoolean("ForceLeftSide_2", false);

            if (movementForceLeftSide_2 && movementCharacterPosition_2 == 0)
            {
                movementCharacterPosition_2 = CharacterPosition.FORCE_LEFT;
            }
        }

        /// <summary>
        /// Accessors below return the parsed fields unchanged; the plain names serve slot 1 and the
        /// "_2" names serve slot 2.
        /// </summary>
        public bool GetAnimationLooped()
        {
            return animationLooped;
        }

        public bool GetAnimationLooped_2()
        {
            return animationLooped_2;
        }

        public string GetAnimationName()
        {
            return animationName;
        }

        public string GetAnimationName_2()
        {
            return animationName_2;
        }

        public string GetAnimationTargetId()
        {
            return animationTargetId;
        }

        public string GetAnimationTargetId_2()
        {
            return animationTargetId_2;
        }

        public MovementType GetMovementType()
        {
            return movement;
        }

        public MovementType GetMovementType_2()
        {
            return movement_2;
        }

        public CharacterPosition GetCharacterPosition()
        {
            return movementCharacterPosition;
        }

        public CharacterPosition GetCharacterPosition_2()
        {
            return movementCharacterPosition_2;
        }
    }
}
