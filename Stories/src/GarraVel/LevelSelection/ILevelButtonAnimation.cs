using System;

namespace GarraVel.LevelSelection
{
    /// <summary>
    /// Lock and unlock animations of a level button; the Implicit ones show the end state at once.
    /// </summary>
    public interface ILevelButtonAnimation
    {
        void UnlockImplicit();

        void Unlock(Action onCompleteHandler);

        void LockImplicit();
    }
}
