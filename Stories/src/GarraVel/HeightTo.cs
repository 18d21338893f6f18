/*
 * Animates the integer height of a component implementing ISprite on the target from its height at
 * entry to a target height. Get reuses a pooled instance via Init or constructs one, and OnEnter
 * finds the sprite and records the original height. Update writes the rounded interpolated height,
 * and GiveBack requeues the object in the static pool, after Clean has cleared the heights and
 * sprite reference.
 */
using UnityEngine;

namespace GarraVel
{
	public class HeightTo : ActionInterval
	{
		public int targetHeight { get; protected set; }
		public int originalHeight { get; protected set; }
		
		protected HeightTo( int height, float _duration ) : base( _duration )
		{
			targetHeight = height;
		}

		public static HeightTo Get( int height, float _duration )
		{
			HeightTo cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( height, _duration );
			}
			else
			{
				cachedItem = new HeightTo( height, _duration );
			}
			return cachedItem;
		}
		
		public override void Clean()
		{
			base.Clean();
			originalHeight = 0;
			targetHeight = 0;
			// Dropping the sprite reference keeps a pooled instance from holding on to a component
			// from a previous run.
			widget = null;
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
		
		protected void Init( int height, float _duration )
		{
			base.Init( _duration ); 
			targetHeight = height;
		}
		
		public override void OnEnter( GameObject newTarget )
		{
			base.OnEnter( newTarget );
			
			if ( target == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "HeightTo require game object target." );
				// A missing target or sprite leaves widget null, which makes Update a no-op; the
				// error is logged only in debug builds.
				widget = null;
				return;
			}
			
			widget = target.GetComponentByInterface<ISprite>();
			if ( widget == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "HeightTo require game object target with attached component implementing ISprite interface." );
				return;
			}
			
			originalHeight = widget.height;
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			if ( widget == null ) return;
			// Interpolation runs on floats and is rounded back to int; from 100 to 200 at rate
			// 0.333 this gives 133.3, so 133 is written.
			widget.height = Mathf.RoundToInt( Mathf.Lerp( originalHeight, targetHeight, timeRate ) );
		}
		
		private ISprite widget;
		
		private static PooledQueue<HeightTo> _pool = new PooledQueue<HeightTo>();		
	}
}
