namespace Stories
{
    /// <summary>
    /// A flow node that moves up to two characters; MovementType.NONE means no movement.
    /// </summary>
    public interface ICharacterAnimation
    {
        string GetAnimationTargetId();
        string GetAnimationTargetId_2();
        MovementType GetMovementType();
        MovementType GetMovementType_2();
        CharacterPosition GetCharacterPosition();
        CharacterPosition GetCharacterPosition_2();
    }
}
