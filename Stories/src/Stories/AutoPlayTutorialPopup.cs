/*
 * Lets the player set the auto-play speed by passing each value change straight to the
 * GameStateDataSynchronizer fetched in Init, so Init must run before OnAutoPlayChanged. Cancel
 * just closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace Stories
{
    public class AutoPlayTutorialPopup : StoriesBasePopup
    {
        private GameComponents components;
        private GameStateDataSynchronizer dataSynchronizer;

        public void Init(GameComponents components)
        {
            this.components = components;

            this.dataSynchronizer = components.TryGet<GameStateDataSynchronizer>();
        }

        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnAutoPlayChanged(float value)
        {
            dataSynchronizer.SetAutoPlaySpeed(value);
        }
    }
}
