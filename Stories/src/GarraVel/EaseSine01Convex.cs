/*
 * Remaps the wrapped action's rate along a quarter sine from 0 to 1, moving fast first and
 * flattening near the end. Objects are pooled: Get dequeues and Inits or allocates, and GiveBack
 * requeues after a successful base return.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSine01Convex : ActionEase
	{
		protected EaseSine01Convex( ActionInterval action ) : base( action ) {}

		public static EaseSine01Convex Get( ActionInterval action )
		{
			EaseSine01Convex cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSine01Convex( action );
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
			// Here sin(0)=0 and sin(π/2)=1, and rate 0.5 gives sin(π/4)≈0.707, ahead of linear
			// progress.
			innerAction.Update( Mathf.Sin( timeRate * 0.5f * Mathf.PI ) );			
		}
		
		private static PooledQueue<EaseSine01Convex> _pool = new PooledQueue<EaseSine01Convex>();
	}
}
