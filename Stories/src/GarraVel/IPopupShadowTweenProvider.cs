using System;
using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Fades the shadow behind popups.
    /// </summary>
    public interface IPopupShadowTweenProvider
    {
        void Initialize(GameObject shadow);

        void Cleanup();

        void Show(Action onComplete = null);

        void Hide(Action onComplete = null);

        void HideInstantly();
    }
}
