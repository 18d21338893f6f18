/*
 * Keeps a map from character id to the player's chosen custom name. Init seeds it from the current
 * chapter's customization data, and RegisterTraverser keeps it current from the traverser's
 * name-update event until Clean unsubscribes; Clean relies on RegisterTraverser having run first.
 */
using System.Collections.Generic;

namespace Stories
{
    public class CustomNameManager
    {
        public readonly Dictionary<string, string> nameMap = new Dictionary<string, string>();

        private StoriesTraverser traverser;

        public void Init(GameStateDataSynchronizer dataSynchronizer)
        {
            foreach (var data in dataSynchronizer.currentChapter.customizationData)
            {
                // Saved entries with an empty character or an empty name add nothing to the map.
                if (!string.IsNullOrEmpty(data.character) && !string.IsNullOrEmpty(data.customName))
                {
                    nameMap.SetElement(data.character, data.customName);
                }
            }
        }

        public void RegisterTraverser(StoriesTraverser traverser)
        {
            this.traverser = traverser;
            traverser.onCustomizationNameUpdated += OnNameUpdated;
        }

        private void OnNameUpdated(string characterId, string customizationType, string name)
        {
            if (!string.IsNullOrEmpty(characterId))
            {
                nameMap.SetElement(characterId, name);
            }
        }

        public void Clean()
        {
            traverser.onCustomizationNameUpdated -= OnNameUpdated;
        }
    }
}
