/*
 * Fades a component implementing IWidget on the target GameObject from its alpha at entry to a
 * target value over the duration. Get hands out a pooled instance via Init or constructs a new
 * one. OnEnter resolves the widget and stores its starting alpha, Update writes the interpolated
 * alpha and calls MarkAsChanged, and GiveBack requeues the object in the static pool.
 */
using UnityEngine;

namespace GarraVel
{
	public class FadeUIWidgetTo : ActionInterval
	{
		public float targetAlpha { get; protected set; }
		public float originalAlpha { get; protected set; }
		
		protected FadeUIWidgetTo( float alpha, float _duration ) : base( _duration )
		{
			targetAlpha = alpha;
		}

		public static FadeUIWidgetTo Get( float alpha, float _duration )
		{
			FadeUIWidgetTo cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( alpha, _duration );
			}
			else
			{
				cachedItem = new FadeUIWidgetTo( alpha, _duration );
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
			
			if ( target == null )
			{
				// Leaving targetWidget null here makes every later Update skip its write; the
				// error is logged only in debug builds.
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeUIWidgetTo require game object target." );
				targetWidget = null;
				return;
			}
			
			targetWidget = target.GetComponentByInterface<IWidget>();
			if ( targetWidget == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeUIWidgetTo require game object with attached component implementing IWidget interface." );
				return;
			}
			
			// Recorded once at entry, so the fade runs from the widget's alpha at that moment.
			originalAlpha = targetWidget.alpha;
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			if ( targetWidget == null ) return;
			// Mathf.Lerp clamps the rate; fading 0.8 to 0 at rate 0.5 sets alpha to 0.4.
			targetWidget.alpha = Mathf.Lerp( originalAlpha, targetAlpha, timeRate );
			targetWidget.MarkAsChanged();
		}
		
		private IWidget targetWidget;
		
		private static PooledQueue<FadeUIWidgetTo> _pool = new PooledQueue<FadeUIWidgetTo>();		
	}
}
