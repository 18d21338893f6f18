/*
 * Moves a UI element's RectTransform anchoredPosition from where it is at entry to a target
 * position over the duration. Get gives a pooled or new instance with the target, and OnEnter
 * resolves the RectTransform and saves the start position. Update writes the interpolated
 * position, skipping writes when nothing changed, and GiveBack requeues the object in the static
 * pool.
 */
using UnityEngine;

namespace GarraVel
{
	public class MoveAnchoredPositionTo : ActionInterval
	{
		/// <summary>
		/// A public field, unlike the other properties, so callers can retarget the move; Update
		/// reads it on each step.
		/// </summary>
		public Vector2 targetPosition;
		public Vector2 originalPosition { get; protected set; }
		
		protected MoveAnchoredPositionTo( Vector2 pos, float _duration ) : base( _duration )
		{
			targetPosition = pos;
		}

		public static MoveAnchoredPositionTo Get( Vector2 pos, float _duration )
		{
			MoveAnchoredPositionTo cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( pos, _duration );
			}
			else
			{
				cachedItem = new MoveAnchoredPositionTo( pos, _duration );
			}
			return cachedItem;
		}
		
		public override void Clean()
		{
			base.Clean();
			// Vector3.zero converts implicitly to Vector2.zero for both fields.
			originalPosition = targetPosition = Vector3.zero;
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
		
		protected void Init( Vector2 pos, float _duration )
		{
			base.Init( _duration ); 
			targetPosition = pos;
		}
		
		public override void OnEnter( GameObject newTarget )
		{
			base.OnEnter( newTarget );
			
			if ( target == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "MoveAnchoredPositionTo action require game object target." );
				targetTransform = null;
				return;
			}
			
			// The cast gives null when the target has a plain Transform rather than a
			// RectTransform, and the action then does nothing.
			targetTransform = target.transform as RectTransform;
			if ( targetTransform == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "MoveAnchoredPositionTo action require game object with RectTransform component." );
				return;
			}
			
			originalPosition = targetTransform.anchoredPosition;
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			if ( targetTransform == null ) return;
			
			// From (0,0) to (100,50), a mid-run rate gives the point MathUtils.Interpolate
			// computes between them, e.g. (50,25) for linear interpolation at 0.5.
			Vector2 pos = MathUtils.Interpolate( originalPosition, targetPosition, timeRate );
			// The anchoredPosition setter is not called when the position is unchanged.
			if ( targetTransform.anchoredPosition != pos ) targetTransform.anchoredPosition = pos;
		}
		
		private RectTransform targetTransform = null;
		
		private static PooledQueue<MoveAnchoredPositionTo> _pool = new PooledQueue<MoveAnchoredPositionTo>();		
	}
}
