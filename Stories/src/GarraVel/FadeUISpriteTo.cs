/*
 * Interpolates the alpha of a component implementing ISprite on the target GameObject, from its
 * alpha at start to a target. Get gives a pooled or new instance, and OnEnter finds the sprite and
 * records the starting alpha. Update writes the lerped value and calls MarkAsChanged, and GiveBack
 * requeues the object in the static pool.
 */
using UnityEngine;

namespace GarraVel
{
	public class FadeUISpriteTo : ActionInterval
	{
		public float targetAlpha { get; protected set; }
		public float originalAlpha { get; protected set; }
		
		protected FadeUISpriteTo( float alpha, float _duration ) : base( _duration )
		{
			targetAlpha = alpha;
		}

		public static FadeUISpriteTo Get( float alpha, float _duration )
		{
			FadeUISpriteTo cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( alpha, _duration );
			}
			else
			{
				cachedItem = new FadeUISpriteTo( alpha, _duration );
			}
			return cachedItem;
		}
		
		public override void Clean()
		{
			base.Clean();
			originalAlpha = 0;
			targetAlpha = 0;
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
		
		protected void Init( float alpha, float _duration )
		{
			base.Init( _duration ); 
			targetAlpha = alpha;
		}
		
		public override void OnEnter( GameObject newTarget )
		{
			base.OnEnter( newTarget );
			
			// With no target or no ISprite component, widget is left null so that Update does
			// nothing; the log appears only in debug builds.
			if ( target == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeUISpriteTo require game object target." );
				widget = null;
				return;
			}
			
			widget = target.GetComponentByInterface<ISprite>();
			if ( widget == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "TintTo require game object with attached component implementing ISprite interface." );
				return;
			}
			
			// Sampled at start, so the fade begins from whatever alpha the sprite has when the
			// action is entered.
			originalAlpha = widget.alpha;
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			if ( widget == null ) return;
			// Mathf.Lerp clamps the rate; going from 0 to 1 at rate 0.3 writes 0.3.
			widget.alpha = Mathf.Lerp( originalAlpha, targetAlpha, timeRate );
			// MarkAsChanged is called after every alpha write, including the final one at rate 1.
			widget.MarkAsChanged();
		}
		
		private ISprite widget;
		
		private static PooledQueue<FadeUISpriteTo> _pool = new PooledQueue<FadeUISpriteTo>();		
	}
}
