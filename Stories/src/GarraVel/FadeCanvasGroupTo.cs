/*
 * Interpolates a CanvasGroup's alpha from the value it had when the action started toward a target
 * alpha over the action's duration. Get supplies a pooled or new instance with the target and
 * duration. OnEnter resolves the CanvasGroup on the target and records its starting alpha, and
 * Update writes the lerped alpha each step. GiveBack returns the object to a static pool.
 */
using UnityEngine;

namespace GarraVel
{
	public class FadeCanvasGroupTo : ActionInterval
	{
		public float targetAlpha { get; protected set; }
		/// <summary>
		/// Captured in OnEnter, so it reflects the group's alpha at the moment the action begins,
		/// not when it was created.
		/// </summary>
		public float originalAlpha { get; protected set; }
		
		protected FadeCanvasGroupTo( float alpha, float _duration ) : base( _duration )
		{
			targetAlpha = alpha;
		}

		public static FadeCanvasGroupTo Get( float alpha, float _duration )
		{
			FadeCanvasGroupTo cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( alpha, _duration );
			}
			else
			{
				cachedItem = new FadeCanvasGroupTo( alpha, _duration );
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
				// Without a target or a CanvasGroup the action is aborted instead of running
				// silently; widget stays null, so Update writes nothing.
				Abort();
				return;
			}
			
			widget = target.GetComponentByInterface<CanvasGroup>();
			if ( widget == null )
			{
				Abort();
				return;
			}

			originalAlpha = widget.alpha;
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			if ( widget == null ) return;
			// Mathf.Lerp clamps the rate to [0,1]; fading from 1 to 0 at rate 0.25 sets alpha to
			// 0.75.
			widget.alpha = Mathf.Lerp( originalAlpha, targetAlpha, timeRate );
		}
		
		private CanvasGroup widget;
		
		private static PooledQueue<FadeCanvasGroupTo> _pool = new PooledQueue<FadeCanvasGroupTo>();		
	}
}
