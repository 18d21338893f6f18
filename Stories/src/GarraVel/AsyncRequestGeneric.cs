using System;

namespace GarraVel
{
    /// <summary>
    /// A request that completes with a result of type TResult. TRequest is the deriving request
    /// type, so callbacks receive it typed.
    /// </summary>
    public abstract class AsyncRequest<TRequest, TResult> : AsyncRequest
        where TRequest : AsyncRequest<TRequest, TResult>
    {
        protected TResult result;

        /// <summary> Valid once IsSucceed is true. </summary>
        public TResult Result { get { return result; } }

        /// <summary> Stores the result and completes the request; ignored once completed. </summary>
        public virtual void NotifySucceed (TResult value)
        {
            if (IsCompleted)return;
            result = value;
            NotifySucceed();
        }

        /// <summary> Request to invoke destination callback when this request completed. </summary>
        public void Wait (Action<TRequest> callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            base.Wait(request => callback((TRequest)request));
        }
    }
}
