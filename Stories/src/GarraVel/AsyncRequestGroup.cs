using System;
using System.Collections.Generic;

namespace GarraVel
{
    /// <summary>
    /// Provides request group, that contains array of subrequests with same data result
    /// and completes with same parameters as its subrequests.
    /// </summary>
    public class AsyncRequestGroup<RequestType, RequestResultType> : IDisposable
        where RequestType: AsyncRequest<RequestType, RequestResultType>
    {
        protected System.Action                           _onCompleted;
        protected List<RequestType>                 _pendingRequests;
        protected bool                              _succeed;
        protected bool                              _failed;
        protected bool                              _disposed;
        protected RequestResultType                 _result;
        protected string                            _failDescription;

        public AsyncRequestGroup ()
        {
            _pendingRequests = new List<RequestType>();
        }

        ~AsyncRequestGroup ()
        {
            Dispose();
        }

        /// <summary> Indicates whether this object is disposed and discarded from any further use. </summary>
        public bool IsDisposed { get { return _disposed; } }

        /// <summary> Indicates whether this instance is succeed.<para/>
        /// Result may or may not be valid if IsSucceed is true. </summary>
        public bool IsSucceed { get { return _succeed; } }

        /// <summary> Indicates whether this instance is failed. </summary>
        public bool IsFailed { get { return _failed; } }

        /// <summary> If IsSucceed is true, property will return actual result. </summary>
        public RequestResultType Result { get { return _result; } }

        /// <summary> If request is failed, that returns failing description. </summary>
        public string FailDescription { get { return _failDescription; } }

        /// <summary> Indicates whether this instance is completed. </summary>
        public bool IsCompleted { get { return _disposed || _succeed || _failed; } }

        /// <summary> Request to invoke destination callback when this request completed. </summary>
        public virtual void Wait (Action callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            if (_succeed || _failed || _disposed)
            {
                callback();
            }
            else
            {
                _onCompleted += callback;
            }
        }

        /// <summary> Request to cancel waiting request. </summary>
        public void CancelWait (Action callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            _onCompleted -= callback;
        }

        /// <summary> Adds request to this group.
        /// <para/>
        /// If request is null, method throws exception.
        /// <para/>If this request group is disposed, method disposes request.
        /// <para/>If this request group failed, method fails provided request.
        /// <para/>If this request group succeed, method notifies request with succeed and provides actual result.
        /// <para/>Removes request from group when its completed in any way.
        /// </summary>
        public virtual void AddRequest (RequestType request)
        {
            // Requests added after the group has completed get the group's outcome at once and are
            // never stored.
            if (request == null)throw new ArgumentNullException();
            if (_disposed)
            {
                request.Dispose();
                return;
            }
            if (_succeed)
            {
                request.NotifySucceed(_result);
                return;
            }
            if (_failed)
            {
                request.NotifyFailed(_failDescription);
                return;
            }

            _pendingRequests.Add(request);
            // When the request completes, including when the group completes it, RemoveRequest
            // drops it. During group completion the list is already null, so this does nothing.
            request.Wait(RemoveRequest);
        }

        /// <summary> Removes completed requests from request group. </summary>
        public virtual void RemoveRequest (RequestType request)
        {
            if (request == null)throw new ArgumentNullException("request");
            if (_pendingRequests != null)
            {
                // Remove returns false for a request the group does not hold, so the last-request
                // hook runs only on a real removal.
                if (_pendingRequests.Remove(request))
                {
                    if (_pendingRequests.Count == 0)
                    {
                        OnLastRequestDisposed();
                    }
                }
            }
        }

        /// <summary> Notify all requests with provided succeed result. </summary>
        public virtual void NotifySucceed (RequestResultType value)
        {
            if (_succeed || _failed || _disposed)return;

            _succeed = true;
            _result = value;

            // A list that is already null means the group was emptied earlier; the flag and result
            // are still kept for later AddRequest calls.
            if (_pendingRequests == null)return;

            var pendingRequests = _pendingRequests;
            // The list is detached before the loop, so the RemoveRequest callbacks raised by each
            // notification cannot change it mid-iteration.
            _pendingRequests = null;
            for (int i = 0, n = pendingRequests.Count; i < n; i++)
            {
                var request = pendingRequests[i];
                // Every pending request receives the same result value as the group.
                request.NotifySucceed(value);
            }
            NotifyCompleted();
        }

        /// <summary> Notify all requests with provided fail description. </summary>
        public virtual void NotifyFailed (string description)
        {
            if (_succeed || _failed || _disposed)return;

            _failed = true;
            _failDescription = description;

            if (_pendingRequests == null)return;
            var pendingRequests = _pendingRequests;
            _pendingRequests = null;
            for (int i = 0, n = pendingRequests.Count; i < n; i++)
            {
                var request = pendingRequests[i];
                request.NotifyFailed(description);
            }
            NotifyCompleted();
        }

        public virtual void Dispose ()
        {
            if (_disposed)return;

            _disposed = true;
            _succeed = false;
            _failed = false;
            // The stored result is reset, so a disposed group does not return a stale value.
            _result = default(RequestResultType);
            _failDescription = null;

            if (_pendingRequests != null)
            {
                var pendingRequests = _pendingRequests;
                _pendingRequests = null;
                for (int i = 0, n = pendingRequests.Count; i < n; i++)
                {
                    var request = pendingRequests[i];
                    request.Dispose();
                }
                // Subclasses get the last-request hook here too, even when disposal empties the
                // group.
                OnLastRequestDisposed();
            }
            NotifyCompleted();
        }

        protected virtual void NotifyCompleted ()
        {
            var onCompleted = _onCompleted;
            if (onCompleted != null)
            {
                _onCompleted = null;
                onCompleted();
            }
        }

        /// <summary>
        /// Hook for subclasses; it runs when the group's pending list becomes empty through removal
        /// or disposal.
        /// </summary>
        protected virtual void OnLastRequestDisposed ()
        { }
    }

    public class AsyncRequestGroup : IDisposable
    {
        protected System.Action                           _onCompleted;
        protected List<AsyncRequest>                     _pendingRequests;
        protected bool                              _succeed;
        protected bool                              _failed;
        protected bool                              _disposed;
        protected string                            _failDescription;

        public AsyncRequestGroup()
        {
            _pendingRequests = new List<AsyncRequest>();
        }

        ~AsyncRequestGroup()
        {
            Dispose();
        }

        /// <summary> Indicates whether this object is disposed and discarded from any further use. </summary>
        public bool IsDisposed { get { return _disposed; } }

        /// <summary> Indicates whether this instance is succeed.<para/>
        /// Result may or may not be valid if IsSucceed is true. </summary>
        public bool IsSucceed { get { return _succeed; } }

        /// <summary> Indicates whether this instance is failed. </summary>
        public bool IsFailed { get { return _failed; } }

        /// <summary> If request is failed, that returns failing description. </summary>
        public string FailDescription { get { return _failDescription; } }

        /// <summary> Indicates whether this instance is completed. </summary>
        public bool IsCompleted { get { return _disposed || _succeed || _failed; } }

        /// <summary> Request to invoke destination callback when this request completed. </summary>
        public virtual void Wait(Action callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            if (_succeed || _failed || _disposed)
            {
                callback();
            }
            else
            {
                _onCompleted += callback;
            }
        }

        /// <summary> Request to cancel waiting request. </summary>
        public void CancelWait(Action callback)
        {
            if (callback == null)throw new ArgumentNullException("callback");
            _onCompleted -= callback;
        }

        /// <summary> Adds request to this group.
        /// <para/>
        /// If request is null, method throws exception.
        /// <para/>If this request group is disposed, method disposes request.
        /// <para/>If this request group failed, method fails provided request.
        /// <para/>If this request group succeed, method notifies request with succeed.
        /// <para/>Removes request from group when its completed in any way.
        /// </summary>
        public virtual void AddRequest(AsyncRequest request)
        {
            // The behaviour is the same as the generic group, but without a result value.
            if (request == null)throw new ArgumentNullException();
            if (_disposed)
            {
                request.Dispose();
                return;
            }
            if (_succeed)
            {
                request.NotifySucceed();
                return;
            }
            if (_failed)
            {
                request.NotifyFailed(_failDescription);
                return;
            }

            _pendingRequests.Add(request);
            request.Wait(RemoveRequest);
        }

        /// <summary> Removes completed requests from request group. </summary>
        public virtual void RemoveRequest(AsyncRequest request)
        {
            if (request == null)throw new ArgumentNullException("request");
            if (_pendingRequests != null)
            {
                if (_pendingRequests.Remove(request))
                {
                    if (_pendingRequests.Count == 0)
                    {
                        OnLastRequestDisposed();
                    }
                }
            }
        }

        /// <summary> Notify all requests with succeed. </summary>
        public virtual void NotifySucceed()
        {
            if (_succeed || _failed || _disposed)return;

            _succeed = true;

            if (_pendingRequests == null)return;

            var pendingRequests = _pendingRequests;
            // The list is detached first, so the RemoveRequest callbacks from each request do
            // nothing during the loop.
            _pendingRequests = null;
            for (int i = 0, n = pendingRequests.Count; i < n; i++)
            {
                var request = pendingRequests[i];
                request.NotifySucceed();
            }
            NotifyCompleted();
        }

        /// <summary> Notify all requests with provided fail description. </summary>
        public virtual void NotifyFailed(string description)
        {
            if (_succeed || _failed || _disposed)return;

            _failed = true;
            _failDescription = description;

            if (_pendingRequests == null)return;
            var pendingRequests = _pendingRequests;
            _pendingRequests = null;
            for (int i = 0, n = pendingRequests.Count; i < n; i++)
            {
                var request = pendingRequests[i];
                request.NotifyFailed(description);
            }
            NotifyCompleted();
        }

        public virtual void Dispose()
        {
            if (_disposed)return;

            _disposed = true;
            _succeed = false;
            _failed = false;
            _failDescription = null;

            if (_pendingRequests != null)
            {
                var pendingRequests = _pendingRequests;
                // The list is detached before disposing, so the re-entrant RemoveRequest calls
                // skip it.
                _pendingRequests = null;
                for (int i = 0, n = pendingRequests.Count; i < n; i++)
                {
                    var request = pendingRequests[i];
                    request.Dispose();
                }
                OnLastRequestDisposed();
            }
            NotifyCompleted();
        }

        protected virtual void NotifyCompleted()
        {
            var onCompleted = _onCompleted;
            if (onCompleted != null)
            {
                _onCompleted = null;
                onCompleted();
            }
        }

        protected virtual void OnLastRequestDisposed()
        { }
    }
}
