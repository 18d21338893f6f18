/*
 * Feeds a wrapped interval action a sine-shaped rate rising from 0 to 1, slow at first and fast at
 * the end. Get recycles objects from a static per-class pool or constructs them. GiveBack requeues
 * them after the base class accepts the return.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSine01Concave : ActionEase
	{
		protected EaseSine01Concave( ActionInterval action ) : base( action ) {}

		public static EaseSine01Concave Get( ActionInterval action )
		{
			EaseSine01Concave cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSine01Concave( action );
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
			// At rate 0 this is 1+sin(1.5π)=0, at rate 1 it is 1+sin(2π)=1, and at 0.5 it is
			// 1+sin(1.75π)≈0.293, so progress lags early.
			innerAction.Update( 1.0f + Mathf.Sin( ( 1.5f + timeRate * 0.5f ) * Mathf.PI ) );			
		}
		
		private static PooledQueue<EaseSine01Concave> _pool = new PooledQueue<EaseSine01Concave>();
	}
}
