/*
 * Shows the current level number in the gameplay HUD: Awake registers this object with the shared
 * components, and Init writes the one-based level into a localization parameter of the level text.
 * GameplayStateData only holds a key string for the level index.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace AppTemplateMaxi
{

	public class GameplayStateData
	{
		public const string	LEVEL_INDEX = "LEVEL_INDEX";
	}

	public class GameplayHUD : MonoBehaviour
	{
		public ComponentsProvider	componentProvider;
		public Text					levelNumber;

		protected const string LEVEL_VALUE_PARAMETER = "VALUE";

		private void Awake()
		{
			if (componentProvider == null)
				throw new System.ArgumentNullException("componentProvider");
			componentProvider.Register(this, typeof(GameplayHUD));
		}

		public void Init(int levelIndex)
		{
			LocalizationParamsManager paramsManager = levelNumber.GetComponent<LocalizationParamsManager>();
			// A zero-based index of 4 is shown as 5.
			paramsManager.SetParameterValue(LEVEL_VALUE_PARAMETER, (levelIndex + 1).ToString());
		}

		private void OnDestroy()
		{
			if (componentProvider != null)
				componentProvider.Unregister(this);
		}

	}

}
