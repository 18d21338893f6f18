namespace Stories
{
    /// <summary>
    /// The names are the local notification types.
    /// </summary>
    public enum LocalNotificationTypes { CONTINUE_BOOK, ADVERTISE_BOOK, TICKETS_FULL }
}
