/*
 * Drives the wrapped action backwards, from 1 down to 0, along a sine curve that falls quickly and
 * then levels off. Get reuses a pooled instance through Init or constructs one, and GiveBack
 * requeues it when the base class agrees.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSine10Concave : ActionEase
	{
		protected EaseSine10Concave( ActionInterval action ) : base( action ) {}

		public static EaseSine10Concave Get( ActionInterval action )
		{
			EaseSine10Concave cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSine10Concave( action );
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
			// Rate 0 gives 1+sin(π)=1, rate 1 gives 1+sin(1.5π)=0, and rate 0.5 gives
			// 1+sin(1.25π)≈0.293.
			innerAction.Update( 1.0f + Mathf.Sin( ( 1.0f + timeRate * 0.5f ) * Mathf.PI ) );			
		}
		
		private static PooledQueue<EaseSine10Concave> _pool = new PooledQueue<EaseSine10Concave>();
	}
}
