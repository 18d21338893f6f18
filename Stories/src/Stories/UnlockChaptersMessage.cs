/*
 * Each frame, shows the text object only while the synchronized game state has unlockAllChapters
 * set, and hides it when that data is unavailable.
 */
using GarraVel;
using AppTemplateMaxi;
using UnityEngine;
using UnityEngine.Events;

namespace Stories
{
	public class UnlockChaptersMessage : MonoBehaviour
	{
		public ComponentsProvider componentsProvider;
		public GameObject text;
		protected GameStateDataSynchronizer _dataSync;
		
		/// <summary>
		/// Resolved lazily; the lookup is retried on each access until it returns non-null.
		/// </summary>
		protected GameStateDataSynchronizer dataSync
		{
			get
			{
				if(_dataSync == null)
				{
					_dataSync = componentsProvider.components.Get<GameStateDataSynchronizer>();
				}
				return _dataSync;
			}
		}
		
		
		private void Update()
		{
			if(dataSync != null && _dataSync.data != null) {
				text.SetActive(_dataSync.data.unlockAllChapters);
			} else {
				text.SetActive(false);
			}
		}
	}
}
