/*
 * Carries Unity IAP lifecycle notices (initialization, transaction start/success/failure, package
 * click, overlay show/hide). It names GarraVel.Event in full because the GarraVel namespace is not
 * imported here.
 */
using SpilGames.Unity.Helpers.GameData;
using UnityEngine.Purchasing;

namespace Stories
{
    public class IAPEvent : GarraVel.Event
    {
        #region constants

        public const string IAP_INITALIZATION_SUCCESS = "IAP_INITALIZATION_SUCCESS";
        public const string IAP_INITALIZATION_FAILED = "IAP_INITALIZATION_FAILED";

        public const string IAP_TRANSACTION_STARTED = "IAP_TRANSACTION_STARTED";
        public const string IAP_TRANSACTION_SUCCESS = "IAP_TRANSACTION_SUCCESS";
        public const string IAP_TRANSACTION_FAILED = "IAP_TRANSACTION_FAILED";

        public const string IAP_PACKAGE_CLICKED = "IAP_PACKAGE_CLICKED";

        public const string IAP_SHOW_OVERLAY = "IAP_SHOW_OVERLAY";
        public const string IAP_HIDE_OVERLAY = "IAP_HIDE_OVERLAY";

        #endregion

        #region properties

        /// <summary>
        /// A Unity Purchasing Product; setters are protected, so it is fixed at construction.
        /// </summary>
        public Product product { get; protected set; }

        #endregion

        #region constructors

        /// <summary>
        /// Use this overload for events without a product, such as initialization or overlay
        /// changes; product stays null.
        /// </summary>
        public IAPEvent(string name, bool cancelable = false, bool dontLog = false)
           : base(name, cancelable: cancelable, dontLog: dontLog)
        {
        }

        public IAPEvent(string name, Product product, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.product = product;
        }

        #endregion
    }
}
