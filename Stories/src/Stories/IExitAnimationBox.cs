using System;
using UnityEngine;

namespace Stories
{
    /// <summary>
    /// A dialog box that plays an exit animation before it is closed.
    /// </summary>
    public interface IExitAnimationBox
    {
        Action onExitAnimationComplete { get; set; }
        void SetExitAnimation(GameObject animationPrefab);
        void PlayExitAnimation();
    }
}
