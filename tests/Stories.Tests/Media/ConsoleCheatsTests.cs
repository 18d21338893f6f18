using Garravel.Console;
using GarraVel;
using SpilGames.Unity;
using Stories.Tests.Framework;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Media
{
	public class ConsoleCheatsTests : EngineTest
	{
		[Fact]
		public void CheatsRunByNameChangeWalletInventoryAndConfig()
		{
			Fields.SetStatic(typeof(Spil), "instance", null);
			var dispatcher = new EventDispatcher("app");
			var wallet = new PlayerWallet();
			wallet.Init(dispatcher);
			var inventory = new PlayerInventory();
			inventory.Init(dispatcher);
			var config = new GameConfig();
			var console = new GameObject("SmartConsole").AddComponent<SmartConsole>();
			var components = new GameComponents();
			components.Register(dispatcher, typeof(IEventDispatcher));
			components.Register(wallet);
			components.Register(inventory);
			components.Register(config);
			components.Register(console);
			int diamonds = wallet.diamonds, keys = inventory.keys;
			new ConsoleCheats(components).Init();

			Assert.True(console.ExecuteLine("Add_Diamonds 25"));
			Assert.True(console.ExecuteLine("Spent_Diamonds 5"));
			Assert.True(console.ExecuteLine("Add_Keys 3"));
			Assert.True(console.ExecuteLine("Fast_Testing_Enable"));
			Assert.False(console.ExecuteLine("Add_Rubies 5"));

			Assert.Equal(diamonds + 20 + 975, wallet.diamonds);
			Assert.Equal(keys + 3 + 18, inventory.keys);
			Assert.Equal(0f, config.CLICK_DELAY);
			Assert.True(config.INSTANT_BACKGROUND_ENABLED);

			console.ExecuteLine("Reset_Keys");
			Assert.Equal(0, inventory.keys);
		}
	}
}
