/*
 * Registers itself with the shared components and, once per instance, fills a scroll list with
 * buttons made from a prefab, giving each button the game components and its index.
 */
using UnityEngine;
using AppTemplateMaxi.Events;

namespace AppTemplateMaxi
{

	public class LevelSelectorManager : MonoBehaviour
	{

		public ComponentsProvider	componentProvider;

        public LevelSelectorButton buttonPrefab;

        public Transform scrollListContent;

        private bool initied;

        private void Awake()
		{
			if (componentProvider == null)
				throw new System.ArgumentNullException("componentProvider");
			this.componentProvider.components.Register(this, typeof(LevelSelectorManager));
        }
            
        public void InitLevels (int count)
        {
            // Later calls do nothing, so calling again with a larger count adds no buttons. A
            // count of 3 gives buttons for indexes 0, 1 and 2.
            if (this.initied)
                return;

            for (int i = 0; i < count; ++i)
            {
                var button = Instantiate<LevelSelectorButton>(this.buttonPrefab, this.scrollListContent);
                button.Init(this.componentProvider.components, i);
            }

            this.initied = true;
        }

        private void OnDestroy()
        {
            this.componentProvider.components.Unregister(this);
        }
	}

}
