/*
 * Passes a wrapped ActionInterval its time rate remapped through MathUtils.EaseOut. Instances come
 * from Get, which dequeues and re-initialises a pooled object or constructs a new one. GiveBack
 * requeues this object only when the base GiveBack returns true.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSinOut : ActionEase
	{
		protected EaseSinOut( ActionInterval action ) : base( action ) {}

		public static EaseSinOut Get( ActionInterval action )
		{
			EaseSinOut cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSinOut( action );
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
			// The raw rate goes to the base class first, then the eased rate goes to the inner
			// action.
			base.Update( timeRate );
			innerAction.Update( MathUtils.EaseOut( timeRate ) );			
		}
		
		private static PooledQueue<EaseSinOut> _pool = new PooledQueue<EaseSinOut>();
	}
}
