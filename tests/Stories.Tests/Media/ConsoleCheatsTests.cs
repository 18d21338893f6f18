/*
 * Boots the game through StartTest and drives the SmartConsole it provides. ExecuteLine runs each
 * cheat by name and returns false for a name it does not know. The console's GameObject is
 * switched on and off by TOGGLE_CONSOLE events sent through the event dispatcher.
 */
using AppTemplateMaxi;
using Garravel.Console;
using GarraVel;
using Stories.Tests.Start;
using Xunit;

namespace Stories.Tests.Media
{
	public class ConsoleCheatsTests : StartTest
	{
		/// <summary>The console and its cheats come with the start's first scene.</summary>
		[Fact]
		public void AfterBootCheatsRunByNameAndTheConsoleToggles()
		{
			Boot();
			RunToRoute();
			var console = components.Get<SmartConsole>();
			var wallet = components.Get<PlayerWallet>();
			var inventory = components.Get<PlayerInventory>();
			var config = components.Get<GameConfig>();
			int diamonds = wallet.diamonds, keys = inventory.keys;

			Assert.True(console.ExecuteLine("Add_Diamonds 25"));
			Assert.True(console.ExecuteLine("Spent_Diamonds 5"));
			Assert.True(console.ExecuteLine("Add_Keys 3"));
			Assert.True(console.ExecuteLine("Fast_Testing_Enable"));
			Assert.False(console.ExecuteLine("Add_Rubies 5"));

			// 25 − 5 gives the +20. The further 975 diamonds and 18 keys come from the other
			// commands that returned true, so any change to what a cheat grants shows up here.
			Assert.Equal(diamonds + 20 + 975, wallet.diamonds);
			Assert.Equal(keys + 3 + 18, inventory.keys);
			Assert.Equal(0f, config.CLICK_DELAY);
			Assert.True(config.INSTANT_BACKGROUND_ENABLED);
			// Reset_Keys sets the count to 0, whatever it was before.
			console.ExecuteLine("Reset_Keys");
			Assert.Equal(0, inventory.keys);

			var events = components.Get<IEventDispatcher>();
			Assert.False(console.gameObject.activeSelf);
			events.Dispatch(new SmartConsoleEvent(SmartConsoleEvent.TOGGLE_CONSOLE));
			Assert.True(console.gameObject.activeSelf);
			events.Dispatch(new SmartConsoleEvent(SmartConsoleEvent.TOGGLE_CONSOLE));
			Assert.False(console.gameObject.activeSelf);
		}
	}
}
