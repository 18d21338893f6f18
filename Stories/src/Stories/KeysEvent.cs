/*
 * Reports key balance changes and the countdown to the next key. Each constructor fills its own
 * set of fields, and the others stay at zero or false.
 */
using GarraVel;

namespace Stories
{
    public class KeysEvent : Event
    {
        #region event names
        public const string KEYS_ADDED = "KEYS_ADDED";
        public const string KEYS_USED = "KEYS_USED";
        public const string UPDATE_KEY_VALUE = "UPDATE_KEY_VALUE";
        public const string UPDATE_NEXT_KEY_TIME = "UPDATE_NEXT_KEY_TIME";
        #endregion event names

        #region event properties
        /// <summary>
        /// Setters are protected, so values come only from the constructors.
        /// </summary>
        public int amount { get; protected set; }
        public bool showTime { get; protected set; }
        public long timeLeft { get; protected set; }
        public long total { get; protected set; }
        #endregion event properties

        #region constructors
        /// <summary>
        /// Fills amount and total; showTime stays false and timeLeft stays 0.
        /// </summary>
        public KeysEvent(string name, int amount, int total, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.amount = amount;
            this.total = total;
        }
        /// <summary>
        /// Fills the timer fields only; amount and total stay 0.
        /// </summary>
        public KeysEvent(string name, bool showTime, long timeLeft, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.showTime = showTime;
            this.timeLeft = timeLeft;
        }
        #endregion constructors

    }
}
