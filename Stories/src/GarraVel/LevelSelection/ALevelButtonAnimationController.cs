/*
 * Abstract MonoBehaviour base for level-button animations: an immediate unlock, an animated unlock
 * with a completion callback, and an immediate lock.
 */
using System;
using UnityEngine;

namespace GarraVel.LevelSelection
{
    public abstract class ALevelButtonAnimationController : MonoBehaviour, ILevelButtonAnimation
    {
        public abstract void UnlockImplicit();

        public abstract void Unlock(Action onCompleteHandler);

        public abstract void LockImplicit();
    }
}
