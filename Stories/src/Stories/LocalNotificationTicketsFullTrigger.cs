/*
 * Schedules a TICKETS-group notification with priority 0 for the moment KeysGenerator expects keys
 * to be full again. It schedules once on activation and again after every KEYS_USED or KEYS_ADDED
 * event, cancelling its earlier notification first. A notification is requested only while the
 * count is below the maximum, and a night-time target is moved to a morning slot.
 */
using UnityEngine;
using System;
using BranoVex.Unity;
using AppTemplateMaxi;
using GarraVel;

namespace Stories
{
    public class LocalNotificationTicketsFullTrigger: ILocalNotificationTypeTrigger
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
                return LocalNotificationTypes.TICKETS_FULL.ToString();
            }
        }

        public string notificationGroup
        {
            get
            {
                return LocalNotificationGroup.TICKETS.ToString();
            }
        }

        public int groupPriority
        {
            get
            {
                return 0;
            }
        }

        private readonly IEventDispatcher _eventDispatcher;
        private readonly KeysGenerator _keysGenerator;
        public LocalNotificationTicketsFullTrigger(ComponentsProvider componentsProvider)
        {
            _eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
            _keysGenerator = componentsProvider.components.Get<KeysGenerator>();
        }

        /// <summary>
        /// Schedules immediately, which is why LocalNotificationInitializer waits for KeysGenerator
        /// to have the server time before registering this trigger.
        /// </summary>
        public void Activate()
        {
            _eventDispatcher.Register("KEYS_USED", OnKeysValueUpdated);
            _eventDispatcher.Register("KEYS_ADDED", OnKeysValueUpdated);
            ScheduleIfNeeded();
        }

        private void OnKeysValueUpdated(GarraVel.Event evt)
        {
            // Cancelling before rescheduling leaves no stale time behind; when keys are now full,
            // nothing replaces the cancelled notification.
            DataUtils.SafeCall<ILocalNotificationTypeTrigger>(onRequestCancel, this);
            ScheduleIfNeeded();
        }
            
        private void ScheduleIfNeeded()
        {            
            if(!_keysGenerator.IsMaxKeys())
            {
                LocalNotificationData notificationData = new LocalNotificationData(this, GetNextTime(), Zallezo.GetString(LocalizationKeys.LOCAL_NOTIFICATION_TICKETS_TITLE.ToString(), LocalizationKeys.LOCAL_NOTIFICATION_TICKETS_TITLE.ToString()), Zallezo.GetString(LocalizationKeys.LOCAL_NOTIFICATION_TICKETS_MESSAGE.ToString(), LocalizationKeys.LOCAL_NOTIFICATION_TICKETS_MESSAGE.ToString()), Color.black, OnActionReceived);
                onRequestPush(notificationData);
            }
        }           

        private DateTime GetNextTime()
        {
            DateTime regenerationTime = _keysGenerator.GetFullRegenerationTime();
            Debug.LogError("regenerationTime:"+regenerationTime.ToString());

            // Moves night-time targets to 07:30: 03:10 moves to 07:30 the same day, and 23:45
            // moves to 07:30 the next day. Times such as 14:20, exactly 07:30, or 23:00 with
            // Minute 0 are returned unchanged.
            if (regenerationTime.Hour < 7 || (regenerationTime.Hour == 7 && regenerationTime.Minute < 30))
            {
                // The new DateTime keeps the calendar day and drops the seconds.
                return new DateTime(regenerationTime.Year, regenerationTime.Month, regenerationTime.Day, 7, 30, 0);
            }
            else if(regenerationTime.Hour >=23 && regenerationTime.Minute > 0)
            {
                regenerationTime = regenerationTime.AddDays(1);
                return new DateTime(regenerationTime.Year, regenerationTime.Month, regenerationTime.Day, 7, 30, 0);
            }else
            {
                return regenerationTime;
            }
        }

        private void OnActionReceived()
        {
            Debug.Log("TICKET ACTION RECEIVED");
        }   

        /// <summary>
        /// Removes both dispatcher handlers added in Activate.
        /// </summary>
        public void Clean()
        {
            _eventDispatcher.Unregister("KEYS_USED", OnKeysValueUpdated);
            _eventDispatcher.Unregister("KEYS_ADDED", OnKeysValueUpdated);
        }
    }
}
