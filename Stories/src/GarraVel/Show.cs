/*
 * Instant pooled action that enables the Renderer on its target when stepped. Get reuses a pooled
 * instance or creates one, and GiveBack enqueues it only on its first call.
 */
using UnityEngine;

namespace GarraVel
{
    public class Show : ActionInstant
    {
        private static PooledQueue<Show> _pool = new PooledQueue<Show>();

        public Show() { }

        public static Show Get()
        {
            Show action;
            if (_pool.Count > 0)
            {
                action = _pool.Dequeue();
                action.Init();
            }
            else
            {
                action = new Show();
            }

            return action;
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

        public override void Update(float timeRate)
        {
            // The target must be set and have a Renderer component.
            target.GetComponent<Renderer>().enabled = true;
        }
    }
}
