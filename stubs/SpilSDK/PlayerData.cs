// Stand-in for the publisher SDK's player data (SpilGames.Unity.Helpers.PlayerData: PlayerDataHelper,
// WalletData, InventoryData). The publisher's server kept the wallet, the inventory, the claimed
// reward tokens and the private game state; here they are computed on this machine and kept in a
// local JSON file under Application.persistentDataPath. A new player starts with the initial values
// of the game data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Helpers.GameData;

namespace SpilGames.Unity.Helpers.PlayerData
{
	public class PlayerDataHelper
	{
		class Store
		{
			public string userId;
			public Dictionary<int, int> wallet = new Dictionary<int, int>();
			public Dictionary<int, int> inventory = new Dictionary<int, int>();
			public string privateGameState = string.Empty;
			public List<string> claimedTokens = new List<string>();
		}

		readonly SpilUnityImplementationBase sdk;
		Store store;

		internal string FilePath { get; private set; }

		public WalletData Wallet { get; private set; }
		public InventoryData Inventory { get; private set; }

		internal PlayerDataHelper(SpilUnityImplementationBase sdk, string filePath)
		{
			this.sdk = sdk;
			FilePath = filePath;
			Wallet = new WalletData(this);
			Inventory = new InventoryData(this);
			store = File.Exists(filePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(filePath)) : NewPlayer();
			Save();
		}

		SpilGameDataHelper GameData { get { return sdk.GameData; } }

		Store NewPlayer()
		{
			Store s = new Store { userId = Guid.NewGuid().ToString() };
			foreach (Currency c in GameData.Currencies) s.wallet[c.Id] = c.InitialValue;
			foreach (Item i in GameData.Items) s.inventory[i.Id] = i.InitialValue;
			return s;
		}

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
		}

		internal void Reset()
		{
			store = NewPlayer();
			Save();
		}

		internal string UserId { get { return store.userId; } }

		internal string PrivateGameState
		{
			get { return store.privateGameState ?? string.Empty; }
			set { store.privateGameState = value; Save(); }
		}

		public int GetCurrencyBalance(int currencyId)
		{
			int balance;
			return store.wallet.TryGetValue(currencyId, out balance) ? balance : 0;
		}

		public int GetItemAmount(int itemId)
		{
			int amount;
			return store.inventory.TryGetValue(itemId, out amount) ? amount : 0;
		}

		public bool InventoryHasItem(int itemId)
		{
			return GetItemAmount(itemId) > 0;
		}

		/// <summary>Pays the bundle's prices and adds its items, or fails with a not-enough-currency error.</summary>
		public void BuyBundle(int bundleId, string reason, string location, string reasonDetails = null, string transactionId = null)
		{
			// This stub ignores location, reasonDetails and transactionId: only reason reaches
			// OnPlayerDataUpdated, while the SDK passes them on with the bundle purchase.
			Bundle bundle = GameData.GetBundle(bundleId);
			if (bundle == null)
			{
				sdk.PlayerDataError(SpilUnityImplementationBase.Error("Bundle " + bundleId + " not found"));
				return;
			}
			Change(bundle.Prices.Select(p => new KeyValuePair<int, int>(p.CurrencyId, -p.Value)),
				bundle.Items.Select(i => new KeyValuePair<int, int>(i.Id, i.Amount)), reason);
		}

		/// <summary>Credits a reward token's currencies and items, once per player: false once it was claimed.</summary>
		internal bool ClaimToken(string token, List<RewardObject> reward, string reason)
		{
			if (store.claimedTokens.Contains(token))
			{
				return false;
			}
			store.claimedTokens.Add(token);
			ILookup<bool, KeyValuePair<int, int>> deltas = reward.Select(r => new KeyValuePair<int, int>(int.Parse(r.id), r.amount))
				.ToLookup(d => GameData.GetCurrency(d.Key) != null);
			Change(deltas[true], deltas[false], reason);
			return true;
		}

		/// <summary>Applies all deltas or none; reports what changed through OnPlayerDataUpdated.</summary>
		internal void Change(IEnumerable<KeyValuePair<int, int>> currencyDeltas, IEnumerable<KeyValuePair<int, int>> itemDeltas, string reason)
		{
			PlayerDataUpdatedData updated = new PlayerDataUpdatedData();
			foreach (KeyValuePair<int, int> d in currencyDeltas)
			{
				Currency currency = GameData.GetCurrency(d.Key);
				string problem = currency == null ? "Currency " + d.Key + " not found"
					: GetCurrencyBalance(d.Key) + d.Value < 0 ? "Not enough currency " + currency.Name : null;
				if (problem != null)
				{
					sdk.PlayerDataError(SpilUnityImplementationBase.Error(problem));
					return;
				}
				updated.currencies.Add(new PlayerCurrencyData { id = d.Key, name = currency.Name, delta = d.Value });
			}
			Dictionary<int, int> amounts = new Dictionary<int, int>();
			foreach (KeyValuePair<int, int> d in itemDeltas)
			{
				Item item = GameData.GetItem(d.Key);
				string problem = item == null ? "Item " + d.Key + " not found"
					: GetItemAmount(d.Key) + d.Value < 0 ? "Not enough items " + item.Name : null;
				if (problem != null)
				{
					sdk.PlayerDataError(SpilUnityImplementationBase.Error(problem));
					return;
				}
				amounts[d.Key] = GetItemAmount(d.Key) + d.Value;
			}
			foreach (PlayerCurrencyData c in updated.currencies) store.wallet[c.id] = GetCurrencyBalance(c.id) + c.delta;
			foreach (KeyValuePair<int, int> i in amounts) store.inventory[i.Key] = i.Value;
			Save();
			sdk.PlayerDataUpdated(reason, updated);
		}

		public override string ToString()
		{
			return "PlayerData wallet " + JsonConvert.SerializeObject(store.wallet) + " inventory " + JsonConvert.SerializeObject(store.inventory);
		}
	}

	public class WalletData
	{
		readonly PlayerDataHelper owner;

		internal WalletData(PlayerDataHelper owner) { this.owner = owner; }

		public void Add(int currencyId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null)
		{
			// As in BuyBundle, location, reasonDetails and transactionId are ignored here and in
			// the other Add and Subtract methods, unlike the SDK, which passes them on with the
			// change.
			owner.Change(new[] { new KeyValuePair<int, int>(currencyId, amount) }, new KeyValuePair<int, int>[0], reason);
		}

		public void Subtract(int currencyId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null)
		{
			owner.Change(new[] { new KeyValuePair<int, int>(currencyId, -amount) }, new KeyValuePair<int, int>[0], reason);
		}
	}

	public class InventoryData
	{
		readonly PlayerDataHelper owner;

		internal InventoryData(PlayerDataHelper owner) { this.owner = owner; }

		public void Add(int itemId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null)
		{
			owner.Change(new KeyValuePair<int, int>[0], new[] { new KeyValuePair<int, int>(itemId, amount) }, reason);
		}

		public void Subtract(int itemId, int amount, string reason, string location, string reasonDetails = null, string transactionId = null)
		{
			owner.Change(new KeyValuePair<int, int>[0], new[] { new KeyValuePair<int, int>(itemId, -amount) }, reason);
		}
	}
}
