/*
 * Tests how the booted game answers the device: the back key on a popup, the app going to the
 * background, and the notch offset on a tall iPhone screen. Each test sets the static
 * Application.platform and Screen size before Boot, so the components built in the first scene
 * read them at start-up. Dispose puts those statics back to a Linux 1080x1920 device so that the
 * next test starts from the same values.
 */
using System.IO;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Start
{
	/// <summary>The device's ways into the started game: its back key, the app going to the background, its platform and screen.</summary>
	public class DeviceTests : StartTest
	{
		public override void Dispose()
		{
			// The base disposes first. The static platform and screen size are reset afterwards
			// because they outlive this instance and the next test's Boot reads them.
			base.Dispose();
			Application.platform = RuntimePlatform.LinuxPlayer;
			Screen.width = 1080;
			Screen.height = 1920;
		}

		/// <summary>The connection popup (offline) with its cancel button, which answers the device's back key as its prefab's does.</summary>
		[Theory]
		[InlineData(RuntimePlatform.Android, true)]
		[InlineData(RuntimePlatform.LinuxPlayer, false)]
		public void BackKeyClosesThePopupOnTopOnAndroidOnly(RuntimePlatform platform, bool closes)
		{
			Application.platform = platform;
			Boot();
			PopupManager popups = components.Get<PopupManager>();
			ConnectionErrorPopup popup = null;
			// The lambda assigns popup while it checks, so after RunUntil returns true the
			// variable holds the shown popup. 400 frames is the limit for the offline connection
			// check to give up and show it.
			Assert.True(EngineHost.RunUntil(() => (popup = popups.CurrentPopup as ConnectionErrorPopup) != null && popup.popupState == PopupState.Showed, 400));
			// DeviceBackButtonListener sits on the hand-made cancel button, so a back press goes
			// through that button's onClick, which is wired to popup.OnCancel.
			GameObject cancel = new GameObject("Cancel", typeof(RectTransform), typeof(Button), typeof(DeviceBackButtonListener));
			cancel.transform.SetParent(popup.transform, false);
			cancel.GetComponent<Button>().onClick.AddListener(popup.OnCancel);

			// Escape is the device back key. The theory expects only the Android case to close the
			// popup.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Run(30);

			// popup == null uses Unity's overloaded equality, so a popup already destroyed by
			// closing counts as closed.
			Assert.Equal(closes, popup == null || popup.popupState != PopupState.Showed);
		}

		[Fact]
		public void DataStoreIsWrittenOutWhenTheAppIsPaused()
		{
			Boot();
			RunToRoute();
			string prefs = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			// A snapshot of the prefs file before the change, used to prove that SetString alone
			// does not rewrite it.
			string written = File.ReadAllText(prefs);
			IDataStore store = components.Get<IDataStore>();
			store.SetString("pauseCheck", "kept");
			EngineHost.Run(2);
			Assert.Equal(written, File.ReadAllText(prefs));

			EngineHost.SetApplicationPaused(true);

			// The next start reads it back from the file.
			EngineHost.Reset();
			// The same store reference is read after EngineHost.Reset, so the value can only come
			// from what the pause wrote to disk.
			Assert.Equal("kept", store.GetString("pauseCheck", null));
		}

		[Theory]
		[InlineData(RuntimePlatform.IPhonePlayer, 1125, 2436, -42f)]
		[InlineData(RuntimePlatform.LinuxPlayer, 1080, 1920, -7f)]
		public void ScreenMovesBelowTheNotchOnTheIPhoneXOnly(RuntimePlatform platform, int width, int height, float top)
		{
			Application.platform = platform;
			Screen.width = width;
			Screen.height = height;
			RectTransform rect = null;
			// Boot runs firstSceneExtras before it activates the scene, so the iPhoneXUIScreen on
			// TopBar starts with the platform and screen size set above.
			firstSceneExtras = root =>
			{
				rect = new GameObject("TopBar", typeof(RectTransform)).GetComponent<RectTransform>();
				rect.SetParent(root.transform, false);
				rect.offsetMax = new Vector2(0f, -7f);
				rect.gameObject.AddComponent<iPhoneXUIScreen>();
			};
			Boot();

			// For the iPhone at 1125x2436, the top offset starts at -7 and is expected to become
			// -42. On Linux at 1080x1920 it stays at -7.
			Assert.Equal(top, rect.offsetMax.y);
		}
	}
}
