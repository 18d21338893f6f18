/*
 * Adds a settable duration to BaseAction and a virtual interval that here always reads zero and
 * discards assigned values; ActionInterval overrides interval with a stored value.
 */
using UnityEngine;

namespace GarraVel
{
    public abstract class FiniteTimeAction : BaseAction
    {
        public virtual float interval { get {return 0f;} protected set {;} }
        public float duration { get; set;}

        protected FiniteTimeAction(float _duration)
        {
            duration = _duration;
        }

        public override void Clean()
        {
            base.Clean();

            interval = 0f;
            duration = 0f;
        }

        protected virtual void Init(float _duration)
        {
            base.Init();
            duration = _duration;
        }
    }
}
