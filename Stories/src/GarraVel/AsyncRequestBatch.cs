/*
 * Groups several AsyncRequest instances and turns their separate outcomes into one outcome for the
 * batch. The constructor subscribes OnSubRequestComplete to each sub request. A completion can end
 * the batch early: a cancelled sub does so when oneCanceledCancelAll is set, and a failed sub does
 * so when oneFailedCancelAll is set. Otherwise each completion is counted, and when the count
 * reaches the number of subs the batch tallies their states to pick success, failure or disposal.
 * Ending the batch cancels the subscriptions, disposes subs still running and fires the Wait
 * callbacks once.
 */
using System;
using System.Collections.Generic;


namespace GarraVel
{
    /// <summary>
    /// Provides combining multiple request in one group.
    /// <para/>- Batch is completed when:
    /// <para/>- - All request completed, IsSucceed is True.
    /// <para/>- - One of request failed and requireAllToSuccess is True, IsFailed is True.
    /// <para/>- - Requested and oneCanceledCancelAll is True, IsCompleted is True.
    /// <para/>- - Requested, oneCanceledCancelAll is False and all request completed, IsSucceed is True.
    /// <para/>- Batch successfull request require all batched requests to be successfull.
    /// </summary>
    public class AsyncRequestBatch : IDisposable
    {
        private System.Action              _onCompleted;
        /// <summary>
        /// Holds every batched request, not only unfinished ones. It becomes null once
        /// DisposeSubRequests releases them, which also tells the constructor loop to stop.
        /// </summary>
        private List<AsyncRequest>         _pendingRequests;
        private bool                _succeed;
        private bool                _failed;
        private bool                _disposed;
        private string              _failDescription;

        private bool                _oneCanceledCancelAll;
        private bool                _requireAllToSuccess;
        private bool                _oneFailedCancelAll;
        /// <summary>
        /// Counts completions that reached the counting branch; the batch settles when this equals
        /// the number of sub requests.
        /// </summary>
        private int                 _completedRequests;

        public AsyncRequestBatch(IEnumerable<AsyncRequest> requests, bool requireAllToSuccess = true, bool oneCanceledCancelAll = true, bool oneFailedCancelAll = false)
        {
            if (requests == null)throw new ArgumentNullException("requests");
            var requestsList = new List<AsyncRequest>();
            _pendingRequests = requestsList;
            _oneCanceledCancelAll = oneCanceledCancelAll;
            _requireAllToSuccess = requireAllToSuccess;
            _oneFailedCancelAll = oneFailedCancelAll;

            foreach (var request in requests)
            {
                if (request == null)
                {
                    throw new ArgumentException("Requests contains null reference.");
                }
                requestsList.Add(request);
            }
            // An empty collection is rejected because with no sub requests no callback would ever
            // arrive to complete the batch.
            if (requestsList.Count <= 0)throw new ArgumentException("Empty requests collection.");
            for (int i = 0, n = requestsList.Count; i < n; i++)
            {
                // Wait runs the callback at once for a sub request that is already complete, so an
                // earlier sub can end the batch during this loop; this check stops subscribing the
                // rest after that.
                if (_pendingRequests == null)return;
                requestsList[i].Wait(OnSubRequestComplete);
            }
        }

        ~AsyncRequestBatch()
        {
            Dispose();
        }

        /// <summary> Indicates whether this batch is disposed and discarded from any further use. </summary>
        public bool IsDisposed { get { return _disposed; } }

        /// <summary> Indicates whether this batch succeed. </summary>
        public bool IsSucceed { get { return _succeed; } }

        /// <summary> Indicates whether this batch failed. </summary>
        public bool IsFailed { get { return _failed; } }

        /// <summary> If batch failed describes few reasons of failing. </summary>
        public string FailDescription { get { return _failDescription; } }

        /// <summary> Indicates whether this batch completed in any way. </summary>
        public bool IsCompleted { get { return _disposed || _succeed || _failed; } }

        /// <summary> Request to invoke destination callback when batch is completed. </summary>
        public void Wait (Action callback)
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

        public void Dispose()
        {
            if (_disposed)return;
            _disposed = true;
            // Outcome flags are cleared, so a batch that had succeeded or failed and is then
            // disposed reports only IsDisposed.
            _succeed = false;
            _failed = false;
            _failDescription = null;
            DisposeSubRequests();
            NotifyCompleted();
        }

        #region Internal

        void OnSubRequestComplete(AsyncRequest request)
        {
            // With oneCanceledCancelAll, a single disposed sub disposes the whole batch; otherwise
            // a disposed sub just counts as completed and is judged in the tally.
            if (request.IsDisposed && _oneCanceledCancelAll)
            {
                Dispose();
            }
            else if (request.IsFailed && _oneFailedCancelAll)
            {
                DisposeSubRequests();
                NotifyFailed();
            }
            else if (++_completedRequests == _pendingRequests.Count && !IsCompleted)
            {
                // Collect statistics.
                var succeedCount = 0;
                var failedCount = 0;
                var disposedCount = 0;
                for (int i = 0, n = _pendingRequests.Count; i < n; i++)
                {
                    var pendingRequest = _pendingRequests[i];
                    if (pendingRequest.IsSucceed)
                    {
                        ++succeedCount;
                    }
                    else if (pendingRequest.IsFailed)
                    {
                        ++failedCount;
                    }
                    else if (pendingRequest.IsDisposed)
                    {
                        ++disposedCount;
                    }
                }

                // Each sub lands in one bucket, checked in the order succeed, failed, disposed.
                // Example with requireAllToSuccess: two succeeded and one disposed gives a
                // disposed batch, while any single failure gives a failed batch.
                if (_requireAllToSuccess)
                {
                    if (failedCount > 0)
                    {
                        NotifyFailed();
                    }
                    else if (disposedCount > 0)
                    {
                        Dispose();
                    }
                    else
                    {
                        NotifySuccedd();
                    }
                }
                else
                {
                    // Without requireAllToSuccess, one success is enough: one succeeded and two
                    // failed gives a succeeded batch. Only when none succeeded does a failure fail
                    // the batch, and all disposed disposes it.
                    if (succeedCount > 0)
                    {
                        NotifySuccedd();
                    }
                    else if (failedCount > 0)
                    {
                        NotifyFailed();
                    }
                    else
                    {
                        Dispose();
                    }
                }
            }
        }

        void NotifySuccedd()
        {
            // Whichever of success, failure or disposal is set first stays; later notices are
            // ignored.
            if (IsCompleted)return;
            _succeed = true;
            NotifyCompleted();
        }

        void NotifyFailed()
        {
            if (IsCompleted)return;
            _failed = true;
            _failDescription = "At least one of batched requests failed.";
            NotifyCompleted();
        }

        void NotifyCompleted()
        {
            var onCompleted = _onCompleted;
            if (onCompleted != null)
            {
                // The field is cleared before the handlers run, so each listener fires once. A
                // listener that calls Wait again is invoked directly because the batch is already
                // completed.
                _onCompleted = null;
                onCompleted();
            }
        }

        void DisposeSubRequests()
        {
            var requests = _pendingRequests;
            if (requests != null)
            {
                _pendingRequests = null;
                for (int i = 0, n = requests.Count; i < n; i++)
                {
                    var request = requests[i];
                    // Unsubscribing before Dispose keeps the disposed sub from calling back into
                    // OnSubRequestComplete, where it would be treated as a cancel or counted.
                    request.CancelWait(OnSubRequestComplete);
                    // Subs that already finished keep their success or failure; only unfinished
                    // ones are disposed.
                    if (!request.IsCompleted)
                    {
                        request.Dispose();
                    }
                }
            }
        }

        #endregion
    }
}
