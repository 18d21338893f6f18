/*
 * Instant pooled action that moves its target to a stored world position when stepped. Get reuses
 * a pooled instance through Init or creates one; Clean resets the point to zero before the
 * instance is enqueued.
 */
using UnityEngine;

namespace GarraVel
{
    public class Place : ActionInstant
    {
        private static PooledQueue<Place> _pool = new PooledQueue<Place>();

        private Vector3 placeTo;

        protected Place(Vector3 position)
        {
            placeTo = position;
        }

        public override void Clean()
        {
            base.Clean();

            placeTo = Vector3.zero;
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

        public static Place Get(Vector3 position)
        {
            Place action;
            if (_pool.Count > 0)
            {
                action = _pool.Dequeue();
                action.Init(position);
            }
            else
            {
                action = new Place(position);
            }

            return action;
        }

        protected void Init(Vector3 position)
        {
            base.Init();

            placeTo = position;
        }

        public override void Update(float timeRate)
        {
            // Sets the world position, unlike BezierLocalMoveCubic, which sets localPosition; the
            // target must be set, since it is dereferenced here.
            target.transform.position = placeTo;
        }
    }
}
