using GarraVel;
using Stories.Tests.Media;
using Stories.Tests.Start;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Services
{
	/// <summary>The connectivity check of the booted game: offline with no host map, online once the map sends its host to the replacement server.</summary>
	public class NetworkTests : StartTest
	{
		[Fact]
		public void ConnectivityCheckShowsTheErrorPopupOfflineAndClosesItOnline()
		{
			Boot();
			RunToRoute();
			NetworkConnectionValidator validator = components.Get<NetworkConnectionValidator>();
			PopupManager popups = components.Get<PopupManager>();

			Assert.True(EngineHost.RunUntil(() => popups.CurrentPopup is ConnectionErrorPopup, 300), "offline: no connection popup");
			Assert.False(validator.isOnline);
			Assert.StartsWith("The game was unable to connect", ((ConnectionErrorPopup)popups.CurrentPopup).errorMessage.text);

			ServeOutsideHosts();
			Assert.True(MediaScene.StepUntil(() => validator.isOnline), "online: the check did not pass");
			Assert.True(EngineHost.RunUntil(() => popups.CurrentPopup == null, 120), "online: the connection popup stayed");
		}
	}
}
