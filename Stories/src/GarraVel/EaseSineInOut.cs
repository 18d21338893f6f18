/*
 * Feeds the wrapped action a symmetric S-curve, slow at both ends and fastest mid-way, built from
 * half a sine period. Get takes an instance from the static pool through Init or constructs one,
 * and GiveBack requeues it when the base returns true.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSineInOut : ActionEase
	{
		protected EaseSineInOut( ActionInterval action ) : base( action ) {}

		public static EaseSineInOut Get( ActionInterval action )
		{
			EaseSineInOut cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSineInOut( action );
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
			// Rate 0 gives 0.5+0.5·sin(1.5π)=0, rate 0.5 gives 0.5, rate 1 gives 1, and rate 0.25
			// gives ≈0.146.
			innerAction.Update( 0.5f + 0.5f * Mathf.Sin( ( timeRate + 1.5f ) * Mathf.PI ) );			
		}
		
		private static PooledQueue<EaseSineInOut> _pool = new PooledQueue<EaseSineInOut>();
	}
}
