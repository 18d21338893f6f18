/*
 * Reports shop bundle changes: a refreshed list of bundles or a single bundle that was bought.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;
using System.Collections.Generic;

namespace Stories
{
    public class ShopEvent : Event
    {
        #region event names
        public const string BUNDLES_UPDATED = "BUNDLES_UPDATED";
        public const string BUNDLE_BOUGHT = "BUNDLE_BOUGHT";
        #endregion event names

        #region event properties
        /// <summary>
        /// The list reference passed in is stored as-is, so listeners see the sender's list
        /// instance.
        /// </summary>
        public List<Bundle> bundles { get; protected set; }
        public Bundle bundle { get; protected set; }
        #endregion event properties

        #region constructors
        /// <summary>
        /// Fills bundles only; bundle stays null.
        /// </summary>
        public ShopEvent(string name, List<Bundle> bundles, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.bundles = bundles;
        }

        /// <summary>
        /// Fills bundle only; bundles stays null.
        /// </summary>
        public ShopEvent(string name, Bundle bundle, bool cancelable = false, bool dontLog = false)
           : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.bundle = bundle;
        }

        #endregion constructors

    }
}
