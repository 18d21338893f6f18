using System;
using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Animates popups in and out of the screen.
    /// </summary>
    public interface IPopupTweenProvider
    {
        void Initialize();

        void Cleanup();

        void MoveIn(GameObject popupGameObject, Action onComplete);

        void MoveOut(GameObject popupGameObject, Action onComplete);

        /// <summary> Stops the animation of the popup without calling its onComplete. </summary>
        void Cancel(GameObject popupGameObject);
    }

}
