/*
 * Instant action that invokes a stored delegate once when stepped and then reports done, so
 * ActionManager finishes it in the same frame. Instances are pooled: Get reuses one through Init
 * or creates one, and GiveBack cleans it and enqueues it.
 */
namespace GarraVel
{
    public class Call : ActionInstant
    {
        public delegate void Delegate();

        private Delegate _callback;
        private bool _isPerformed;

        private static PooledQueue<Call> _pool = new PooledQueue<Call>();

        protected Call(Delegate callback)
        {
            _callback = callback;
        }

        public override bool isDone
        {
            get { return _isPerformed; }
        }

        public override void Clean()
        {
            base.Clean();

            _callback = null;
        }

        public override bool GiveBack()
        {
            if (base.GiveBack())
            {
                _pool.Enqueue(this);
                return true;
            }

            return false;
        }

        public static Call Get(Delegate callback)
        {
            Call action;
            if (_pool.Count > 0)
            {
                action = _pool.Dequeue();
                action.Init(callback);
            }
            else
            {
                action = new Call(callback);
            }

            return action;
        }

        public override void OnEnter(UnityEngine.GameObject newTarget)
        {
            base.OnEnter(newTarget);

            // Reset on entry so a reused instance does not report done before its callback has
            // run.
            _isPerformed = false;
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        protected void Init(Delegate callback)
        {
            base.Init();

            _callback = callback;
            _isPerformed = false;
        }

        public override void Update(float timeRate)
        {
            // Marked performed before the callback runs, so isDone is already true if the callback
            // throws; the callback must not be null.
            _isPerformed = true;
            _callback();
        }
    }
}
