/*
 * Configures the sibling PopupManager and PopupFactory in Awake from inspector values. The popup
 * move and shadow fade tweens are installed first, then the manager is initialized, then the
 * factory is initialized with that manager.
 */
using GarraVel;
using GarraVel.Debugging;
using GarraVel.UnityUI;
using UnityEngine;

namespace AppTemplateMaxi
{
    [RequireComponent(typeof( PopupManager))]
    [RequireComponent( typeof( PopupFactory ) )]
    public sealed class PopupManagerSetup : MonoBehaviour
    {
        public AnimationCurve popupMoveInCurve;
        public AnimationCurve popupMoveOutCurve;
        public float popupMoveInDuration = 0.5f;
        public float popupMoveOutDuration = 0.5f;
        public float popupShadowFadeInDuration = 0.3f;
        public float popupShadowFadeOutDuration = 0.3f;

        private void Awake()
        {
            PopupManager popupManager = this.GetRequiredComponent<PopupManager>();
            PopupFactory popupFactory = this.GetRequiredComponent<PopupFactory>();

            // The providers are set before Initialize so the manager has them when it starts. The
            // factory is initialized last, after the manager it is handed.
            popupManager.popupShadowTweenProvider = new LinearPopupShadowTweenProvider( popupShadowFadeInDuration, popupShadowFadeOutDuration );
            popupManager.popupTweenProvider = new CurveBasedTweenPopupProvider( popupMoveInCurve, popupMoveOutCurve, popupMoveInDuration, popupMoveOutDuration );

            popupManager.Initialize();
            popupFactory.Initialize( popupManager );
        }
    }
}
