/*
 * Base for easing wrappers: each wraps one ActionInterval, takes its duration, and forwards enter
 * and exit to it, while subclasses override Update to remap the time rate before passing it
 * inward. GetEase picks the wrapper for an EaseEnum value. The wrapper owns its inner action and
 * hands it back through GiveBack when cleaned.
 */
using UnityEngine;

namespace GarraVel
{
	public abstract class ActionEase : ActionInterval
	{
		public ActionInterval innerAction { get; private set; }

		/// <summary>
		/// A null action yields a zero duration here, but OnEnter, OnExit and the subclass Update
		/// calls dereference innerAction, so a wrapper built around null must not be run.
		/// </summary>
		protected ActionEase(ActionInterval action) : base(action != null ? action.duration : 0f)
		{
			this.innerAction = action;
		}

		/// <summary>
		/// Linear returns the action itself, unwrapped; any value without a case falls through to
		/// EaseExponentialOut.
		/// </summary>
		public static ActionInterval GetEase(ActionInterval action, EaseEnum type)
		{
			switch (type)
			{
				case EaseEnum.Linear:
					return action;

				case EaseEnum.BackInOut:
					return EaseBackInOut.Get(action);
				case EaseEnum.BackOut:
					return EaseBackOut.Get(action);
				case EaseEnum.BounceIn:
					return EaseBounceIn.Get(action);
				case EaseEnum.ElasticIn:
					return EaseElasticIn.Get(action);
				case EaseEnum.ElasticInOut:
					return EaseElasticInOut.Get(action);
				case EaseEnum.ElasticOut:
					return EaseElasticOut.Get(action);
				case EaseEnum.ExponentialIn:
					return EaseExponentialIn.Get(action);
				case EaseEnum.ExponentialOut:
					return EaseExponentialOut.Get(action);
				case EaseEnum.Sine01Concave:
					return EaseSine01Concave.Get(action);
				case EaseEnum.Sine01Convex:
					return EaseSine01Convex.Get(action);
				case EaseEnum.Sine10Concave:
					return EaseSine10Concave.Get(action);
				case EaseEnum.Sine10Convex:
					return EaseSine10Convex.Get(action);
				case EaseEnum.SineIn:
					return EaseSinIn.Get(action);
				case EaseEnum.SineInOut:
					return EaseSineInOut.Get(action);
				case EaseEnum.SineInOutSqrt:
					return EaseSineInOutSqrt.Get(action);
				case EaseEnum.SineOut:
					return EaseSinOut.Get(action);
			}
			return EaseExponentialOut.Get(action);
		}

		public override void Clean()
		{
			base.Clean();
			// The inner action is given back together with its wrapper, so a caller must not keep
			// using it once this wrapper is cleaned.
			if (this.innerAction != null) {
				this.innerAction.GiveBack();
			}
			this.innerAction = null;
		}

		/// <summary>
		/// Unlike the constructor, this reads action.duration without a null check, so pooled reuse
		/// requires a non-null action.
		/// </summary>
		protected virtual void Init(ActionInterval action)
		{
			base.Init(action.duration);
			this.innerAction = action;
		}

		public override void OnEnter(GameObject newTarget)
		{
			base.OnEnter(newTarget);
			this.innerAction.OnEnter(newTarget);
		}

		public override void OnExit()
		{
			base.OnExit();
			this.innerAction.OnExit();
		}
	}
}
