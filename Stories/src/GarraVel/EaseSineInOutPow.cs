/*
 * Applies the sine S-curve and then raises it to the fifth power, so the wrapped action barely
 * moves for most of the run and finishes in a rush. Get reuses pooled objects via Init or
 * constructs them, and GiveBack requeues them after the base accepts.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSineInOutPow : ActionEase
	{
		protected EaseSineInOutPow( ActionInterval action ) : base( action ) {}

		public static EaseSineInOutPow Get( ActionInterval action )
		{
			EaseSineInOutPow cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSineInOutPow( action );
			}
			return cachedItem;
		}

		protected override void Init( ActionInterval action )
		{
			base.Init( action );
		}
		
		public override bool GiveBack()
		{
			bool result = base.GiveBack();
			if ( result )
			{
				_pool.Enqueue( this );
			}
			return result;
		}

		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			float t1 = 0.5f + 0.5f * Mathf.Sin( ( timeRate + 1.5f ) * Mathf.PI );
			// t1 stays in [0,1], so the fifth power keeps the 0 and 1 endpoints; at rate 0.5 the
			// result is 0.5^5≈0.031, and at 0.75 it is about 0.854^5≈0.45.
			float t2 = Mathf.Pow( t1, 5 );
			innerAction.Update( t2 );
		}
		
		private static PooledQueue<EaseSineInOutPow> _pool = new PooledQueue<EaseSineInOutPow>();
	}
}
