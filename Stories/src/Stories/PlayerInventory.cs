/*
 * Tracks the player's keys, bookmarks and other named items on top of the Spil player inventory.
 * Init runs once: it loads the key count into a local total, maps each game-data item name to its
 * id, and registers a reload on CONNECT_COMPLETE. Keys are counted locally, changed together with
 * each inventory call and announced through KeysEvent. Bookmarks and other items are read from the
 * Spil inventory on each request. Most add and use methods return silently until Init has run.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using SpilGames.Unity;
using SpilGames.Unity.Helpers.GameData;
using UnityEngine;

namespace Stories
{
    public class PlayerInventory
    {
        public enum AddItemReason
        {
            Regeneration,
            IAP,
            CHEAT_COMMAND
        }

        public enum UseItemReason
        {
            START_NEW_CHAPTER,
            REPLAY_CHAPTER,
            BOOKMARK_CHAPTER_PROGRESS,
            CHEAT_COMMAND,
            ItemUsed
        }
        
        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Local key total returned by keys. AddKeys and UseKeys change it alongside the Spil call,
        /// and Init and CONNECT_COMPLETE reload it from Spil.
        /// </summary>
        protected int expectedKeyCount;
    
        protected readonly int BOOKMARKS_ID = 100285;
        protected readonly int KEYS_ID      = 100284;
        
        /// <summary>
        /// Maps item name to Spil item id. Init fills it from the game data, and AddToken,
        /// IsPremiumChoiceAvaiable, GetTokenCount and IsChapterBought look names up here.
        /// </summary>
        protected Dictionary<string, int> itemMap = new Dictionary<string, int>();

        public PlayerInventory()
        {

        }
        
        public bool inited { get; protected set; }
        
        
        public int keys {
            get { return expectedKeyCount; }
        }

        public int bookmarks {
            // Read from Spil on each access, falling back to 0 when the item is absent.
            get { return Spil.PlayerData.InventoryHasItem(BOOKMARKS_ID) ? Spil.PlayerData.GetItemAmount(BOOKMARKS_ID) : 0; }
        }

        /// <summary>
        /// Guarded so that a second call does nothing. UPDATE_KEY_VALUE reports a 0 delta together
        /// with the loaded total.
        /// </summary>
        public void Init(IEventDispatcher eventDispatcher) {
            if (inited) {
                return;
            }

            inited = true;

            expectedKeyCount = Spil.PlayerData.InventoryHasItem(KEYS_ID) ? Spil.PlayerData.GetItemAmount(KEYS_ID) : 0;

            this.eventDispatcher = eventDispatcher;
            foreach (Item gameDataItem in Spil.GameData.Items) {
                itemMap.SetElement(gameDataItem.Name, gameDataItem.Id);
            }
            
            Debug.Log("Player Inventory Initialized");
            Debug.Log("Keys: " + keys);
            Debug.Log("Bookmarks: " + bookmarks);

            eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE",0, keys));
            
            eventDispatcher.Register("CONNECT_COMPLETE", OnFBConnect);
        }

        private void OnFBConnect(GarraVel.Event obj)
        {
            // Reloads the key total from Spil and broadcasts it again with a 0 delta.
            expectedKeyCount = Spil.PlayerData.InventoryHasItem(KEYS_ID) ? Spil.PlayerData.GetItemAmount(KEYS_ID) : 0;
            eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE",0, keys));
        }

        /// <summary>
        /// Adds exactly one of the named item. An unknown name logs an error and adds nothing.
        /// </summary>
        public void AddToken(string tokenId, string reason, string reasonDetails, string location, string transactionId = ""){
            if (inited == false) {
                return;
            }

            if (itemMap.ContainsKey(tokenId) == false) {
                Debug.LogError("Unknown token " + tokenId);
                return;
            }
            
            Spil.PlayerData.Inventory.Add(itemMap[tokenId], 1, reason, location, reasonDetails);
        }
        
        public void ResetTokens() {
            // Subtracts the full current amount of each mapped item, tagged CHEAT_COMMAND with
            // Console; items at zero are skipped.
            foreach (KeyValuePair<string, int> inventoryItem in itemMap) {     
                if (Spil.PlayerData.GetItemAmount(inventoryItem.Value) > 0) {
                    Spil.PlayerData.Inventory.Subtract(inventoryItem.Value, Spil.PlayerData.GetItemAmount(inventoryItem.Value), UseItemReason.CHEAT_COMMAND.ToString(), "Console");
                }
            }
        }
        
        /// <summary>
        /// Forwards reason.ToString(), so AddItemReason.IAP is recorded as IAP. KEYS_ADDED carries
        /// the added amount and the new total: adding 3 to 5 sends 3 and 8.
        /// </summary>
        public void AddKeys(int amount, AddItemReason reason, string location, string reasonDetails, string transactionId =""){
            if (inited == false) {
                return;
            }
           
            expectedKeyCount += amount;
            
            Spil.PlayerData.Inventory.Add(KEYS_ID, amount, reason.ToString(), location, reasonDetails, transactionId);
            eventDispatcher.Dispatch(new KeysEvent("KEYS_ADDED", amount, keys));
        }

        /// <summary>
        /// Same as above but takes a free-form reason string; IAPManager uses this overload.
        /// </summary>
        public void AddKeys(int amount, string reason, string location, string reasonDetails, string transactionId =""){
            if (inited == false) {
                return;
            }
            
            expectedKeyCount += amount;
            
            Spil.PlayerData.Inventory.Add(KEYS_ID, amount, reason, location, reasonDetails, transactionId);
            eventDispatcher.Dispatch(new KeysEvent("KEYS_ADDED", amount, keys));
        }

        public void UseKeys(int amount, string reason, string location, string reasonDetails){
            if (inited == false) {
                return;
            }
            
            // The local total drops before Spil is told, and KEYS_USED reports the amount used and
            // the new total.
            expectedKeyCount -= amount;

            Spil.PlayerData.Inventory.Subtract(KEYS_ID, amount, reason, location, reasonDetails);
            eventDispatcher.Dispatch(new KeysEvent("KEYS_USED", amount, keys));
        }

        public void AddBookmarks(int amount, AddItemReason reason, string location, string transactionId = ""){
            if (inited == false) {
                return;
            }
            
            // Bookmarks keep no local count, and reasonDetails is sent empty.
            Spil.PlayerData.Inventory.Add(BOOKMARKS_ID, amount, reason.ToString(), location, string.Empty, transactionId);
        }

        public void UseBookmarks(int amount, UseItemReason reason, string reasonDetails, string location){
            if (inited == false) {
                return;
            }

            string customReason = string.Empty;
            // ItemUsed is recorded as the text Item used; every other reason is recorded as its
            // enum name, such as REPLAY_CHAPTER.
            if (reason == UseItemReason.ItemUsed) {
                customReason = "Item used";
            }
            
            Spil.PlayerData.Inventory.Subtract(BOOKMARKS_ID, amount, 
                !string.IsNullOrEmpty(customReason) ? customReason : reason.ToString(), location, reasonDetails);
        }
        
        //store logic begins here
        public bool IsPremiumChoiceAvaiable(string choiceId){
            // Returns false before Init. After Init, the choice name is resolved through itemMap,
            // and owning any amount counts as available.
            if (inited == false) {
                return false;
            }
            return Spil.PlayerData.InventoryHasItem(itemMap.GetElement(choiceId));
        }

        /// <summary>
        /// Logs an error when called before Init, and returns whether Init has run.
        /// </summary>
        protected bool CheckInited() {
            if (inited == false) {
                Debug.LogError("Trying to use Player Data before it was inited");
            }
            return inited;
        }

        /// <summary>
        /// Has no inited check. The name goes straight through itemMap, and a missing item counts
        /// as 0.
        /// </summary>
        public int GetTokenCount(string tokenId)
        {
            int id = itemMap.GetElement(tokenId);
            return Spil.PlayerData.InventoryHasItem(id) ? Spil.PlayerData.GetItemAmount(id) : 0;
        }

        /// <summary>
        /// Owning any amount of the chapter item counts as the chapter being bought.
        /// </summary>
        public bool IsChapterBought(string chapterItemName)
        {
            int idChapterBook = itemMap.GetElement(chapterItemName);
            return Spil.PlayerData.InventoryHasItem(idChapterBook);
        }
    }
}
