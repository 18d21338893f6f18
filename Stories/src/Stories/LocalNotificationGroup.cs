namespace Stories
{
    /// <summary>
    /// The names are the local notification groups.
    /// </summary>
    public enum LocalNotificationGroup { DAILY, ADVERTISE_BOOK, TICKETS }
}
