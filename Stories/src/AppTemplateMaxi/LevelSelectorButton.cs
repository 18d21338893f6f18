/*
 * A level button that shows its one-based number and, when clicked, sends a LEVEL_SELECTED event
 * carrying its zero-based index through the dispatcher from the game components. The click
 * listener is attached only while the object is enabled.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using AppTemplateMaxi.Events;

namespace AppTemplateMaxi
{

	public sealed class LevelSelectorButton : MonoBehaviour
	{

		public int levelIndex;
		public Text	levelNumberText;	/// Text which shows the current level index.
		public Button button;
		
		private PopupFactory _popupFactory;
		private GameComponents components;

		public void Init(GameComponents components, int levelIndex)
		{
			this.components = components;
			this.levelIndex = levelIndex;

			this.UpdateView();
		}

		private void OnEnable()
		{
			if (this.button != null)
				this.button.onClick.AddListener(this.OnClick);
		}

		private void OnDisable()
		{
			if (this.button != null)
				this.button.onClick.RemoveListener(this.OnClick);
		}

		/// Update the text of the button
		public void UpdateView()
		{
			if (levelNumberText != null)
			{
				this.levelNumberText.text = (levelIndex+1).ToString();
			}
		}

		private void OnClick()
		{
            // This relies on Init having set components, and the dispatcher is looked up again on
            // each click.
            this.components.Get<IEventDispatcher>().Dispatch<LevelSelectorEvent>(
				new LevelSelectorEvent("LEVEL_SELECTED", this.levelIndex)
			);
		}

	}

}
