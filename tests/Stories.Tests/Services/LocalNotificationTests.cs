using Stories.Tests.Start;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Services
{
	/// <summary>The local reminders, scheduled by the game's triggers as the start registers them.</summary>
	public class LocalNotificationTests : StartTest
	{
		[Fact]
		public void ReturnToBookAndTryBookRemindersCarryTheirOwnKeys()
		{
			firstSceneExtras = root =>
			{
				GameObject go = Child("LocalNotifications", root);
				LocalNotificationInitializer initializer = go.AddComponent<LocalNotificationInitializer>();
				initializer.componentsProvider = provider;
				Registerer(go, go.AddComponent<LocalNotificationManager>(), initializer);
			};
			Boot();
			Assert.True(EngineHost.RunUntil(() => components.Get<KeysGenerator>().isInited, 120));

			EngineHost.SetApplicationFocus(false);

			LocalNotification.Scheduled reminder = Assert.Single(LocalNotification.Pending, n => n.Title == "LOCAL_NOTIFICATION_RETURN_TO_BOOK_TITLE");
			Assert.Equal("LOCAL_NOTIFICATION_RETURN_TO_BOOK_MESSAGE", reminder.Message);
			// book1 has no saved state and no try texts of its own.
			LocalNotification.Scheduled tryBook = Assert.Single(LocalNotification.Pending, n => n.Title == "LOCAL_NOTIFICATION_TRY_BOOK_TITLE");
			Assert.Equal("LOCAL_NOTIFICATION_TRY_BOOK_MESSAGE", tryBook.Message);
		}
	}
}
