/*
 * Reminds the player to return to a book one day after the app loses focus, as a DAILY-group
 * notification with priority 1. On each focus loss it cancels its previous notification and
 * schedules a new one. The title and message keys come from the last GAMEPLAY_BOOK_STARTED event,
 * falling back to generic keys when the chapter defines none. As a result, the reminder moves to a
 * day after the latest focus loss.
 */
using UnityEngine;
using System;
using BranoVex.Unity;
using GarraVel;
using AppTemplateMaxi;

namespace Stories
{
    public class LocalNotificationReturnToBookTrigger : ILocalNotificationTypeTrigger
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
                return LocalNotificationTypes.CONTINUE_BOOK.ToString();
            }
        }

        public string notificationGroup
        {
            get
            {
                return LocalNotificationGroup.DAILY.ToString();
            }
        }

        public int groupPriority
        {
            get
            {
                return 1;
            }
        }

        private readonly IEventDispatcher _eventDispatcher;
        protected GameConfig _gameConfig;
        /// <summary>
        /// Localization keys read at scheduling time; they start as the generic return-to-book keys
        /// and are replaced for each started chapter.
        /// </summary>
        protected string notificationTitleKey;
        protected string notificationMessageKey;

        public LocalNotificationReturnToBookTrigger(ComponentsProvider componentsProvider)
        {
            _eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
            _gameConfig = componentsProvider.components.TryGet<GameConfig>();

            notificationTitleKey = LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_TITLE.ToString();
            notificationMessageKey = LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_MESSAGE.ToString();
        }

        /// <summary>
        /// RegisterTrigger calls Activate after the manager has subscribed, so onRequestPush is set
        /// by the time focus is lost.
        /// </summary>
        public void Activate()
        {
            ApplicationUtils.onApplicationFocus += OnApplicationFocus;
            _eventDispatcher.Register("GAMEPLAY_BOOK_STARTED", OnBookStarted);
        }

        private void OnBookStarted(GarraVel.Event obj)
        {
            // The event carries the book id in parameter and the chapter id in parameter2, which
            // is converted to int for the chapter lookup.
            NavigationEvents evt = obj as NavigationEvents;
            string bookId = evt.parameter;
            int chapterId = Convert.ToInt32(evt.parameter2);

            GameConfigChapterDefinition chapterDefinition = _gameConfig.GetBook(bookId).GetChapterConfig(chapterId);
            notificationTitleKey = string.IsNullOrEmpty(chapterDefinition.localNotificationTitleKey) ? LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_TITLE.ToString() : chapterDefinition.localNotificationTitleKey;
            notificationMessageKey = string.IsNullOrEmpty(chapterDefinition.localNotificationMessageKey) ? LocalizationKeys.LOCAL_NOTIFICATION_RETURN_TO_BOOK_MESSAGE.ToString() : chapterDefinition.localNotificationMessageKey;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if(!hasFocus)
            {  
                // Cancelling first removes the pending reminder from the manager's list, so the
                // new one meets no type conflict with it.
                DataUtils.SafeCall<ILocalNotificationTypeTrigger>(onRequestCancel, this); 
                SheduleNotification();              
            }
        }

        private void SheduleNotification()
        {
            // When a key has no translation, Zallezo shows the key itself as the text.
            LocalNotificationData notificationData = new LocalNotificationData(this, GetNextTime(), Zallezo.GetString(notificationTitleKey, notificationTitleKey), Zallezo.GetString(notificationMessageKey, notificationMessageKey), Color.black, OnActionReceived);
            onRequestPush(notificationData);
        }

        private DateTime GetNextTime()
        {
            // Always 24 hours after the moment of scheduling, in local time.
            return DateTime.Now.AddDays(1);
        }

        private void OnActionReceived()
        {
            Debug.Log("ON RETURN TO BOOK ACTION RECEIVED");
        }

        /// <summary>
        /// Undoes both subscriptions made in Activate and is called from the manager's OnDestroy.
        /// </summary>
        public void Clean()
        {
            _eventDispatcher.Unregister("GAMEPLAY_BOOK_STARTED", OnBookStarted);
            ApplicationUtils.onApplicationFocus -= OnApplicationFocus;
        }
    }
}
