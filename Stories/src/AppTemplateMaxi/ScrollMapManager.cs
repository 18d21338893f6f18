/*
 * Shows the ScrollMap found in the game components, snaps it to a level and turns clicks on its
 * level buttons into LEVEL_SELECTED events. Init must run before NavigateToLevel, which moves or
 * places the user icon. Clean removes the click subscription and can hide the map.
 */
using System;
using GarraVel;
using GarraVel.LevelSelection;
using UnityEngine;
using AppTemplateMaxi.Events;

namespace AppTemplateMaxi
{
    public class ScrollMapManager : MonoBehaviour
    {
        public ComponentsProvider componentProvider;
        protected ScrollMap scrollMap;
        protected EventDispatcher eventDispatcher;

        void Awake ()
        {
			if (componentProvider == null)
				throw new ArgumentNullException("componentProvider");
			
			this.eventDispatcher = this.componentProvider.components.Get<EventDispatcher>();
			this.componentProvider.components.Register(this);
        }

        public void Init (int levelNumber)
        {
            this.scrollMap = this.componentProvider.components.TryGet<ScrollMap>();
            // The map is registered by ScrollMapStateInitializer or InitalizeScrollMapState;
            // without it, Init throws.
            if (this.scrollMap == null)
            {
                throw new ArgumentNullException("scrollMap");
            }

            this.scrollMap.gameObject.SetActive (true);
            this.scrollMap.LevelButtonsController.LevelClicked += this.OnLevelClicked;
            this.scrollMap.Snap(levelNumber);
        }

        public void NavigateToLevel (int levelIndex, Action onEnd)
        {
            // Only a forward move is animated, and its onEnd comes from MoveUserIcon. For an equal
            // or lower index, the icon is placed, the map is snapped and onEnd runs after 0.2. For
            // example, with the icon at 3, target 5 animates while target 2 jumps.
            if (levelIndex > this.scrollMap.UserIndicator.CurWaypointIndex)
                this.scrollMap.MoveUserIcon(levelIndex, onEnd);
            else
            {
                this.scrollMap.InitUserIcon(levelIndex);
                this.scrollMap.Snap(levelIndex);

                Delayed.Call (0.2f, () => 
                {
                    // Delaying because of quick Move after Snap
                    onEnd();
                });
            }
        }

        private void OnLevelClicked(GarraVel.LevelSelection.LevelButton levelButton)
        {
            this.eventDispatcher.Dispatch<Events.LevelSelectorEvent>(
                new LevelSelectorEvent(
                    "LEVEL_SELECTED",
                    levelButton.Index
                )
            );
        }

        public void Clean (bool hideMap)
        {
            if (this.scrollMap == null)
                return;

            if (hideMap)
                this.scrollMap.gameObject.SetActive(false);

            this.scrollMap.LevelButtonsController.LevelClicked -= this.OnLevelClicked;
        }
    }
}
