/*
 * Base for actions that act in a single step: each Step call, whatever the elapsed time, runs
 * Update with a rate of 1, and the duration is always zero.
 */
using UnityEngine;

namespace GarraVel
{
    public abstract class ActionInstant : FiniteTimeAction
    {
        public abstract void Update(float timeRate);

        protected ActionInstant() : base(0f) { }

        protected override void Init()
        {
            base.Init(0f);
        }

        public override void Step(float dt)
        {
            Update(1f);
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
        private void StepDebug()
        {
            if (aborted)
            {
            }

            if (!active)
            {
            }
        }
    }
}
