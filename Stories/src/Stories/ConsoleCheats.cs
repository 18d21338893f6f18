/*
 * Registers developer console commands that change the player's inventory, wallet, saved book
 * progress and game config flags. The constructor only stores the component registry. Init
 * resolves the inventory, wallet, dispatcher and console from that registry and registers the
 * commands once, guarded by initialized, so the registry must already hold them when Init runs.
 * Handlers that take an argument strip their command name and one space from parameters and parse
 * the rest. A bare command with no argument is shorter than that prefix, so Substring throws.
 */
using UnityEngine;
using GarraVel;
using Garravel.Console;
using System;

namespace Stories
{
    public class ConsoleCheats
    {
        protected GameComponents gameComponents;
        protected PlayerInventory playerInventory;
        protected PlayerWallet playerWallet;
        protected IEventDispatcher eventDispatcher;
        /// <summary>
        /// Makes Init safe to call more than once: commands are registered only on the first call.
        /// </summary>
        private bool initialized = false;

        public ConsoleCheats(GameComponents gameComponents)
        {
            this.gameComponents = gameComponents;
        }

        public void Init()
        {
            if (!initialized)
            {
                playerInventory = gameComponents.Get<PlayerInventory>();
                playerWallet = gameComponents.Get<PlayerWallet>();
                eventDispatcher = gameComponents.Get<IEventDispatcher>();

                var console = gameComponents.Get<SmartConsole>();
                console.RegisterCommand("Add_Keys", "Add_Keys 1", "Adds a given amount of keys to player", OnAddKeys);
                console.RegisterCommand("Add_Bookmarks", "Add_Bookmarks 1", "Adds a given amount of bookmarks to player", OnAddBookmarks);
                console.RegisterCommand("Add_Diamonds", "Add_Diamonds 10", "Adds a given amount of diamonds to player", OnAddDiamonds);
                console.RegisterCommand("Reset_Keys", "Rest_Keys", "Removes all keys from player", OnResetKeys);
                console.RegisterCommand("Reset_Bookmarks", "Rest_Bookmarks", "Adds a given amount of bookmarks to player", OnResetBookmarks);
                console.RegisterCommand("Spent_Diamonds", "Spent_Diamonds 10", "Spent a given amount of diamonds from player", OnSpentDiamonds);
                console.RegisterCommand("Set_Typewritter", "Set_Typewritter false", "Set a typewritter effect on or off", OnSetTypewritter);
                console.RegisterCommand("Disable_Click_Delay", "Disable_Click_Delay", "Disables click delay in build", OnDisableClickDeleay);
                console.RegisterCommand("Set_Default_name", "Set_Default_name", "Sets default name in customziation", OnSetDefaultName);
                console.RegisterCommand("Reset_Tokens","Reset_Tokens", "Reset all tokens from player account", OnResetTokens);
                console.RegisterCommand("Unlock_All_Chapters", "Unlock_All_Chapters", "Unlocks All Chapters", OnUnlockAllChapters);
                console.RegisterCommand("Reset_All_Chapters", "Reset_All_Chapters", "Resets All Chapters and disables unlock all", OnResetAllChapters);
                console.RegisterCommand("Finish_Chapter", "Finish_Chapter", "Finish Current Chapter", FinishCurrentChapter);
                console.RegisterCommand("Auto_Forward_Enable", "Auto_Forward_Enable", "Enable auto forward on finger hold (debug only)", OnAutoForwardEnable);
                console.RegisterCommand("Auto_Forward_Disable", "Auto_Forward_Disable", "Disable auto forward on finger hold ", OnAutoForwardDisable);
                console.RegisterCommand("Instant_Backgrounds_Change_Enable", "Instant_Backgrounds_Change_Enable", "Enable instant background transitions", OnInstantBackgroundEnable);
                console.RegisterCommand("Instant_Backgrounds_Change_Disable", "Instant_Backgrounds_Change_Disable", "Disable instant background transitions", OnInstantBackgroundDisable);
                console.RegisterCommand("Fast_Testing_Enable", "Fast_Testing_Enable", "Enable Click Delay, Auto Forward and Instant Background Changes and grants diamonds and tickets in one cheat command", OnFastTestingEnable);
                console.RegisterCommand("Fast_Testing_Disable", "Fast_Testing_Disable", "Disable Click Delay, Auto Forward and Instant Background Changes in one cheat command", OnFastTestingDisable);
                initialized = true;
            }
        }

        private void FinishCurrentChapter(string parameters)
        {
            // The Unity bool conversion skips a null or destroyed traverser. Otherwise the
            // traverser's chapter-end subscribers are called through SafeCall, as if the chapter
            // had finished.
            var dundyTraverser = gameComponents.Get<ArticyTraverser>();
            if(dundyTraverser)
                dundyTraverser.onChapterEnded.SafeCall();
        }
         
        private void OnResetAllChapters(string parameters)
        {
            var gameStateDataSync = gameComponents.Get<GameStateDataSynchronizer>();
            // Clears the unlock flag, resets every started book, then marks the synchronizer
            // dirty.
            gameStateDataSync.data.unlockAllChapters = false;
            foreach (var bookData in gameStateDataSync.data.startedBooks)
            {
                bookData.ResetBook();
            }

            gameStateDataSync.SetDirty();
        }

        private void OnUnlockAllChapters(string parameters)
        {
            var gameStateDataSync = gameComponents.Get<GameStateDataSynchronizer>();
            // This only sets the flag and, unlike the reset command, does not call SetDirty.
            gameStateDataSync.data.unlockAllChapters = true;
        }

        private void OnResetTokens(string parameters)
        {
            // Tokens are cleared both in the inventory and in each started book's collected list,
            // and then ForceFlush is called.
            playerInventory.ResetTokens();
            var gameStateDataSync = gameComponents.Get<GameStateDataSynchronizer>();
            foreach (var bookData in gameStateDataSync.data.startedBooks)
            {
                bookData.collectedTokens.Clear();
            }

            gameStateDataSync.ForceFlush();
        }

        private void OnSetTypewritter(string parameters)
        {
            // For example, "Set_Typewritter false" leaves "false", which turns the effect off
            // through the static DISABLE_EFFECT flag. bool.Parse accepts true or false in any
            // letter case and throws on any other text.
            bool state = bool.Parse(parameters.Substring("Set_Typewritter ".Length));
            TextTypewriteEffect.DISABLE_EFFECT = !state;
        }

        private void OnSetDefaultName(string parameters)
        {
            // Dispatches a customization-chosen event that carries a fixed name value.
            eventDispatcher.Dispatch(new UICustomizationEvent("CUSTOMIZATION_ELEMENT_CHOSEN", "Robin", false, false));
        }

        private void OnDisableClickDeleay(string parameters)
        {
            // A click delay of 0 turns the delay off; Fast_Testing_Disable puts back 0.15.
            gameComponents.TryGet<GameConfig>().CLICK_DELAY = 0;
        }

        private void OnAutoForwardEnable(string parameters)
        {
            GameConfig gameConfig = gameComponents.TryGet<GameConfig>();
            gameConfig.AUTO_FORWARD_ENABLED = true;
        }

        private void OnAutoForwardDisable(string parameters)
        {
            gameComponents.TryGet<GameConfig>().AUTO_FORWARD_ENABLED = false;
        }

        private void OnInstantBackgroundEnable(string parameters)
        {
            gameComponents.TryGet<GameConfig>().INSTANT_BACKGROUND_ENABLED = true;
        }

        private void OnInstantBackgroundDisable(string parameters)
        {
            gameComponents.TryGet<GameConfig>().INSTANT_BACKGROUND_ENABLED = false;
        }

        /// <summary>
        /// Combines the three config switches and also grants 975 diamonds and 18 keys.
        /// </summary>
        private void OnFastTestingEnable(string parameters)
        {
            gameComponents.TryGet<GameConfig>().AUTO_FORWARD_ENABLED = true;
            gameComponents.TryGet<GameConfig>().INSTANT_BACKGROUND_ENABLED = true;
            gameComponents.TryGet<GameConfig>().CLICK_DELAY = 0;

            playerWallet.AddDiamonds(975, PlayerWallet.AddCurrencyReason.CHEAT_COMMAND, "Console", "Console", "consoleMockupTransaction");
            playerInventory.AddKeys(18, PlayerInventory.AddItemReason.CHEAT_COMMAND, "Console", "Console", "");
        }

        private void OnFastTestingDisable(string parameters)
        {
            gameComponents.TryGet<GameConfig>().AUTO_FORWARD_ENABLED = false;
            gameComponents.TryGet<GameConfig>().INSTANT_BACKGROUND_ENABLED = false;
            // 0.15 is the click delay that this command restores.
            gameComponents.TryGet<GameConfig>().CLICK_DELAY = 0.15f;
        }

        private void OnResetBookmarks(string parameters)
        {
            // Uses up the player's whole current bookmark count.
            playerInventory.UseBookmarks(playerInventory.bookmarks, PlayerInventory.UseItemReason.CHEAT_COMMAND, "Console", "Console");
        }

        private void OnResetKeys(string parameters)
        {
            // Uses up the whole current key count; the reason is passed as the enum member's name
            // string.
            playerInventory.UseKeys(playerInventory.keys, PlayerInventory.UseItemReason.CHEAT_COMMAND.ToString(), "Console", "Console");
        }

        private void OnAddKeys(string parameters)
        {
            // For example, "Add_Keys 5" leaves "5", so 5 keys are added. int.Parse throws on text
            // that is not a number.
            int value = int.Parse(parameters.Substring("Add_Keys ".Length));
            playerInventory.AddKeys(value, PlayerInventory.AddItemReason.CHEAT_COMMAND, "Console", "Console", "");
        }

        private void OnAddBookmarks(string parameters)
        {
            int value = int.Parse(parameters.Substring("Add_Bookmarks ".Length));
            playerInventory.AddBookmarks(value, PlayerInventory.AddItemReason.CHEAT_COMMAND, "Console", "");
        }

        private void OnAddDiamonds(string parameters)
        {
            // For example, "Add_Diamonds 10" adds 10 diamonds.
            int value = int.Parse(parameters.Substring("Add_Diamonds ".Length));
            playerWallet.AddDiamonds(value, PlayerWallet.AddCurrencyReason.CHEAT_COMMAND, "Console", "Console", "consoleMockupTransaction");
        }

        private void OnSpentDiamonds(string parameters)
        {
            int value = int.Parse(parameters.Substring("Spent_Diamonds ".Length));
            // Spends the parsed amount; for example, "Spent_Diamonds 10" spends 10.
            playerWallet.SpentDiamonds(value, PlayerWallet.SpentCurrencyReason.CHEAT_COMMAND, "Console", "consoleMockupTransaction");
        }
    }
}
