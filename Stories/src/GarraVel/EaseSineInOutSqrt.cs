/*
 * Gives the wrapped action a sine S-curve blended with its signed square root, which sharpens the
 * run toward a quicker start and finish around the midpoint. Get uses the static pool or the
 * constructor, and GiveBack requeues after a successful base return.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSineInOutSqrt : ActionEase
	{
		protected EaseSineInOutSqrt( ActionInterval action ) : base( action ) {}

		public static EaseSineInOutSqrt Get( ActionInterval action )
		{
			EaseSineInOutSqrt cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSineInOutSqrt( action );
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
			
			float t1 = Mathf.Sin( ( timeRate + 1.5f ) * Mathf.PI );
			// Mathf.Sqrt of a negative number yields NaN, so the sign is split off and restored;
			// for example -0.49 becomes -0.7.
			float t2 = t1 >= 0 ? Mathf.Sqrt( t1 ) : -Mathf.Sqrt( -t1 );
			// Averaging the sine and its root, then mapping [-1,1] to [0,1], keeps 0, 0.5 and 1 at
			// rates 0, 0.5 and 1; at rate 0.25, t1≈-0.707 and t2≈-0.841 give ≈0.113.
			float t3 = 0.5f + 0.5f * ( t1 + t2 ) * 0.5f;			
			
			innerAction.Update( t3 );	
		}
		
		private static PooledQueue<EaseSineInOutSqrt> _pool = new PooledQueue<EaseSineInOutSqrt>();
	}
}
