using System;

namespace GarraVel
{
    /// <summary>
    /// Provides asynchronous request system that delivers its result with events or callbacks.
    /// </summary>
    public class AsyncRequest
    {
        private System.Action<AsyncRequest> onComplete;
        protected string failDescription;
        protected bool succeed;
        protected bool disposed;
        protected bool failed;

        public AsyncRequest ()
        { }

        /// <summary> Indicates whether this object is disposed and discarded from any further use. </summary>
        public bool IsDisposed { get { return disposed; } }

        /// <summary> Indicates whether this instance is succeed.<para/>
        /// Result may or may not be valid if IsSucceed is true. </summary>
        public bool IsSucceed { get { return succeed; } }

        /// <summary> Indicates whether this instance is failed. </summary>
        public bool IsFailed { get { return failed; } }

        /// <summary> Indicates whether this instance is completed. </summary>
        public bool IsCompleted { get { return disposed || succeed || failed; } }

        public string FailDescription { get { return failDescription; } }

        /// <summary>Notify this request about failing and causes internal
        /// completed and fail events with specific description provided.</summary>
        public virtual void NotifyFailed (string description = null)
        {
            // Each request completes only once; later notifications are ignored.
            if (succeed || disposed || failed)return;
            failed = true;
            // A null or empty description is replaced, so a failed request always has non-empty
            // FailDescription.
            failDescription = !String.IsNullOrEmpty(description) ? description : "Some error occur.";
            NotifyCompleted();
        }

        public virtual void NotifySucceed ()
        {
            if (succeed || disposed || failed)return;
            succeed = true;
            NotifyCompleted();
        }

        void NotifyCompleted ()
        {
            // The handler is detached before the call, so each callback runs exactly once.
            var handler = onComplete;
            if (handler != null)
            {
                onComplete = null;
                handler(this);
            }
        }

        /// <summary>
        /// When this request completes, its outcome is copied to the target: success, failure with
        /// description, or otherwise disposal.
        /// </summary>
        public void Redirect (AsyncRequest request)
        {
            if (request == null)throw new ArgumentNullException("request");
            Wait(new System.Action<AsyncRequest>(redirect_wait));
            void redirect_wait (AsyncRequest a)
            {
                if (IsSucceed)
                    request.NotifySucceed();
                else if (IsFailed)
                    request.NotifyFailed(FailDescription);
                else
                    request.Dispose();
            }
        }

        /// <summary> Request to invoke destination callback when this request completed. </summary>
        public void Wait (System.Action<AsyncRequest> callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            // A completed request calls the callback synchronously, inside Wait.
            if (succeed || disposed || failed)
            {
                callback(this);
            }
            else
            {
                onComplete += callback;
            }
        }

        /// <summary> Request to cancel waiting request. </summary>
        public void CancelWait (System.Action<AsyncRequest> callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            // After completion the handler list is already cleared, so there is nothing to remove.
            if (succeed || disposed || failed)return;
            onComplete -= callback;
        }

        public virtual void Dispose ()
        {
            if (disposed)return;
            // Disposal clears the success and failure flags, so a disposed request reports only
            // IsDisposed.
            disposed = true;
            succeed = false;
            failed = false;
            failDescription = null;
            NotifyCompleted();
        }
    }
}
