/*
 * Schedules device local notifications requested by pluggable triggers and checks each new request
 * against those already scheduled. RegisterTrigger subscribes the manager to a trigger's push and
 * cancel callbacks and then usually activates it. A trigger builds LocalNotificationData and
 * raises onRequestPush, and the data is compared with scheduledNotifications for a matching type
 * or group before LocalNotification.SendNotification is called. Cancel requests remove a trigger's
 * entry from both the list and the device, and OnDestroy has every registered trigger undo its
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BranoVex.Unity;
using GarraVel;

namespace Stories
{
    /// <summary>
    /// Type, group and priority are copied from the trigger when the data is built, and conflict
    /// checks compare these copies. id stays 0 until PushNotification stores the value that
    /// SendNotification returns.
    /// </summary>
    [Serializable]
    public class LocalNotificationData
    {
        public string type;
        public string groupType;
        public int priority;
        public ILocalNotificationTypeTrigger trigger;
        public readonly DateTime notificationTime;
        public string titleText;
        public string messageText;
        public Color32 messageColor;
        public Action onAction;
        public string notificationTimeEditorDisplay;
        public int id;

        public LocalNotificationData(ILocalNotificationTypeTrigger trigger, DateTime notificationTime, string titleText, string messageText, Color32 messageColor, Action action = null)
        {
            type = trigger.notificationType;
            groupType = trigger.notificationGroup;
            priority = trigger.groupPriority;
            this.trigger = trigger;
            this.notificationTime = notificationTime;
            this.titleText = titleText;
            this.messageText = messageText;
            this.messageColor = messageColor;
            this.onAction = action;  
            // Keeps a text form of the scheduled time in a plain string field beside the readonly
            // DateTime.
            this.notificationTimeEditorDisplay = notificationTime.ToString();
        }     
    }

    /// <summary>
    /// Contract between the manager and a trigger. RegisterTrigger sets onRequestPush and
    /// onRequestCancel before calling Activate, so a trigger may raise them from Activate onward;
    /// the manager's OnDestroy calls Clean to undo what Activate subscribed.
    /// </summary>
    public interface ILocalNotificationTypeTrigger
    {
        Action<LocalNotificationData> onRequestPush {get; set;}
        Action<ILocalNotificationTypeTrigger> onRequestCancel {get; set;}
        string notificationType { get; }
        string notificationGroup { get; }
        int groupPriority { get; }
        void Activate();
        void Clean();
    }

    public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
    {
        public enum TypeConflictPolicy
        {
            OVERRIDE_WITH_NEW,
            DISCARD_NEW
        }

        public enum GroupConflictPolicy
        {
            OVERRIDE_WITH_NEW,
            DISCARD_NEW,
            PRIORITY_BASED
        }

        public bool NotificationsEnabled
        {
            // Reads the shared push setting with a default of 1, so notifications count as enabled
            // until another value is stored.
            get { return PlayerPrefs.GetInt(PushNotificationsManager.PUSH_NOTIFICATIONS, 1)==1;}
        }

        public List<LocalNotificationData> scheduledNotifications = new List<LocalNotificationData>();
        public GroupConflictPolicy groupConflictPolicy = GroupConflictPolicy.PRIORITY_BASED;
        public bool clearAllNotificationsOnStartup = true;

        /// <summary>
        /// Left at its default, the first member, OVERRIDE_WITH_NEW.
        /// </summary>
        public TypeConflictPolicy typeConflictPolicy;
        protected List<ILocalNotificationTypeTrigger> triggers = new List<ILocalNotificationTypeTrigger>();

        public override void Init()
        {
            base.Init();
            // Removes device notifications left from earlier sessions, which the fresh
            // scheduledNotifications list does not track.
            if(clearAllNotificationsOnStartup)
            {
                LocalNotification.ClearNotifications();
            }
        }

        public void RegisterTrigger(ILocalNotificationTypeTrigger trigger, bool autoActivate = true)
        {
            // Callbacks are attached before Activate, so a push raised during activation, as the
            // tickets trigger does, reaches OnPushRequest.
            triggers.Add(trigger);
            trigger.onRequestPush += OnPushRequest;
            trigger.onRequestCancel += OnCancelRequest;

            if(autoActivate)
            {
                trigger.Activate();
            }
        }

        private void OnPushRequest(LocalNotificationData data)
        {
            // Entries are checked in list order, type before group on each one, and only the first
            // match is resolved. For example, if the first entry shares only the group and the
            // second shares the type, the group policy decides.
            for(int i=0; i<scheduledNotifications.Count; i++)
            {
                LocalNotificationData evt = scheduledNotifications[i];

                if(evt.type==data.type)
                {
                    ResolveTypeConflict(evt, data);
                    return;
                }

                if(evt.groupType==data.groupType)
                {
                    ResolveGroupConflict(evt, data);
                    return;
                }

            }

            PushNotification(data); 
        }

        private void PushNotification(LocalNotificationData data)
        {
            // When notifications are disabled, the data is dropped rather than kept in the list,
            // so a later cancel request for it finds nothing.
            if (NotificationsEnabled)
            {
                scheduledNotifications.Add(data);
                // The delay is the target time minus now, and the returned id is kept for
                // CancelNotification.
                data.id = LocalNotification.SendNotification(data.notificationTime - DateTime.Now, data.titleText, data.messageText, data.messageColor);
            }
        }

        private void ResolveGroupConflict(LocalNotificationData oldNotification, LocalNotificationData newNotification)
        {
            // DISCARD_NEW has no case here, so under it the new notification is dropped and the
            // old one stays.
            switch(groupConflictPolicy)
            {
                case GroupConflictPolicy.OVERRIDE_WITH_NEW:
                    LocalNotification.CancelNotification(oldNotification.id);
                    scheduledNotifications.Remove(oldNotification);                    
                    PushNotification(newNotification);
                    break;

                case GroupConflictPolicy.PRIORITY_BASED:
                    // Only a strictly higher priority wins: an old 1 and a new 2 replaces the old
                    // one, while an old 1 and a new 1 keeps it.
                    if(newNotification.priority>oldNotification.priority)
                    {
                        LocalNotification.CancelNotification(oldNotification.id);
                        scheduledNotifications.Remove(oldNotification); 
                        PushNotification(newNotification);
                    }
                    break;
            }
        }

        private void ResolveTypeConflict(LocalNotificationData oldNotification, LocalNotificationData newNotification)
        {
            // Under DISCARD_NEW nothing runs, so the new notification is dropped.
            switch(typeConflictPolicy)
            {
                case TypeConflictPolicy.OVERRIDE_WITH_NEW:
                    LocalNotification.CancelNotification(oldNotification.id);
                    scheduledNotifications.Remove(oldNotification);                    
                    PushNotification(newNotification);
                    break;
            }
        }

        private void OnCancelRequest(ILocalNotificationTypeTrigger trigger)
        {
            // The match is removed after the loop, since removing from a List during foreach
            // throws; only the first entry for the trigger is cancelled.
            LocalNotificationData evt = null;
            foreach(LocalNotificationData data in scheduledNotifications)
            {
                if(data.trigger == trigger)
                {
                    evt = data;
                    break;
                }
            }

            if(evt!=null)
            {
                LocalNotification.CancelNotification(evt.id);
                scheduledNotifications.Remove(evt);
            }
        }

        public void OnAction(string identifier)
        {
            Debug.Log("Got action " + identifier);
        }

        public void ClearScheduledNotifications()
        {
            scheduledNotifications.Clear();
            LocalNotification.ClearNotifications();
        }

        private void OnDestroy()
        {
            // Each trigger removes the dispatcher and focus handlers it registered in Activate.
            foreach (ILocalNotificationTypeTrigger t in triggers)
            {
                t.Clean();
            }

            triggers = null;
        }
    }
}
