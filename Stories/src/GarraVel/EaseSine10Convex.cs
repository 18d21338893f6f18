/*
 * Runs the wrapped action in reverse, from 1 to 0, along a sine curve that stays high early and
 * drops near the end. Instances come from Get's static pool or a constructor, and GiveBack returns
 * them after the base GiveBack succeeds.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSine10Convex : ActionEase
	{
		protected EaseSine10Convex( ActionInterval action ) : base( action ) {}

		public static EaseSine10Convex Get( ActionInterval action )
		{
			EaseSine10Convex cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSine10Convex( action );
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
			// Rate 0 gives sin(π/2)=1, rate 1 gives sin(π)=0, and rate 0.5 gives sin(0.75π)≈0.707.
			innerAction.Update( Mathf.Sin( ( 0.5f + timeRate * 0.5f ) * Mathf.PI ) );			
		}
		
		private static PooledQueue<EaseSine10Convex> _pool = new PooledQueue<EaseSine10Convex>();
	}
}
