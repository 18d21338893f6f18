/*
 * Drives a wrapped ActionInterval with its time rate remapped through MathUtils.EaseIn. Protected
 * construction forces callers through Get, which reuses an instance from the class-wide static
 * pool via Init or builds one. GiveBack puts it back in the pool once the base class accepts the
 * return.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseSinIn : ActionEase
	{
		protected EaseSinIn( ActionInterval action ) : base( action ) {}

		public static EaseSinIn Get( ActionInterval action )
		{
			EaseSinIn cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( action );
			}
			else
			{
				cachedItem = new EaseSinIn( action );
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
			// The base class sees the raw rate, and only innerAction receives the eased value.
			base.Update( timeRate );
			innerAction.Update( MathUtils.EaseIn( timeRate ) );			
		}
		
		private static PooledQueue<EaseSinIn> _pool = new PooledQueue<EaseSinIn>();
	}
}
