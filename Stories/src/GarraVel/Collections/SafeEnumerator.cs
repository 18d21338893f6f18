/*
 * Wraps an enumerator and holds a Monitor lock on the given object from construction until
 * Dispose. A foreach over it, which disposes at the end, therefore keeps other threads that lock
 * the same object waiting for the whole loop. Monitor is reentrant, so the owning thread can still
 * take that lock inside the loop.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel.Collections
{
    public class SafeEnumerator<T> : IDisposable, IEnumerator<T>
    {
        private System.Collections.Generic.IEnumerator<T> _enumerator;
        private object _lock;

        public SafeEnumerator(System.Collections.Generic.IEnumerator<T> enumerator, object lockObject)
        {
            if (enumerator == null)
            {
                throw new ArgumentNullException("enumerator");
            }
            else if (lockObject == null)
            {
                throw new ArgumentNullException("lockObject");
            }

            _enumerator = enumerator;
            _lock = lockObject;

            // The lock is taken here, so an instance that is never disposed keeps it held.
            Monitor.Enter(_lock);
        }

        ~SafeEnumerator()
        {
            // Monitor.Exit cannot run on the finalizer thread, so the lock is not released here.
            Dispose(false);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && _lock != null)
            {
                // Monitor.Exit must run on the thread that entered; clearing _lock makes repeated
                // Dispose calls harmless.
                Monitor.Exit(_lock);
                _lock = null;
            }
        }

        #endregion

        #region IEnumerator

        public bool MoveNext()
        {
            return _enumerator.MoveNext();
        }

        public void Reset()
        {
            _enumerator.Reset();
        }

        object IEnumerator.Current
        {
            get { return _enumerator.Current; }
        }

        public T Current
        {
            get { return _enumerator.Current; }
        }

        #endregion
    }
}
