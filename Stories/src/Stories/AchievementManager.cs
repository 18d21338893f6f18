/*
 * Tracks player achievements. Each achievement class listens for one or two game events on the
 * shared dispatcher and calls UpdateProgress. AchievementManager builds one such handler for each
 * configured achievement that has not already reached its target. Init must run before
 * CreateAchievements, because it fetches the config and the save synchronizer. The manager hooks
 * each handler's completion callback, and the progress callback of incremental ones, then writes
 * the new progress through the synchronizer and reports it to the social platform.
 */
using System;
using System.Collections.Generic;
using GarraVel;

namespace Stories
{
    /// <summary>
    /// Book complete achievement
    /// </summary>
    public class AchievementBookComplete : BasicAchievement
    {
        /// <summary>
        /// Gives access to the current book and to the saved tracking data, which are read when a
        /// book completes.
        /// </summary>
        protected GameStateDataSynchronizer dataSynchronizer;

        /// <summary>
        /// Registers at construction, so each instance stays subscribed to BOOK_COMPLETED until
        /// Clean is called.
        /// </summary>
        public AchievementBookComplete(GameConfigAchievementDefinition config, GameStateDataSynchronizer dataSynchronizer,IEventDispatcher eventDispatcher) : base(config,eventDispatcher)
        {
            this.dataSynchronizer = dataSynchronizer;
            eventDispatcher.Register(StoriesEvents.BOOK_COMPLETED, OnBookCompleted);
        }

        private void OnBookCompleted(Event obj)
        {
            // Turns the current book's id into a tracking key with GetBookName. That method takes
            // the first run of digits and pads it to three, so "book7" becomes "B007". If no
            // tracking entry exists for that key, nothing is counted.
            BookTrackingGameStateData bookTrakingData = dataSynchronizer.data.tracking.GetBookData(dataSynchronizer.data.tracking.GetBookName(dataSynchronizer.currentBook.bookId));
            // Counts the completion only while the tracked book is not yet flagged finished, so a
            // book already marked finished adds no progress.
            if (bookTrakingData != null && !bookTrakingData.bookFinished)
            {
                UpdateProgress(1);
            }
        }

        /// <summary>
        /// Unregisters before the base cleanup; otherwise the dispatcher keeps the registration for
        /// this instance.
        /// </summary>
        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.BOOK_COMPLETED, OnBookCompleted);
            base.Clean();
        }
    }

    /// <summary>
    /// Chapter complete achievement
    /// </summary>
    public class AchievementChapterComplete : BasicAchievement
    {
        protected GameStateDataSynchronizer dataSynchronizer;

        public AchievementChapterComplete(GameConfigAchievementDefinition config, GameStateDataSynchronizer dataSynchronizer, IEventDispatcher eventDispatcher) : base(config, eventDispatcher)
        {
            this.dataSynchronizer = dataSynchronizer;
            eventDispatcher.Register(StoriesEvents.CHAPTER_COMPLETED, OnChapterComplete);
        }

        private void OnChapterComplete(Event obj)
        {
        }

        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.CHAPTER_COMPLETED, OnChapterComplete);
            base.Clean();
        }
    }

    /// <summary>
    /// Collect token achievement
    /// </summary>
    public class AchievementCollectToken : BasicAchievement
    {
        public AchievementCollectToken(GameConfigAchievementDefinition config, IEventDispatcher eventDispatcher) : base(config, eventDispatcher)
        {
            eventDispatcher.Register(StoriesEvents.TOKEN_CLAIMED, OnTokenCollected);
        }

        /// <summary>
        /// Every TOKEN_CLAIMED event adds one step, whatever the event carries.
        /// </summary>
        private void OnTokenCollected(Event obj)
        {
            UpdateProgress(1);
        }

        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.TOKEN_CLAIMED, OnTokenCollected);
            base.Clean();
        }
    }

    /// <summary>
    /// Facebook save progress achievement
    /// </summary>
    public class AchievementFacebookSaveProgress : BasicAchievement
    {
        public AchievementFacebookSaveProgress(GameConfigAchievementDefinition config, IEventDispatcher eventDispatcher) : base(config, eventDispatcher)
        {
            eventDispatcher.Register(StoriesEvents.FACEBOOK_LOGIN, OnTokenCollected);
        }

        /// <summary>
        /// Adds one step each time FACEBOOK_LOGIN is dispatched.
        /// </summary>
        private void OnTokenCollected(Event obj)
        {
            UpdateProgress(1);
        }

        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.FACEBOOK_LOGIN, OnTokenCollected);
            base.Clean();
        }
    }

    /// <summary>
    /// Place bookmark achievement
    /// </summary>
    public class AchievementPlaceBookmark : BasicAchievement
    {
        public AchievementPlaceBookmark(GameConfigAchievementDefinition config, IEventDispatcher eventDispatcher) : base(config, eventDispatcher)
        {
            eventDispatcher.Register(StoriesEvents.BOOKMARK_PLACED, OnBookmarkPlaced);
        }

        private void OnBookmarkPlaced(Event obj)
        {
            // Every BOOKMARK_PLACED event adds one step.
            UpdateProgress(1);
        }

        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.BOOKMARK_PLACED, OnBookmarkPlaced);
            base.Clean();
        }
    }

    /// <summary>
    /// Premium choice achievement
    /// </summary>
    public class AchievementPremiumChoice : BasicAchievement
    {
        public AchievementPremiumChoice(GameConfigAchievementDefinition config, IEventDispatcher eventDispatcher) : base(config, eventDispatcher)
        {
            eventDispatcher.Register(StoriesEvents.PREMIUM_CHOICE_SELECTED, OnPremiumChoiceSelected);
        }

        private void OnPremiumChoiceSelected(Event obj)
        {
            UpdateProgress(1);
        }

        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.PREMIUM_CHOICE_SELECTED, OnPremiumChoiceSelected);
            base.Clean();
        }
    }

    /// <summary>
    /// Unlock snippet achievement
    /// </summary>
    public class AchievementUnlockSnippet : BasicAchievement
    {
        /// <summary>
        /// Read on token unlocks, to compare the player's token count with each chapter's play
        /// cost.
        /// </summary>
        private PlayerInventory playerInventory;
        private GameConfig gameConfig;

        /// <summary>
        /// Listens to two events. A bought snippet always adds one step, while a token unlock adds
        /// progress only after the chapter check in OnTokenCollected.
        /// </summary>
        public AchievementUnlockSnippet(GameConfigAchievementDefinition config, IEventDispatcher eventDispatcher, PlayerInventory playerInventory, GameConfig gameConfig) : base(config, eventDispatcher)
        {
            this.playerInventory = playerInventory;
            this.gameConfig = gameConfig;
            eventDispatcher.Register(StoriesEvents.SNIPPET_UNLOCKED, OnSnippetBought);
            eventDispatcher.Register(StoriesEvents.SNIPPET_TOKEN_UNLOCKED, OnTokenCollected);
        }

        private void OnTokenCollected(Event obj)
        {
            // The event is read as an AchievementEvent carrying the book and the token name, and
            // the book config is looked up by its bookId.
            AchievementEvent unlockEvent = obj as AchievementEvent;
            GameConfigBookDefinition currentBook = gameConfig.GetBook(unlockEvent.book.bookId);

            // A book without character chapters adds no progress.
            if (currentBook.characterChapters != null)
            {
                foreach (var charChapter in currentBook.characterChapters)
                {
                    // Adds one step for every character chapter tied to this token whose play cost
                    // is strictly below the player's token count. With 3 tokens and a cost of 2 it
                    // counts, with 2 and 2 it does not, and two matching chapters add two steps.
                    if ((charChapter.associatedToken == unlockEvent.tokenName) && (playerInventory.GetTokenCount(unlockEvent.tokenName) > charChapter.playCost))
                        UpdateProgress(1);
                }
            }
        }

        private void OnSnippetBought(Event obj)
        {
            UpdateProgress(1);
        }

        public override void Clean()
        {
            eventDispatcher.Unregister(StoriesEvents.SNIPPET_UNLOCKED, OnSnippetBought);
            eventDispatcher.Unregister(StoriesEvents.SNIPPET_TOKEN_UNLOCKED, OnTokenCollected);
            base.Clean();
        }
    }

    /// <summary>
    /// Creates and owns the live achievement handlers and connects them to saving and social
    /// reporting.
    /// </summary>
    public class AchievementManager
    {
        protected GameComponents gameComponents;
        protected GameConfig gameConfig;
        protected GameStateDataSynchronizer dataSynchronizer;
        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Handlers still in play; OnAchievementCompleted removes each one as it completes.
        /// </summary>
        public readonly List<BasicAchievement> currentAchievements = new List<BasicAchievement>();
        public readonly List<BasicAchievement> allAchievements = new List<BasicAchievement>();
        protected SocialPlatformManager socialPlatform;

        /// <summary>
        /// Only the dispatcher and the social platform are fetched here, with TryGet; the config
        /// and save data wait for Init.
        /// </summary>
        public AchievementManager(GameComponents gameComponents)
        {
            this.gameComponents = gameComponents;

            this.eventDispatcher = gameComponents.TryGet<IEventDispatcher>();
            socialPlatform = gameComponents.TryGet<SocialPlatformManager>();
        }

        /// <summary>
        /// Must be called once the config and the synchronizer are registered, because it builds
        /// the handlers straight away.
        /// </summary>
        public void Init()
        {
            gameConfig = gameComponents.Get<GameConfig>();
            dataSynchronizer = gameComponents.Get<GameStateDataSynchronizer>();
            CreateAchievements();
        }

        public void CreateAchievements()
        {
            // Goes through the configs in their listed order. An achievement whose saved progress
            // already meets its target value is logged and gets no handler, so it never listens
            // for events.
            foreach (var achievement in gameConfig.achievements)
            {
                GameConfigAchievementDefinition achievementConfig = achievement;
                AchievementGameStateData savedData = dataSynchronizer.data.achievementProgress.Find(a => a.achievementID == achievement.achievementID);
                if (savedData != null && savedData.progress >= achievement.value)
                {
                    UnityEngine.Debug.Log("Achievement already " + achievement.achievementID + "completed Skipping configuration.");
                    continue;
                }

                AddAchievement(achievementConfig);
            }
        }
        /// <summary>
        /// Builds the handler for one config and wires it up. Only incremental handlers are seeded
        /// with stored progress and given a progress callback; the others report only on
        /// completion. An unknown type yields null, which is logged as an error and adds nothing.
        /// </summary>
        protected void AddAchievement(GameConfigAchievementDefinition achievement)
        {
            BasicAchievement createdAchievement = CreateAchievementHandler(achievement);
            if (createdAchievement != null)
            {
                createdAchievement.onCompleted += OnAchievementCompleted;
                if (createdAchievement.isIncremental)
                {
                    createdAchievement.InitProgress(GetStoredProgress(achievement.achievementID));
                    createdAchievement.onProgress += OnAchievementProgress;
                }
                currentAchievements.Add(createdAchievement);
                UnityEngine.Debug.Log("Achievement Created: " + achievement.achievementID + " Progress: " + createdAchievement.CurrentProgress + "/" + achievement.value);
            }
            else
            {
                UnityEngine.Debug.LogError("Could not create achievement " + achievement.achievementID + ". Invalid Type " + achievement.achievementType);
            }
        }

        /// <summary>
        /// Rebuilds a handler for a saved entry by id, including one that CreateAchievements
        /// skipped as complete. Returns null when the config does not list the id. Otherwise it
        /// returns the first handler in currentAchievements with that id, which is null if the type
        /// was unknown.
        /// </summary>
        private BasicAchievement CreateAchievement(AchievementGameStateData savedAchievement)
        {
            GameConfigAchievementDefinition achievementConfig = gameConfig.achievements.Find(a => a.achievementID == savedAchievement.achievementID);

            if (achievementConfig != null)
            {
                AddAchievement(achievementConfig);
                return currentAchievements.Find(a => a.config.achievementID == savedAchievement.achievementID);
            }

            return null;
        }

        /// <summary>
        /// Maps the config's achievement type to its handler class, and a type not listed here
        /// returns null. Only the snippet handler also gets the inventory and the config, fetched
        /// with Get at creation time.
        /// </summary>
        protected BasicAchievement CreateAchievementHandler(GameConfigAchievementDefinition achievement)
        {
            switch (achievement.GetAchievementType())
            {
                case AchievementType.CHAPTERS_COMPLETE:
                    return new AchievementChapterComplete(achievement,dataSynchronizer, eventDispatcher);
                case AchievementType.COMPLETE_BOOK:
                    return new AchievementBookComplete(achievement,dataSynchronizer, eventDispatcher);
                case AchievementType.PREMIUM_CHOICE:
                    return new AchievementPremiumChoice(achievement, eventDispatcher);
                case AchievementType.PLACE_BOOKMARK:
                    return new AchievementPlaceBookmark(achievement, eventDispatcher);
                case AchievementType.COLLECT_TOKEN:
                    return new AchievementCollectToken(achievement, eventDispatcher);
                case AchievementType.UNLOCK_SNIPPET:
                    return new AchievementUnlockSnippet(achievement, eventDispatcher, gameComponents.Get<PlayerInventory>(),gameComponents.Get<GameConfig>());
                case AchievementType.FACEBOOK_SAVE_PROGRESS:
                    return new AchievementFacebookSaveProgress(achievement, eventDispatcher);
            }

            return null;
        }

        /// <summary>
        /// The membership check makes completion a one-time step: a later completion signal from
        /// the same handler finds it already removed and does nothing.
        /// </summary>
        protected void OnAchievementCompleted(BasicAchievement achievement)
        {
            if (!currentAchievements.Contains(achievement))
            {
                return;
            }

            currentAchievements.Remove(achievement);

            UnityEngine.Debug.Log("Achievement " + achievement.config.achievementID + " completed!");

            // Saves the final progress before reporting, so the saved value is written whatever
            // the social report returns.
            dataSynchronizer.SaveAchievement(achievement.config.achievementID, achievement.CurrentProgress);
            socialPlatform.ReportAchievementProgress(achievement,OnAchievementCompleteSocial);
        }

        /// <summary>
        /// Runs on every step of an incremental achievement, so the new value is saved and reported
        /// each time, not only at completion.
        /// </summary>
        protected void OnAchievementProgress(BasicAchievement achievement, int progress)
        {
            UnityEngine.Debug.Log("Achievement " + achievement.config.achievementID + " progress: " + progress + "/" + achievement.config.value);
            SetStoredProgress(achievement.config.achievementID, progress);
            socialPlatform.ReportAchievementProgress(achievement, OnAchievementCompleteSocial);
        }

        /// <summary>
        /// Shared callback for all social reports. The result is only logged, and a failed report
        /// is not retried.
        /// </summary>
        private void OnAchievementCompleteSocial(bool result)
        {
            UnityEngine.Debug.Log("Result of passing achievement to social platform: " + result);
        }

        /// <summary>
        /// Returns 0 when there is no saved entry, so a new incremental achievement starts from
        /// zero.
        /// </summary>
        protected int GetStoredProgress(string achievementId)
        {
            AchievementGameStateData achievementProgressState = dataSynchronizer.data.achievementProgress.Find(a => a.achievementID == achievementId);
            if (achievementProgressState != null)
            {
                return achievementProgressState.progress;
            }

            return 0;
        }

        protected void SetStoredProgress(string achievementId, int progress)
        {
            dataSynchronizer.SaveAchievement(achievementId, progress);
        }

        /// <summary>
        /// Function will check which achievements are restored from social net, pass them to the "achievement passed " flow and update progress bar
        /// </summary>
        public void RecoverAchievements()
        {
            // A saved entry with a live handler is reported as it is. Otherwise a handler is
            // rebuilt through CreateAchievement, which puts it back in currentAchievements with
            // its callbacks, and then reported. An entry whose config is missing gives a null
            // handler here.
            foreach (var savedAchievement in dataSynchronizer.data.achievementProgress)
            {
                BasicAchievement achievement = currentAchievements.Find(a => a.config.achievementID == savedAchievement.achievementID);
                
                if (achievement != null)
                {
                    socialPlatform.ReportAchievementProgress(achievement, OnAchievementCompleteSocial);
                }
                else
                {
                    achievement = CreateAchievement(savedAchievement);
                    socialPlatform.ReportAchievementProgress(achievement,OnAchievementCompleteSocial);
                }
                
            }
        }
    }
}
