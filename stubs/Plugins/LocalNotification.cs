// Stand-in for the Android local-notification plug-in (global LocalNotification): scheduled notifications are kept
// in a list with their ids until cancelled or cleared; Pending shows them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    /// <summary>A notification waiting for its time.</summary>
    public class Scheduled
    {
        public int Id { get; internal set; }
        public DateTime FireTime { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public Color32 BgColor { get; internal set; }
    }

    static readonly List<Scheduled> pending = new List<Scheduled>();
    static int lastId;

    public static IReadOnlyList<Scheduled> Pending
    {
        get { return pending.AsReadOnly(); }
    }

    /// <summary>Schedules a notification after delay; returns its id.</summary>
    public static int SendNotification(TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null)
    {
        var notification = new Scheduled { Id = ++lastId, FireTime = DateTime.Now + delay, Title = title, Message = message, BgColor = bgColor };
        pending.Add(notification);
        return notification.Id;
    }

    public static void CancelNotification(int id)
    {
        pending.RemoveAll(n => n.Id == id);
    }

    public static void ClearNotifications()
    {
        pending.Clear();
    }
}
