/*
 * Runs a delegate after a delay by starting a sequence of DelayTime then Call on the given target,
 * and returns that running sequence.
 */
using UnityEngine;

namespace GarraVel
{
	public class Delayed
	{
		public static Sequence Call(float _duration, Call.Delegate _delegate, GameObject target_ = null)
		{
			Call toBeCalled = GarraVel.Call.Get(_delegate);

			Sequence seq = Sequence.Get(
					DelayTime.Get(_duration),
					toBeCalled
				);

			// The token is read before start, so aborting the call aborts the sequence under the
			// token it had when built.
			ulong seqToken = seq.token;
			toBeCalled.onAbort += delegate {
				seq.Abort(seqToken);
			};

			seq.Start(target_);

			return seq;
		}
	}
}
