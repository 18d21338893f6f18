/*
 * Base for actions that run over a duration. interval holds the elapsed time, Step turns it into a
 * completion rate clamped to 1, and Update maps that rate back to elapsed time, so the action
 * reports done once interval reaches duration. Subclasses override Update, call the base to
 * advance interval, then apply the rate to their target; interval is reset to zero on Init, Clean
 * and OnEnter.
 */
using System.Diagnostics;
using UnityEngine;

namespace GarraVel
{
    public abstract class ActionInterval : FiniteTimeAction
    {
        public override float interval
        {
            get;
            protected set;
        }

        protected ActionInterval(float _duration) : base(_duration)
        {
            interval = 0f;
        }

        public override bool isDone
        {
            get
            {
                return interval >= duration;
            }
        }

        protected override void Init(float _duration)
        {
            base.Init(_duration);
            interval = 0f;
        }

        public override void Clean()
        {
            base.Clean();

            interval = 0f;
        }

        public override void OnEnter(GameObject newTarget)
        {
            base.OnEnter(newTarget);

            interval = 0f;
        }

        public virtual void Update(float timeRate)
        {
            interval = duration * timeRate;
        }

        public override void Step(float dt)
        {
            if (pause)
                return;

            // The divisor is at least float.Epsilon, so a zero duration gives rate 1 on the first
            // step instead of dividing by zero; e.g. interval 0.5, dt 0.25, duration 1 gives rate
            // 0.75, and Update then sets interval to 0.75.
            float t = Mathf.Min((interval + dt) / Mathf.Max(duration, float.Epsilon), 1);

            Update(t);
        }

        [Conditional("UNITY_EDITOR")]
        private void StepDebug()
        {
            if (aborted)
            {
            }

            if (!active)
            {
            }
        }

        //-------------------

        public static void MarkAsChangedRecursive(GameObject obj)
        {
            var spriteComponent = obj.GetComponentByInterface<ISprite>();
            if (spriteComponent != null)
            {
                spriteComponent.MarkAsChanged();
            }

            foreach (Transform t in obj.transform)
            {
                MarkAsChangedRecursive(t.gameObject);
            }
        }
    }
}
