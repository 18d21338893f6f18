/*
 * Reports diamond balance changes (added, spent, updated) with the size of the change and the
 * resulting total.
 */
using GarraVel;

namespace Stories
{
    public class DiamondsEvent : Event
    {
        #region event names
        public const string DIAMONDS_ADDED = "DIAMONDS_ADDED";
        public const string DIAMONDS_SPENT = "DIAMONDS_SPENT";
        public const string DIAMONDS_UPDATED = "DIAMONDS_UPDATED";
        #endregion event names

        #region event properties
        /// <summary>
        /// Setters are protected, so outside code cannot change the values after construction.
        /// </summary>
        public int amount { get; protected set; }
        public long timeLeft { get; protected set; }
        public long total { get; protected set; }
        #endregion event properties

        #region constructors
        /// <summary>
        /// total arrives as an int and widens to the long property without loss, so a total of 1500
        /// reads back as 1500L.
        /// </summary>
        public DiamondsEvent(string name, int amount, int total, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.amount = amount;
            this.total = total;
        }
        #endregion constructors

    }
}
