/*
 * Advertises a book the player has not started, two days after the app loses focus, as an
 * ADVERTISE_BOOK-group notification with priority 2. On each focus loss it cancels its pending
 * notification and then looks through the configured books in order for the first one without
 * saved game state. If it finds one, it schedules a notification with that book's try title and
 * message, or with the generic try-book keys. When every book has state, the earlier notification
 * is cancelled and nothing replaces it.
 */
using UnityEngine;
using System;
using BranoVex.Unity;
using GarraVel;
using AppTemplateMaxi;

namespace Stories
{
    public class LocalNotificationTryBookTrigger : ILocalNotificationTypeTrigger
    {
        public Action<LocalNotificationData> onRequestPush { get;set; }

        public Action<ILocalNotificationTypeTrigger> onRequestCancel
        {
            get;
            set;
        }

        public string notificationType
        {
            get
            {
                return LocalNotificationTypes.ADVERTISE_BOOK.ToString();
            }
        }

        public string notificationGroup
        {
            get
            {
                return LocalNotificationGroup.ADVERTISE_BOOK.ToString();
            }
        }

        public int groupPriority
        {
            get
            {
                return 2;
            }
        }

        private readonly IEventDispatcher _eventDispatcher;
        protected GameConfig _gameConfig;
        /// <summary>
        /// Saved game state, looked up by book id to find books that were never started.
        /// </summary>
        protected GameStateDataSynchronizer _dataSynchronizer;
        /// <summary>
        /// These start as return-to-book keys, but CheckForNotPlayedBooks sets both right before
        /// any scheduling, so a scheduled notification uses the chosen book's try keys or their
        /// try-book fallbacks.
        /// </summary>
        protected string notificationTitleKey;
        protected string notificationMessageKey;

        public LocalNotificationTryBookTrigger(ComponentsProvider componentsProvider)
        {
            _eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
            _gameConfig = componentsProvider.components.TryGet<GameConfig>();
            _dataSynchronizer = componentsProvider.components.TryGet<GameStateDataSynchronizer>();
            notificationTitleKey = LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_TITLE.ToString();
            notificationMessageKey = LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_MESSAGE.ToString();
        }

        /// <summary>
        /// Nothing is scheduled here; the first notification waits for the first focus loss.
        /// </summary>
        public void Activate()
        {
            ApplicationUtils.onApplicationFocus += OnApplicationFocus;
        }


        private void OnBookStarted(GarraVel.Event obj)
        {
            NavigationEvents evt = obj as NavigationEvents;
            string bookId = evt.parameter;
            int chapterId = Convert.ToInt32(evt.parameter2);

            GameConfigChapterDefinition chapterDefinition = _gameConfig.GetBook(bookId).GetChapterConfig(chapterId);
            notificationTitleKey = string.IsNullOrEmpty(chapterDefinition.localNotificationTitleKey) ? LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_TITLE.ToString(): chapterDefinition.localNotificationTitleKey;
            notificationMessageKey = string.IsNullOrEmpty(chapterDefinition.localNotificationMessageKey) ? LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_MESSAGE.ToString() : chapterDefinition.localNotificationMessageKey;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if(!hasFocus)
            {
                // The old notification is cancelled even when no unplayed book remains.
                DataUtils.SafeCall<ILocalNotificationTypeTrigger>(onRequestCancel, this); 
                bool showTryPush = CheckForNotPlayedBooks();
                if(showTryPush)
                {
                    SheduleNotification();
                }
            }
        }

        private bool CheckForNotPlayedBooks()
        {
            bool showTryPush = false;
            // A null BookGameStateData marks a book with no saved progress. The loop stops at the
            // first such book in GameConfig order, and that book is the one advertised.
            foreach (var b in _gameConfig.books)
            {
                BookGameStateData book = _dataSynchronizer.data.GetBook(b.bookId);
                if (book == null)
                {
                    // An empty try title falls back to the try-book title key.
                    notificationTitleKey = string.IsNullOrEmpty(b.localNotificationTryTitle) ? LocalizationKeys.LOCAL_NOTIFICATION_TRY_BOOK_TITLE.ToString() : b.localNotificationTryTitle;
                    // The message falls back in the same way, independently of the title.
                    notificationMessageKey = string.IsNullOrEmpty(b.localNotificationTryMessage)? LocalizationKeys.LOCAL_NOTIFICATION_TRY_BOOK_MESSAGE.ToString() : b.localNotificationTryMessage;
                    showTryPush = true;
                    break;
                }
            }
            return showTryPush;
        }

        private void SheduleNotification()
        {
            LocalNotificationData notificationData = new LocalNotificationData(this, GetNextTime(), Zallezo.GetString(notificationTitleKey, notificationTitleKey), Zallezo.GetString(notificationMessageKey, notificationMessageKey), Color.black, OnActionReceived);
            onRequestPush(notificationData);
        }

        private DateTime GetNextTime()
        {
            // A fixed 48 hours after scheduling. The group differs from the return-to-book
            // reminder, so both can be pending at once.
            return DateTime.Now.AddDays(2);
        }

        private void OnActionReceived()
        {
            Debug.Log("TRY BOOK TICKET ACTION RECEIVED");
        }

        /// <summary>
        /// Only the focus handler needs removing, since Activate registers nothing else.
        /// </summary>
        public void Clean()
        {
            ApplicationUtils.onApplicationFocus -= OnApplicationFocus;
        }
    }
}
